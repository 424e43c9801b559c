/*
 * Finds an earlier installation of a specific product in the machine-wide Windows uninstall
 * registry and reports how it can be removed. ExistOldHPIP scans the uninstall entries and returns
 * the key name of the first one whose display name matches. That name is then passed to
 * GetUninstallationHPIPType, which reads the entry's uninstall command and turns it into a numeric
 * code. Both methods log progress through their own Log_IS instance. Registry errors are swallowed
 * and logged, so callers get an empty string or 0 rather than an exception.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace ACADCustomActions
{
    public class UnInstallHPIP
    {
        private const string MainUnInstallRegistryKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        public UnInstallHPIP()
        { }

        /// <summary>
        /// Only subkeys whose names begin with "{" are checked, so entries keyed by plain names are
        /// skipped. The DisplayName match is a case-sensitive prefix test against a fixed product
        /// name. The search stops at the first match in the order GetSubKeyNames returns, and an
        /// empty string means nothing matched or the scan failed.
        /// </summary>
        public string ExistOldHPIP(int sys)
        {
            Log_IS LogCustomAction = new Log_IS();
            LogCustomAction.WriteLog_IS("************************************* [ExistOldHPIP]");
            LogCustomAction.WriteLog_IS("********** Searching OLD HPIP INStalled ********* [ExistOldHPIP]");
            LogCustomAction.WriteLog_IS("************************************* [ExistOldHPIP]");

            string p_Guid = "";
            try
            {
                // The key is opened read-only; if it is
                // refused, or the key is missing, the outer catch logs the error and an empty
                // string is returned.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(MainUnInstallRegistryKey, false))
                {
                    LogCustomAction.WriteLog_IS(@"Opened: Software\Microsoft\Windows\CurrentVersion\Uninstall [ExistOldHPIP]");

                    LogCustomAction.WriteLog_IS(@"Looking for installed HPIP in: HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall  [ExistOldHPIP]");

                    int index = 1;
                    string pDispName = null;

                    foreach (string sAppKeyName in key.GetSubKeyNames())
                    {
                        // index is only advanced for brace-named keys, so the logged number
                        // repeats for other keys: for subkeys "A", "{x}", "B" the log shows 1, 1,
                        // 2.
                        LogCustomAction.WriteLog_IS(" Entro en  foreach---:" + index + " [ExistOldHPIP]");
                        if (sAppKeyName.StartsWith("{"))
                        {
                            LogCustomAction.WriteLog_IS("   --->" + sAppKeyName + "<--- [ExistOldHPIP]");
                            // OpenSubKey returns null if the subkey cannot be opened. The GetValue
                            // call below then throws inside the inner try, and the inner catch
                            // logs it, so one unreadable entry does not end the scan.
                            RegistryKey subKey = key.OpenSubKey(sAppKeyName);

                            try
                            {
                                if (subKey.GetValue("DisplayName") != null)
                                {
                                    pDispName = subKey.GetValue("DisplayName").ToString();
                                    LogCustomAction.WriteLog_IS("         ....>" + pDispName + "<.... [ExistOldHPIP]");
                                    if (pDispName.StartsWith("IXVEVO Instant Printing Utility"))
                                    {
                                        p_Guid = sAppKeyName;
                                        LogCustomAction.WriteLog_IS("********Old HPIP INSTALLED *********GUID--->:" + p_Guid + " [ExistOldHPIP]");
                                        // Leaving the loop here still runs the finally block, so
                                        // the matched subkey is disposed; index is not incremented
                                        // for it.
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogCustomAction.WriteLog_IS("[ERROR]An error occurred ExistOldHPIP 2: " + ex.Message + " [ExistOldHPIP]");
                            }
                            finally
                            {
                                // The null check is needed because subKey is null when the open
                                // failed, and that case has already reached the inner catch.
                                if (subKey != null)
                                {
                                    subKey.Dispose();
                                }
                            }
                            index++;
                        }
                    }
                }

                LogCustomAction.WriteLog_IS("****END ***Searching OLD HPIP INStalled with GUID-->[" + p_Guid + "] [ExistOldHPIP]");
            }
            catch (Exception ex)
            { LogCustomAction.WriteLog_IS("[ERROR]An error occurred ExistOldHPIP: " + ex.Message + " [ExistValidACAD]"); }

            return p_Guid;
        }

        /// <summary>
        /// Returns 2 when the uninstall command starts with "MsiExec.exe /X", 1 when it starts with
        /// "MsiExec.exe /I", and 0 otherwise. It also returns 0 when guid is null or when the entry
        /// or its UninstallString value is missing.
        /// </summary>
        public int GetUninstallationHPIPType(int sys, string guid)
        {
            Log_IS LogCustomAction = new Log_IS();
            LogCustomAction.WriteLog_IS("************************************* [UninstallationHPIPType]");
            LogCustomAction.WriteLog_IS("********** get OLD HPIP UnInstallation type ********* [UninstallationHPIPType]");
            LogCustomAction.WriteLog_IS("************************************* [UninstallationHPIPType]");

            int p_OldHPIPAvailableUNInstall = 0;

            if (guid != null)
            {
                try
                {
                    string p_GuidPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + guid;
                    LogCustomAction.WriteLog_IS(p_GuidPath + " [UninstallationHPIPType]");

                    // If the entry is missing, key is null and the GetValue call throws. The catch
                    // below logs this and the method returns 0.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(p_GuidPath, false))
                    {
                        LogCustomAction.WriteLog_IS(@"Opened: " + p_GuidPath + " [UninstallationHPIPType]");

                        if (key.GetValue("UninstallString") != null)
                        {
                            string finalString = key.GetValue("UninstallString").ToString();
                            LogCustomAction.WriteLog_IS("         ....>" + finalString + "<.... [UninstallationHPIPType]");

                            // StartsWith here is case-sensitive, so "msiexec.exe /x{...}" gives 0.
                            // "MsiExec.exe /X{...}" gives 2, and a command that runs some other
                            // executable also gives 0.
                            if (finalString.StartsWith("MsiExec.exe /X"))
                            {
                                p_OldHPIPAvailableUNInstall = 2;
                                LogCustomAction.WriteLog_IS("********Old HPIP UnINSTALLatio type ********* 2--->:" + finalString + " [UninstallationHPIPType]");
                            }
                            else if (finalString.StartsWith("MsiExec.exe /I"))
                            {
                                p_OldHPIPAvailableUNInstall = 1;
                                LogCustomAction.WriteLog_IS("********Old HPIP UnINSTALLatio type ********* 2--->:" + finalString + " [UninstallationHPIPType]");
                            }
                        }
                    }

                    // This closing line is logged only when no exception occurred. The failure
                    // path writes only the error message.
                    LogCustomAction.WriteLog_IS("****END ***get OLD HPIP UnInstallation type-->[" + p_OldHPIPAvailableUNInstall.ToString() + "] [UninstallationHPIPType]");
                }
                catch (Exception ex)
                { LogCustomAction.WriteLog_IS("[ERROR]An error occurred ExistOldHPIP: " + ex.Message + " [UninstallationHPIPType]"); }
            }
            else
            {
                LogCustomAction.WriteLog_IS("****END ***get OLD HPIP UnInstallation type-->[guid==NULL] [UninstallationHPIPType]");
            }
            return p_OldHPIPAvailableUNInstall;
        }
    }
}
