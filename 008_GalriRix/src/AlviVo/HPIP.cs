/*
 * Finds a helper application through a machine-wide registry key and starts it with a command line
 * supplied by the caller. The native key path is checked first and the Wow6432Node path second.
 * LaunchHPIP reopens the key after the installed check instead of reusing a handle, so each method
 * opens and closes its own key.
 */
namespace AlviVo
{
    using System.Diagnostics;
    using Microsoft.Win32;
    using System.ComponentModel;

    class HPIP
    {
        private const string HPIPKey = @"Software\Velvito-Calmelix\Heleni";
        private const string HPIPWOWKey = @"SOFTWARE\Wow6432Node\Velvito-Calmelix\Heleni";
        private const string HPIPPathKey = "HeleniApp";

        /// <summary>
        /// Returns an open read-only key that the caller must close, or null when neither location
        /// exists.
        /// </summary>
        private RegistryKey GetHPIPRegistryKey()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(HPIPKey);
            if (key == null)
            {
                //For 32 bit HPIP, 32 bit WOW
                key = Registry.LocalMachine.OpenSubKey(HPIPWOWKey);
            }
            return key;
        }
        public bool IsHPIPInstalled()
        {
            RegistryKey key = this.GetHPIPRegistryKey();
            // Being installed means only that one of the two keys exists; the HeleniApp value is
            // not checked here.
            if (key != null)
            {
                key.Close();
                return true;
            }
            return false;
        }

        public bool LaunchHPIP(string commandLine)
        {
            if (this.IsHPIPInstalled() == false)
            {
                return false;
            }

            RegistryKey hpipKey = this.GetHPIPRegistryKey();
            // The executable path is read from the HeleniApp value of whichever key was found.
            string heleniAppPath = hpipKey.GetValue(HPIPPathKey).ToString();
            hpipKey.Close();

            Process cmdLine = new Process();
            cmdLine.StartInfo.Arguments = commandLine;
            cmdLine.StartInfo.FileName = heleniAppPath;
            try
            {
                // Only a Win32Exception from starting the process, such as a file that cannot be
                // found, is turned into false; other exceptions reach the caller.
                cmdLine.Start();
            }
            catch (Win32Exception)
            {
                return false;
            }
            return true;
        }
    }
}
