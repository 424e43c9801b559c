/*
 * Central names shared across the program. It holds one computed storage folder path plus
 * constants for folder names, file names, registry key paths, registry value names, a process name
 * and a user agent string. Only HPrintPackagesFolder does any work; every other member is a
 * compile-time constant.
 */
using System;
using System.IO;

namespace EldaRel
{
    public class Definitions
    {
        /// <summary>
        /// A method rather than a constant because the Personal folder is resolved at run time for
        /// the current user.
        /// </summary>
        public static string HPrintPackagesFolder() { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\\HPrintJobsStorage"; }

        /// <summary>
        /// These are const, so their values are copied into each calling assembly at compile time;
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const string ThisProcessName = "HPePrintNShareProxyUI";
        public const string ThisUserAgent = "Designjet ePrintAndShare";
        public const string HPrintUploadedFolder = "Uploaded";
        public const string HPrintUploadQueue = "UploadQueue";
        public const string HPrintHPIPInboxFolder = "HPIPInbox";
        public const string HPrintHPIPOutBoxFolder = "HPIPOutBox";
        public const string HeleniContactsFolder = "Contacts";
        public const string HeleniLogsFolder = "Logs";
        public const string HeleniRemotePrintFolder = "RemotePrintInBox";
        public const string HeleniDownloadFolder = "Downloads";
        public const string HeleniContactsCached = "contacts.xml";
        public const string UploadedFilesLog = "uploaded.txt";
        public const string IncidencesLog = "HeleniProxyLog.txt";
        public const string UploaderRegistryKey = @"Software\\Velvito-Calmelix\\HPrintUploader";
        public const string DefaultUserRegistry = "Default-User";
        public const string DefaultURLRegistry = "Default-ServerURL";
        public const string ManualHttpProxy = "ManualHttpProxy";
        public const string HttpProxyCredentials = "HttpProxyCredentials";
        public const string CipValueRegistry = "CipValue";
        public const string EnableTraces = "traces";
        public const string ForceHTTP = "http";
        public const string ProxyUIExePath = "Proxy-UI-Exe-Path";
        /// <summary>
        /// CookiesRegistryKey is the UploaderRegistryKey path with one more segment, so the two
        /// must change together.
        /// </summary>
        public const string CookiesRegistryKey = @"Software\\Velvito-Calmelix\\HPrintUploader\\Cookies";
        public const string Session = "si";
        public const string HPrintInstallerRegistryKey = @"Software\\Velvito-Calmelix\\IXVEVO ePrint & Share installer";
        public const string UUID = "Uuid";
        public const string HPrintRegistryKey = @"Software\\Velvito-Calmelix\\HPrint";
        public const string InstallSource = "InstallSource";
        public const string HPePSPrinterManager = "HPePSPrinterManager.exe";
        public const string HPrintDefaultServerURL = "print-service.example";
    }
}
