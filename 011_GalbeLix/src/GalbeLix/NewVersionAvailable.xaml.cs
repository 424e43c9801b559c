/*
 * Update dialog that shows the latest version and its highlights from UpdateMgr and, on request,
 * downloads the installer into an Updates folder under the given data directory and launches it.
 * Update_Click calls BackgroundDownload, which picks a target path and starts an asynchronous
 * WebClient download. Progress events drive the progress bar, and the completion handler runs the
 * installer, closes the window and sets ShutDown. The m_webClient field is set when a download
 * starts and cleared on error or success, and Window_Closing treats a non-null value as a running
 * download. The two checkboxes only rewrite update-check flags in ApplicationSettings.
 */
using SolvoDex;
using SolvoDex.Model;
using SolvoDex.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Resources;

namespace GalbeLix
{
    /// <summary> 
    /// Dialog that tells the user a new version is available and offers to download and install it.
    /// </summary>
    public partial class NewVersionAvailable : Window
    {
        /// <summary>
        /// The checkbox handlers and Update_Click write update preferences into this object.
        /// </summary>
        private ApplicationSettings m_appSettings;
        /// <summary>
        /// This path ends in a backslash, so file names are appended with plain concatenation.
        /// </summary>
        private string hPrintAppUpdateDir;
        private WebClient m_webClient;
        /// <summary>
        /// This is the full path the installer is saved to and later passed to Process.Start.
        /// </summary>
        private string m_tempInstallerFile;
        private IUserAgent userAgent;

        /// <summary> 
        /// Constructor for the new version dialog.
        /// </summary>
        /// <param name="appSettings">Application settings</param>
        /// <param name="hPrintAppDataDir">Directory in hidden user folder where the application stores preferences and stuff.</param>
        /// <param name="userAgent">User agent sent with the download request.</param>
        public NewVersionAvailable(ApplicationSettings appSettings, string hPrintAppDataDir, IUserAgent userAgent)
        {
            InitializeComponent();
            // ShutDown stays false unless the installer download finishes, so the caller can check
            // it after the dialog closes.
            ShutDown = false;
            m_appSettings = appSettings;
            // The Updates folder is created here, before any click, so the download has a target
            // directory.
            hPrintAppUpdateDir = CreateUpdatePath(hPrintAppDataDir);

            string appPrettyName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            Title = appPrettyName;
            Icon = BitmapFrame.Create(new Uri("pack://application:,,,/" + ConfigMgr.Instance.ReadString("/Config/Values/AppLogo")));
            NewVersionMsg.Text = String.Format(Constants.getLiteralString("litNewVersionAvailable"), appPrettyName);

            UpdateMgr mgr = UpdateMgr.Instance;
            // These values are read from what UpdateMgr already holds, so the update check has to
            // run before this dialog is built.
            LatestVersionString.Text = FormatVersion(mgr.latestVersion);
            VersionHighlightsString.Text = mgr.whatsNewText;

            this.userAgent = userAgent;
        }

        public bool ShutDown { get; set; } // Flag that indicates whether the application should shut down.

        public string FormatVersion(Version version)
        {
            string vrs = version.Major.ToString();
            vrs += ".";
            vrs += version.Minor.ToString();
            if (version.Build != -1)
            {
                vrs = vrs + "." + version.Build.ToString();
            }
            return vrs;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // disable the window
            UpdateButton.IsEnabled = false;
            // Both buttons stay disabled during the download so it can't be started twice; only
            // the error path turns them back on.
            NotNowButton.IsEnabled = false;

            // start downloading the file.
            UpdateMgr mgr = UpdateMgr.Instance;
            // This is set as soon as the user accepts the update, whether or not the download
            // later succeeds.
            m_appSettings.ShowWelcomeDialog = true;
            BackgroundDownload(mgr.latestVersionURL);
        }

        private void NotNow_Click(object sender, RoutedEventArgs e)
        {
            // just close window
            Close();
        }

        private void RemindMeInOneWeekCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // don't ask about updates for now
            m_appSettings.AskUserAboutUpdates = false;
            m_appSettings.CheckForUpdates = false;

            // check again in a week
            m_appSettings.CheckForUpdatesInOneWeek = true;
            // This timestamp marks the start of the one-week wait.
            m_appSettings.LastTimeCheckForUpdates = DateTime.Now;
        }

