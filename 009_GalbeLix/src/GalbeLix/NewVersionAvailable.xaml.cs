/*
 * Update-notification window built from the passed-in ApplicationSettings, the ConfigMgr values
 * for app name and logo, and UpdateMgr's current and latest versions. Update opens the latest
 * version's URL and shuts the application down; Not now just closes. The two checkboxes rewrite
 * the update-check flags on the shared settings object, either deferring for a week or turning
 * checks off, and the window does not save them itself.
 */
using System;
using System.Windows;

using SolvoDex;
using SolvoDex.Model;
using SolvoDex.Utils;

namespace GalbeLix
{
    public partial class NewVersionAvailable
    {
        private ApplicationSettings m_appSettings;

        public NewVersionAvailable(ApplicationSettings appSettings)
        {
            
            InitializeComponent();
            m_appSettings = appSettings;

            string prettyName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            this.Title = prettyName;
            // The configured logo path is resolved as a pack URI inside the application's own
            // resources.
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/" + ConfigMgr.Instance.ReadString("/Config/Values/AppLogo"), UriKind.RelativeOrAbsolute));
            // The localized message is a format string whose placeholder receives the pretty name.
            NewVersionMsg.Text = string.Format(Constants.getLiteralString("litNewVersionAvailable"), prettyName);

            UpdateMgr updateMgr = UpdateMgr.Instance;
            YourVersionString.Text = FormatVersion( updateMgr.currentVersion) ;
            LatestVersionString.Text = FormatVersion( updateMgr.latestVersion );
        }

        /// <summary>
        /// Produces Major.Minor and adds .Build only when the Version has one, so 2.1 gives "2.1"
        /// and 2.1.5 gives "2.1.5"; any revision part is dropped.
        /// </summary>
        public string FormatVersion(Version version)
        {
            string ver;
            ver =  version.Major.ToString() + ".";
            ver += version.Minor.ToString();
            if (version.Build != -1)
            {
                ver += "." + version.Build.ToString();
            }
            return ver;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateMgr updateMgr = UpdateMgr.Instance;
            // Hands the URL to the shell, which opens it with its registered handler.
            System.Diagnostics.Process.Start(updateMgr.latestVersionURL); 
            this.Close();
            Application.Current.Shutdown();
        }

        private void NotNow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RemindMeInOneWeekCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            m_appSettings.AskUserAboutUpdates = false;
            m_appSettings.CheckForUpdates = false;
            m_appSettings.CheckForUpdatesInOneWeek = true;
            // Records now as the start of the one-week wait.
            m_appSettings.LastTimeCheckForUpdates = DateTime.Now;
        }

        private void NoMoreUpdatesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            m_appSettings.AskUserAboutUpdates = false;
            m_appSettings.CheckForUpdates = false;
            m_appSettings.CheckForUpdatesInOneWeek = false;
        }
    }
}
