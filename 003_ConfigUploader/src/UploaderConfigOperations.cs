/*
 * Performs the registry and process steps for installing and removing the uploader, as static
 * methods that return false and put the exception message into errMsg when they catch an
 * exception. SetRunAtOnce and RemoveRunAtOnce write and delete one named value under the
 * machine-wide Run key. StartUploaderProcess launches an executable, and StopUploaderProcess kills
 * processes by name. Each method creates its own Log_IS and shares no state, so they can be called
 * in any order.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace ConfigUploader
{
    internal static class UploaderConfigOperations
    {

        #region Public Methods
        /// <summary>
        /// Returns true even when the Run key can't be opened (rKey null), because that case is
        /// only logged, so true doesn't prove the value was written. Opening for write under
        /// LocalMachine normally needs administrator rights, and without them the exception path
        /// returns false.
        /// </summary>
        public static bool SetRunAtOnce(string executablePath,ref string errMsg)
        {
            errMsg = "";
            bool res = false;
            Log_IS myLogger_IS = new Log_IS();
            //Abrimos Inicio LOCAL
            RegistryKey regKey = Registry.LocalMachine;
            myLogger_IS.WriteLog_IS("***** Open LOCAL_MACHINE [SetRunAtOnce]");
            try
            {
                myLogger_IS.WriteLog_IS("***** Openning REGISTRY:"+Definitions.RunAtLongonKey+" [SetRunAtOnce]");
                RegistryKey rKey = regKey.OpenSubKey(Definitions.RunAtLongonKey, true);
                if (rKey != null)
                {
                    myLogger_IS.WriteLog_IS("***** Updating Registry wiyh :"+ Definitions.CyriZoRunAtLongonValue + " [SetRunAtOnce]");
                    // SetValue replaces any existing value with this name, so calling again with a
                    // new path overwrites the old one.
                    rKey.SetValue(Definitions.CyriZoRunAtLongonValue, executablePath);
                    myLogger_IS.WriteLog_IS("*****  Registry updated :"+ Definitions.CyriZoRunAtLongonValue + " [SetRunAtOnce]");
                }
                else
                    //Failure: Can't open the registry
                    myLogger_IS.WriteLog_IS("[ERROR] *****  Can't open Registry" + "  [SetRunAtOnce]");
                res = true;
            }
            catch (Exception e)
            {
                    errMsg = e.Message;
                    //Failure: Can't open the registry
                    myLogger_IS.WriteLog_IS("[ERROR]Failure on :" + errMsg + " [SetRunAtOnce]");
            }
            return res;
        }

        /// <summary>
        /// Only a caught exception gives false, so a missing Run key counts as success.
        /// </summary>
        public static bool RemoveRunAtOnce(ref string errMsg)
        {
            errMsg = "";
            bool res = false;
            Log_IS myLogger_IS = new Log_IS();
            //Abrimos Inicio LOCAL
            RegistryKey regKey = Registry.LocalMachine;
            try
            {
                RegistryKey rKey = regKey.OpenSubKey(Definitions.RunAtLongonKey, true);
                if (rKey != null)
                {
                    // DeleteValue with one argument throws when the value is absent, so removing
                    // an entry that was never set returns false.
                    rKey.DeleteValue(Definitions.CyriZoRunAtLongonValue);
                }
                res = true;
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                //Failure: Can't open the registry
                myLogger_IS.WriteLog_IS("[ERROR]Failure on :" + errMsg + " [RemoveRunAtOnce]");
            }
            return res;
        }

        /// <summary>
        /// Only Win32Exception is caught, for example when the file doesn't exist, so other
        /// exception types reach the caller.
        /// </summary>
        public static bool StartUploaderProcess(string executablePath,ref string errMsg)
        {
            bool res = false;
            errMsg = "";
            Log_IS myLogger_IS = new Log_IS();

            Process ProxyProcess = new Process();
            ProxyProcess.StartInfo.FileName = executablePath;

            try
            {
                ProxyProcess.Start();
                    res = true;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                    errMsg = e.Message;
                    myLogger_IS.WriteLog_IS("[ERROR]Failure on :" + errMsg+ " [StartUploaderProcess]");
            }
            return res;
        }

        /// <summary>
        /// Kills all matches for the three names in turn. A Win32Exception from Kill ends the whole
        /// try, so later processes and names are skipped and false is returned. Kill doesn't wait
        /// for exit.
        /// </summary>
        public static bool StopUploaderProcess(ref string errMsg)
        {
            errMsg = "";
            bool res = false;
            Log_IS myLogger_IS = new Log_IS();
            try
            {
                // Returns an empty array when nothing runs under this name, so having no match
                // still counts as success.
                Process[] aProcs = Process.GetProcessesByName(Definitions.CyriZoProcessName);
                foreach (Process p in aProcs)
                {
                    p.Kill();

                    myLogger_IS.WriteLog_IS("STOPPED--->Uploader [StopUploaderProcess]");
                }

                Process[] aPWPROCS = Process.GetProcessesByName(Definitions.ObvaToShellProcessName);
                foreach (Process p in aPWPROCS)
                {
                    p.Kill();

                    myLogger_IS.WriteLog_IS("STOPPED--->Shell [StopUploaderProcess]");
                }

                Process[] aePPROCS = Process.GetProcessesByName(Definitions.RenviRiaProcessName);
                foreach (Process p in aePPROCS)
                {
                    p.Kill();

                    myLogger_IS.WriteLog_IS("STOPPED--->eP&S [StopUploaderProcess]");
                }

                res = true;
            }
       
            catch (System.ComponentModel.Win32Exception e)
            {
                errMsg = e.Message;
                myLogger_IS.WriteLog_IS("[ERROR]Failure on :" + errMsg+ " [StopUploaderProcess]");
            }
            return res;
        }
        #endregion
    }
}
