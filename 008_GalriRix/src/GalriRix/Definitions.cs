/*
 * Holds the fixed names used across the program: the process name, folder and file names under the
 * storage root, registry key and value names, the shell executable names and a default server URL.
 * ProxyLogs builds its log path from three of them.
 */
namespace GalriRix
{
	// Class (internal) that stores constants
	class Definitions
	{
    // Process name
		public const string ThisProcessName = "CyriZo";

    // Files and Folders
		public const string SolvoDexPackagesFolder = "SolvoDexJobsStorage";
    public const string SolvoDexUploadedFolder = "Uploaded";
    public const string SolvoDexHPIPInboxFolder = "HPIPInbox";
    public const string SolvoDexHPIPOutBoxFolder = "HPIPOutBox";
    public const string ZallezaContactsFolder = "Contacts";
    public const string ZallezaLogsFolder = "Logs";
    /// <summary>
    /// Unlike its neighbours this is a static field, not a const, so its value can be changed at
    /// run time.
    /// </summary>
    public static string ZallezaCaCertificateFile = "helenica.pem";

    public const string ZallezaContactsCached = "contacts.xml";
    public const string UploadedFilesLog = "uploaded.txt";
    public const string IncidencesLog = "ZallezaProxyLog.txt";
    
    // Registry
    public const string SolvoDexRegistryKey = "Software\\Velvito-Calmelix\\SolvoDexUploader";
    public const string DefaultUserRegistry = "Default-User";
    public const string DefaultURLRegistry = "Default-ServerURL";
    public const string EnableTraces = "traces";
    public const string ForceHTTP = "http";
    public const string ProxyUIExePath = "Proxy-UI-Exe-Path";

    // Shell
    public const string ObvaToShellProcessName = "ObvaToShell";
		public const string ObvaToShellExecutableName = "ObvaToShell.exe";

    public const string SolvoDexDefaultServerURL = "uploads.example";
	}
}
