/*
 * Hosts an HTML update page in HtmlHost and hands AutoUpdateHtmlInteropClass to the page's script.
 * The page then drives the window through three events: close, remind-me-in-a-week and download. A
 * download request picks a writable file in an Updates folder under the given data directory and
 * fetches it asynchronously with WebClient, sending the supplied user agent. On success it
 * launches the file, closes the window and sets ShutDown for the caller to read. While m_webClient
 * is non-null a download is in flight, and closing the window first asks whether to cancel it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using SolvoDex.Model;
using SolvoDex.Utils;

namespace GalbeLix
{
    public partial class WebAutoUpdate : Window
    {
        private AutoUpdateHtmlInteropClass m_autoUpdateHtmlInteropClass;
        private ApplicationSettings m_appSettings;
        private string m_uri;
        private string m_hPrintAppDataDir;
        private string m_hPrintAppUpdateDir;
        private string m_tempInstallerFile;
        private IUserAgent m_userAgent;
        private WebClient m_webClient;

        public WebAutoUpdate(ApplicationSettings appSettings, string uri, string hPrintAppDataDir, IUserAgent userAgent)
        {
            m_appSettings = appSettings;
            m_uri = uri;
            m_hPrintAppDataDir = hPrintAppDataDir;
            m_hPrintAppUpdateDir = CreateUpdatePath(m_hPrintAppDataDir);
            m_userAgent = userAgent;

            // The interop object is built and wired here but reaches the page only in
            // HtmlHostLoaded. Its flag is true only when CheckForUpdatesInOneWeek compares equal
            // to true.
            m_autoUpdateHtmlInteropClass = new AutoUpdateHtmlInteropClass(appSettings.CheckForUpdatesInOneWeek == true);
            m_autoUpdateHtmlInteropClass.CloseAutoUpdateCalled += new EventHandler(m_autoUpdateHtmlInteropClass_CloseAutoUpdateCalled);
            m_autoUpdateHtmlInteropClass.DownloadUpdateCalled += new EventHandler<DownloadUpdateCalledEventArgs>(m_autoUpdateHtmlInteropClass_DownloadUpdateCalled);
            m_autoUpdateHtmlInteropClass.SetRemindMeInAWeekCalled += new EventHandler<SetRemindMeInAWeekEventArgs>(m_autoUpdateHtmlInteropClass_SetRemindMeInAWeekCalled);

            InitializeComponent();

            string appPrettyName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            Title = appPrettyName;

            this.ShutDown = false;
            HtmlHost.Navigate(new Uri(m_uri));
        }

        void m_autoUpdateHtmlInteropClass_SetRemindMeInAWeekCalled(object sender, SetRemindMeInAWeekEventArgs e)
        {
            // Only a true request rewrites the settings: it turns off asking and regular checks,
            // turns on the one-week check, and stamps the current time.
            if (e.RemindMeInAWeek)
            {
                m_appSettings.AskUserAboutUpdates = false;
                m_appSettings.CheckForUpdates = false;
                m_appSettings.CheckForUpdatesInOneWeek = true;
                m_appSettings.LastTimeCheckForUpdates = DateTime.Now;
            }
        }

        void m_autoUpdateHtmlInteropClass_DownloadUpdateCalled(object sender, DownloadUpdateCalledEventArgs e)
        {
            StartDownload(e.Uri);
        }

        void m_autoUpdateHtmlInteropClass_CloseAutoUpdateCalled(object sender, EventArgs e)
        {
            this.Close();
        }

        public bool ShutDown { get; private set; }

        private void HtmlHostLoaded(object sender, RoutedEventArgs e)
        {
            // Assigned once the host has loaded, so the page's script can call the interop object
            // as window.external.
            HtmlHost.ObjectForScripting = m_autoUpdateHtmlInteropClass;
        }

        private string CreateUpdatePath(string hPrintAppDataDir)
        {
            string hPrintAppUpdateDir = System.IO.Path.Combine(hPrintAppDataDir, "Updates");
            System.IO.Directory.CreateDirectory(hPrintAppUpdateDir);
            // The trailing separator lets callers append a file name by plain concatenation. For
            // example, C:\Data becomes C:\Data\Updates\.
            return hPrintAppUpdateDir + "\\";
        }

        private void StartDownload(string latestVersionURL)
        {
            Uri uri = new Uri(latestVersionURL);

            // The first candidate reuses the URL's last path segment, so .../setup.exe becomes
            // Updates\setup.exe.
            m_tempInstallerFile = m_hPrintAppUpdateDir + Path.GetFileName(uri.LocalPath);

            int retries = 6;
            int count = 0;
            FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.Write, m_tempInstallerFile);
            PermissionSet permissionSet = new PermissionSet(PermissionState.None);
            permissionSet.AddPermission(fp);

			// Up to six times, if the AppDomain does not grant write access to the candidate, it
			// tries a random name ending in .exe. After the sixth try the download proceeds with
			// the last candidate either way.
			while ( ( count < retries ) && 
				       ( permissionSet.IsSubsetOf( AppDomain.CurrentDomain.PermissionSet ) == false ) )
            {
                m_tempInstallerFile = m_hPrintAppUpdateDir + Path.GetRandomFileName() + ".exe";
                fp = new FileIOPermission(FileIOPermissionAccess.Write, m_tempInstallerFile);
                permissionSet = new PermissionSet(PermissionState.None);
                permissionSet.AddPermission(fp);
                ++count;
            }

            m_webClient = new WebClient();
            m_webClient.Headers.Add("user-agent", m_userAgent.UserAgent);
            m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(WebClient_DownloadProgressChanged);
            m_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(WebClient_DownloadFileCompleted);
            // Shows the progress bar; the handlers below update it and finish the flow.
            m_webClient.DownloadFileAsync(uri, m_tempInstallerFile);
            DownloadProgressBar.Visibility = Visibility.Visible;
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancel only comes from Window_Closing, and that close continues on its own, so
            // nothing is left to do here.
            if (e.Cancelled == true)
            {
                return;
            }

            // Cleared before Close so Window_Closing does not ask about cancelling a download that
            // has already finished.
            m_webClient = null;

            if (e.Error != null)
            {
                Trace.WriteLine("--> Error occurred when downloading the installer of a new version: " + e.Error);
                return;
            }

            try
            {
                // Launch failures are only traced; the window still closes and ShutDown is still
                // set.
                Process.Start(m_tempInstallerFile);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("--> Error occurred when trying to execute the installer of a new version: " + exception);
            }

            Close();
            this.ShutDown = true;
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Both values are byte counts, so the bar fills in proportion to the bytes received.
            DownloadProgressBar.Maximum = e.TotalBytesToReceive;
            DownloadProgressBar.Value = e.BytesReceived;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Yes cancels the download and lets the close continue; No keeps the window open and
            // the download running.
            if (m_webClient != null)
            {
                MessageBoxResult result = MessageBox.Show(SolvoDex.Constants.getLiteralString("litAskCancelDownload"), ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName"), MessageBoxButton.YesNo);
                if (MessageBoxResult.Yes == result)
                {
                    m_webClient.CancelAsync();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
