/*
 * Constants shared by the setup code: the executable's path relative to the install folder, the
 * process names to stop, and the autorun registry entry.
 */
namespace ConfigUploader
{
    // ***************** Definitions *****************
    internal class Definitions
    {
        // *************** Constants ***************
        public const string CyriZoFileName = @"ProxyUploader\CyriZo.exe";
        public const string CyriZoProcessName = "CyriZo";
        public const string ObvaToShellProcessName = "ObvaToShell";
        public const string RenviRiaProcessName = "RenviRia";

        /// <summary>
        /// A subkey path that the operations open under LocalMachine, so its values apply at every
        /// user's logon.
        /// </summary>
        public const string RunAtLongonKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string CyriZoRunAtLongonValue = "Zalleza Uploader";
    }
}
