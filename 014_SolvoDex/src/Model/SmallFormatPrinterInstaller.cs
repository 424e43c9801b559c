using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace SolvoDex.Model
{
    /// <summary>
    /// Class for installing the A4 printer. Goes to the registry and  gets the path of the driver installer.
    /// </summary>
    public class SmallFormatPrinterInstaller
    {
        const string HELENI_SUB_KEY = @"SOFTWARE\Velvito-Calmelix\Heleni";
        const string UPD_VALUE_NAME = "UPDInstallationDir";
        const string UPD_INSTALLER_EXE_NAME = "install.exe";
        const int UPDInstallerTimeOut = 120000;

        /// <summary>
        /// The following class not longer used: Only remains as a plachoder in case of future changes.
        /// When the installer is executed a msg is sent, dispatched either by a window or a msg box.
        /// </summary>
        public class UPDInstallerEventArgs : EventArgs
        {
            #region Constructor
            /// <summary>
            /// Initializes a new instance if the class.
            /// </summary>
            /// <param name="res">bool.true if the driver was installed successfully</param>
            /// <param name="printerInstalled">string listing installed printers.</param>
            public UPDInstallerEventArgs(bool res, string printerInstalled)
            {
                FinishedSuccessfully = res;
                PrintersInstalled = printerInstalled;
            }
            #endregion

            /// <summary>
            /// Property for knowing whether the driver had been installed correctly
            /// </summary>
            public bool FinishedSuccessfully { get; private set; }

            /// <summary>
            /// Property for getting all the printers that has been installed
            /// </summary>
            public string PrintersInstalled { get; private set; }

        }

        /// <summary>
        /// Launches the driver installer in silent mode
        /// </summary>
        /// <param name="printerName">string printer name</param>
        /// <param name="address">string printer ip address</param>
        /// <returns>bool.true if the driver was installed successfully</returns>
        public bool LaunchInstaller(string printerName, string address)
        {
            return RunUPDInstallerSync(printerName, address);
        }

        private bool RunUPDInstallerSync(string printerName, string address)
        {
            bool res = false;

            try
            {
                // Quotes are stripped from both values and spaces from the address so neither can
                // break out of the quoted argument string built below.
                string safeAddress = (address ?? string.Empty).Replace("\"", string.Empty).Replace(" ", string.Empty);
                string safePrinterName = (printerName ?? string.Empty).Replace("\"", string.Empty);
                string parameter = string.Format("/q /h /sm{0} /n\"{1}\" /nd /u /npf",
                                    safeAddress,
                                    safePrinterName);

                string installerPath = GetUPDInstallerPath();
                ProcessStartInfo installerProcessStartInfo = new ProcessStartInfo(installerPath);
                installerProcessStartInfo.Arguments = parameter;
                // The runas verb needs UseShellExecute set to true and asks for elevation, which
                // may show a consent prompt.
                installerProcessStartInfo.UseShellExecute = true;
                installerProcessStartInfo.Verb = "runas";
                Process installer = Process.Start(installerProcessStartInfo);


                // Success means only that the installer exited within two minutes; its exit code
                // is not checked. On timeout the process is left running.
                if (installer.WaitForExit(UPDInstallerTimeOut))
                {
                    res = true;
                }
                else
                {
                    Trace.WriteLine("Timeout expired while waiting for UPD installer to finish");
                }
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                // Native error code 1223 means the user blocked the driver and the
                // popup was not dispayed. let the user know.
                if (w32e.NativeErrorCode != 1223)
                {
                    Trace.WriteLine("Exception trying to install upd driver: " + w32e.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception trying to install upd driver: " + e.ToString());
            }

            return res;
        }

        /// <summary>
        /// Gets the driver installer path
        /// </summary>
        /// <returns>string driver installer path</returns>
        protected string GetUPDInstallerPath()
        {
            string toRet = GetUPDRegistryKey();

            // With no registry value the path stays empty and Process.Start throws, which is
            // caught and returns false.
            if (toRet != string.Empty)
            {
                // The file name is appended directly, so the stored directory must end with a path
                // separator.
                toRet += UPD_INSTALLER_EXE_NAME;
            }

            return toRet;
        }

        /// <summary>
        /// Gets thehelero installer registry key
        /// </summary>
        /// <returns>string installer path</returns>
        protected string GetUPDRegistryKey()
        {
            string upd_path = string.Empty;
            // The machine-wide key takes precedence; the current-user key is read only when the
            // machine key is missing entirely.
            using (RegistryKey heleniRegistryKey = Registry.LocalMachine.OpenSubKey(HELENI_SUB_KEY))
            {
                if (heleniRegistryKey != null)
                {
                    try
                    {
                        upd_path = heleniRegistryKey.GetValue(UPD_VALUE_NAME).ToString();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("An exception ocurred when reading the upd registry key from local machine" + e.ToString());
                    }
                }
                else
                {
                    using (RegistryKey ck = Registry.CurrentUser.OpenSubKey(HELENI_SUB_KEY))
                    {
                        try
                        {
                            // If the user key is missing too, ck is null and the call throws
                            // NullReferenceException, which is caught and leaves the path empty.
                            upd_path = ck.GetValue(UPD_VALUE_NAME).ToString();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("An exception ocurred when reading the upd registry key from current user" + e.ToString());
                        }
                    }
                }
            }

            
           
            return upd_path;
        }

       
    }
}
