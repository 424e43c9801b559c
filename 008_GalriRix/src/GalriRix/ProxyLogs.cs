using System;
using System.IO;


namespace GalriRix
{
  /// <summary>
  /// Each call opens, appends to and closes the log file, so calls from separate threads or
  /// processes can collide on the file and throw an IOException.
  /// </summary>
  internal static class ProxyLogs
  {
    public static void LogMessage(string logSource, string msg)
    {
      string localSettPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      // Log path: Documents\SolvoDexJobsStorage\Logs\ZallezaProxyLog.txt. The missing folder
      // chain is created on first use.
      string baseStoragePath = localSettPath + "\\" + Definitions.SolvoDexPackagesFolder;
      string logDir = baseStoragePath + "\\" + Definitions.ZallezaLogsFolder;
      string logFilePath = logDir + "\\" + Definitions.IncidencesLog;

      if (Directory.Exists(logDir) == false)
      {
        Directory.CreateDirectory(logDir);
      }

      // Create the log message string
      string logMsg = DateTime.Now.ToLocalTime().ToString() + "::" +
              logSource + "::" + msg;

      // Append log message to log file
      StreamWriter w = File.AppendText(logFilePath);
      try
      {
        w.WriteLine(logMsg);
      }
      finally
      {
        if (w != null)
        {
          w.Dispose();
        }
      }
    }

  }
}
