/*
 * Keeps per-user settings for an uploader under one HKCU subkey. InitDefaultValues creates that
 * key or fills in any values it lacks. The getters read the user name and server URL and fall back
 * to built-in defaults. The setters overwrite those two values. Each method opens and closes its
 * own handles, so the methods share no state beyond the registry itself. The setters return false
 * when the key does not exist, so InitDefaultValues has to run before them for a write to succeed,
 * while the getters work without the key.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace GalriRix
{
    class ConfigRegistry
    {
        /// <summary>
        /// Makes sure the key holds five values: the server URL, the user name, two DWord flags set
        /// to 0, and the path of the running executable.
        /// </summary>
        public static void InitDefaultValues()
        {
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkPrinterGWRestKey = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader");
            // When the key is missing, CreateSubKey returns a writable handle, and every value is
            // written without checking.
            if (rkPrinterGWRestKey == null)
            {
                rkPrinterGWRestKey = hkcu.CreateSubKey(@"Software\Velvito-Calmelix\HPrintUploader");
                if (rkPrinterGWRestKey != null)
                {
                    rkPrinterGWRestKey.SetValue("Default-ServerURL", @"uploader.example");
                    rkPrinterGWRestKey.SetValue("Default-User", @"");
                    rkPrinterGWRestKey.SetValue("traces", 0, RegistryValueKind.DWord);
                    rkPrinterGWRestKey.SetValue("http", 0, RegistryValueKind.DWord);
                    Process currentProcess = Process.GetCurrentProcess();
                    // MainModule.FileName is the full path of the current process's main
                    // executable.
                    rkPrinterGWRestKey.SetValue("Proxy-UI-Exe-Path", currentProcess.MainModule.FileName, RegistryValueKind.String);
                    rkPrinterGWRestKey.Close();
                }
            }
            else
            {
                // OpenSubKey without a second argument returns a read-only handle, so it is closed
                // and reopened writable before any SetValue.
                rkPrinterGWRestKey.Close();
                rkPrinterGWRestKey = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader", true);
                if (rkPrinterGWRestKey != null)
                {
                    // Each value is written only when it is absent, so existing settings survive,
                    // including an empty user name.
                    if (rkPrinterGWRestKey.GetValue("Default-ServerURL") == null)
                    {
                        rkPrinterGWRestKey.SetValue("Default-ServerURL", @"uploader.example");
                    }
                    if (rkPrinterGWRestKey.GetValue("Default-User") == null)
                    {
                        rkPrinterGWRestKey.SetValue("Default-User", @"");
                    }
                    if (rkPrinterGWRestKey.GetValue("traces") == null)
                    {
                        rkPrinterGWRestKey.SetValue("traces", 0, RegistryValueKind.DWord);
                    }
                    if (rkPrinterGWRestKey.GetValue("http") == null)
                    {
                        rkPrinterGWRestKey.SetValue("http", 0, RegistryValueKind.DWord);
                    }
                    if (rkPrinterGWRestKey.GetValue("Proxy-UI-Exe-Path") == null)
                    {
                        Process currentProcess = Process.GetCurrentProcess();
                        rkPrinterGWRestKey.SetValue("Proxy-UI-Exe-Path", currentProcess.MainModule.FileName, RegistryValueKind.String);
                    }
                    rkPrinterGWRestKey.Close();
                }
            }
            hkcu.Close();
        }

        /// <summary>
        /// Returns the stored user name, or an empty string when either the key or the value is
        /// missing.
        /// </summary>
        public static string geUserName()
        {
            string userName = "";
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkPrinterGWRestKey = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader");
            if (rkPrinterGWRestKey == null)
            {
                userName = "";
            }
            else
            {
                // The cast expects a string value; a value of another kind stored under this name
                // would make the cast throw.
                userName = (string)rkPrinterGWRestKey.GetValue("Default-User");
                if (userName == null)
                {
                    userName = "";
                }
                rkPrinterGWRestKey.Close();
            }
            hkcu.Close();
            return userName;
        }

        /// <summary>
        /// Uses the same default host as InitDefaultValues whether the key or only the value is
        /// missing, so a returned result is never null.
        /// </summary>
        public static string getServiceURI()
        {
            string serviceURI;
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkPrinterGWRestKey = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader");
            if (rkPrinterGWRestKey == null)
            {
                serviceURI = @"uploader.example";
            }
            else
            {
                serviceURI = (string)rkPrinterGWRestKey.GetValue("Default-ServerURL");
                if (serviceURI == null)
                {
                    serviceURI = @"uploader.example";
                }
                rkPrinterGWRestKey.Close();
            }
            hkcu.Close();
            return serviceURI;
        }

        /// <summary>
        /// Overwrites the user name only when the key already exists; the method never creates the
        /// key and returns false instead.
        /// </summary>
        public static bool setDefaultUserName(string newUserName)
        {
            bool retVal = false;
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkExtUploadKeyRW = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader", true);
            if (rkExtUploadKeyRW != null)
            {
                rkExtUploadKeyRW.SetValue("Default-User", newUserName);
                rkExtUploadKeyRW.Close();
                retVal = true;
            }
            hkcu.Close();
            return retVal;
        }

        /// <summary>
        /// Works like setDefaultUserName but for Default-ServerURL; the string is stored as given,
        /// with no format check.
        /// </summary>
        public static bool setDefaultServiceURI(string newServiceURI)
        {
            bool retVal = false;
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkExtUploadKeyRW = hkcu.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader", true);
            if (rkExtUploadKeyRW != null)
            {
                rkExtUploadKeyRW.SetValue("Default-ServerURL", newServiceURI);
                rkExtUploadKeyRW.Close();
                retVal = true;
            }
            hkcu.Close();
            return retVal;
        }
    }
}
