/*
 * Asks the user to confirm a language change and whether to restart. After the window closes, the
 * caller reads ChangeLanguage and Restart. Restart sets Restart, and Cancel clears ChangeLanguage.
 * Closing the window any other way keeps the defaults: change the language, no restart.
 */
using System.Windows;
using SolvoDex.Utils;

namespace GalbeLix
{
    public partial class ChangeLanguageNotificationWindow : Window
    {
        public bool Restart { get; set; }
        public bool ChangeLanguage { get; set; }

        public ChangeLanguageNotificationWindow()
        {
            this.Restart = false;
            this.ChangeLanguage = true;

            InitializeComponent();

            // The localized template gets the configured app pretty name as its {0} argument.
            tbCLNRestartText.Text = string.Format(SolvoDex.Constants.getLiteralString("litLanguageRestart"), ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName"));
        }

        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            this.Restart = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeLanguage = false;
            Close();
        }
    }
}