        private void NoMoreUpdatesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // don't ask user about updates anymore, don't update, don't remind user
            m_appSettings.AskUserAboutUpdates = false;
            m_appSettings.CheckForUpdates = false;
            // This also clears the one-week reminder, so the two checkboxes leave different flags
            // behind.
            m_appSettings.CheckForUpdatesInOneWeek = false;
        }

        private string CreateUpdatePath(string hPrintAppDataDir)
        {
            // create temp path for storing download
            string updatesPath = Path.Combine(hPrintAppDataDir, "Updates");
            // CreateDirectory does nothing when the folder already exists, so later runs reuse it.
            Directory.CreateDirectory(updatesPath);
            return updatesPath + @"\";
        }

        private void BackgroundDownload(string latestVersionURL)
        {
            Uri downloadFile = new Uri(latestVersionURL);
            // The server's file name is kept: a URL ending in /setup.exe saves to
            // Updates\setup.exe.
            m_tempInstallerFile = hPrintAppUpdateDir + Path.GetFileName(downloadFile.LocalPath);

            // Up to six random .exe names are tried while the AppDomain's granted permissions lack
            // write access to the chosen path; if none qualifies, the last name is used anyway.
            int maxTries = 6, currentTry = 0;
            FileIOPermission filePermission = new FileIOPermission(FileIOPermissionAccess.Write, m_tempInstallerFile);
            PermissionSet grantedPermissionSet = new PermissionSet(PermissionState.None);
            grantedPermissionSet.AddPermission(filePermission);
            // trying a random filename if the first one can't be written.
            while (currentTry < maxTries && !grantedPermissionSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
            {
                m_tempInstallerFile = hPrintAppUpdateDir + Path.GetRandomFileName() + ".exe";
                filePermission = new FileIOPermission(FileIOPermissionAccess.Write, m_tempInstallerFile);
                grantedPermissionSet = new PermissionSet(PermissionState.None);
                grantedPermissionSet.AddPermission(filePermission);
                ++currentTry;
            }

            m_webClient = new WebClient();
            // The user agent comes from the injected IUserAgent and is set before the request
            // starts.
            m_webClient.Headers.Add("user-agent", userAgent.UserAgent);
			m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(WebClient_DownloadProgressChanged);
			 m_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(WebClient_DownloadFileCompleted);
			// This call returns at once. WebClient raises its events through the calling thread's
			// synchronization context, which is why the handlers can set controls directly.
			m_webClient.DownloadFileAsync(downloadFile, m_tempInstallerFile);
			
            DownloadProgressBar.Visibility = Visibility.Visible;
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download comes from Window_Closing after the user answered Yes, and that
            // window closes anyway, so nothing else is done.
            if (e.Cancelled)
                return;
            if (e.Error != null)
            {
                // Clearing the client lets the window close later without asking about a download,
                // and the re-enabled buttons allow another try.
                m_webClient = null;
                Trace.WriteLine("--> Error occurred when downloading the installer of a new version: " + e.Error.ToString());
                UpdateButton.IsEnabled = true;
                NotNowButton.IsEnabled = true;
                return;
            }
            m_webClient = null; // download complete

            // launch the installer
            try
            {
                // Process.Start runs the downloaded file through the shell. A failure is only
                // traced, and the window still closes with ShutDown set.
                Process.Start(m_tempInstallerFile);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("--> Error occurred when trying to execute the installer of a new version: " + ex.ToString());
            }

            // close this window
            Close();
            // m_webClient is already null here, so the Close above did not prompt.
            ShutDown = true;
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Maximum and Value are both in bytes, so the bar fills in proportion to the data
            // received.
            DownloadProgressBar.Maximum = e.TotalBytesToReceive;
            DownloadProgressBar.Value   = e.BytesReceived;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_webClient != null)
            {
                // then there's got to be a download in progress
                MessageBoxResult yesno = MessageBox.Show(Constants.getLiteralString("litAskCancelDownload"),
                                                         ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName"),
                                                         MessageBoxButton.YesNo);
                if (MessageBoxResult.Yes == yesno)
                {
                    // CancelAsync makes the completion handler run with Cancelled set, and the
                    // window still closes because e.Cancel stays false.
                    m_webClient.CancelAsync();
                }
                else
                {
                    // Answering No keeps the window open and the download running.
                    e.Cancel = true;
                }
            }
        }
    }
}
