/*
 * Starts the program as a single instance: it exits at once if another copy runs or the
 * certificate file beside the executable is missing. Otherwise it initialises a WebAPIShell, gives
 * its commander the certificate and hands it to the coordinator, which the UploadDialog receives.
 * After the dialog closes it shuts the shell down, killing it instead when shutdown fails or the
 * coordinator returns no commander.
 */
namespace GalriRix
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using WebAPIClient;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Returning here comes before any handler is registered or shell created, so there is
            // nothing to clean up.
            if (ProgramAlreadyRunning())
            {
                return;
            }

            // The path is the executable's directory joined with a backslash.
            var helenicaFile = new FileInfo(Application.ExecutablePath).DirectoryName + @"\" + Definitions.ZallezaCaCertificateFile;
            if (!File.Exists(helenicaFile))
            {
                var msg1 = Utils.ProxyResources.GetString("IDS_ERROR");
                var msg2 = Utils.ProxyResources.GetString("IDS_CERTIFICATE_NOT_FOUND");
                MessageBox.Show(msg1 + " " + helenicaFile + " " + msg2);
                return;
            }

            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);

            m_ProxyCoordinator = new SyveLor.Coordinator();
            m_WebAPI = new WebAPIShell();
            string strError = "";
            // On failure Init fills strError, which becomes the message body below.
            if (m_WebAPI.Init(ref strError))
            {
                WebAPICommander commander = null;
                m_WebAPI.GetCommander(ref commander);
                // The certificate is set before the coordinator receives the commander.
                commander.SetCertificate(helenicaFile);
                m_ProxyCoordinator.SetWebAPI(ref commander);
                Application.SetCompatibleTextRenderingDefault(false);
                // Run blocks until the dialog closes, so the shutdown below follows it.
                Application.Run(new UploadDialog(ref m_ProxyCoordinator));
            }
            else
            {
                String caption = Utils.ProxyResources.GetString("IDS_PROXY_INITIALIZATION_FAILURE");
                MessageBox.Show(strError, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            WebAPICommander webapi = null;
            bool succeded = false;
            // This also runs after a failed Init; while GetWebAPI returns false, succeded stays
            // false and the shell is killed.
            if (m_ProxyCoordinator.GetWebAPI(ref webapi))
            {
                succeded = m_WebAPI.ShutDown();
            }

            if (!succeded)
            {
                m_WebAPI.Kill();
            }
        }

        private static bool ProgramAlreadyRunning()
        {
            // The result includes this process, so a lone copy gives 1 and a second copy gives 2,
            // which is over 1.
            var proc = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // Mono names every other managed process after the runtime; those whose command line
            // runs this program are copies of it too.
            var copiesUnderMono = Array.FindAll(Process.GetProcessesByName("mono-sgen"), p => RunsThisProgram(p.Id));
            return (proc.Length + copiesUnderMono.Length > 1);
        }

        private static bool RunsThisProgram(int processId)
        {
            try
            {
                // The runtime's command line: its options, then the program's file and arguments.
                string[] args = File.ReadAllText("/proc/" + processId + "/cmdline").Split('\0');
                // Any argument ending in the name plus ".exe", in any case, counts, so a full path
                // to the file matches.
                return Array.Exists(args, arg => arg.EndsWith(Definitions.ThisProcessName + ".exe", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                // A process that has ended is no copy.
                return false;
            }
        }

        /// <summary>
        /// Ending the session kills the shell rather than shutting it down.
        /// </summary>
        private static void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            m_WebAPI.Kill();
        }

        /// <summary>
        /// Static so that both Main and the session-ending handler reach the same objects.
        /// </summary>
        private static SyveLor.Coordinator m_ProxyCoordinator;
        private static WebAPIShell m_WebAPI;
    }
}
