/*
 * Appends timestamped lines of the form time::source::message to a log under the packages folder,
 * and creates the needed directory on every call.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace EldaRel
{
    public static class ProxyLogs
    {
        public static void LogMessage(string logSource, string msg)
        {
            var dataToWrite = DateTime.Now.ToLocalTime() + "::" + logSource + "::" + msg;
            using (var logFile = File.AppendText(LogPath()))
            {
                logFile.WriteLine(dataToWrite);
            }
        }

        public static string LogPath()
        {
            var prefix = Definitions.HPrintPackagesFolder();
            var logpath =  prefix + @"\Logs\HeleniProxyLog.txt";
            // The directory created is the whole logpath, so the log file is written inside a
            // folder that is also named HeleniProxyLog.txt.
            if(!Directory.Exists(logpath))
            {
                Directory.CreateDirectory(logpath);
            }
            return logpath + @"\HeleniProxyLog.txt";
        }
    }
}
