using System.Windows;
using SolvoDex.Utils;

namespace GalbeLix
{
    /// <summary>
    /// The welcome dialog shown at start-up, with its "do not show again" choice.
    /// </summary>
    public partial class WelcomeScreen : Window
    {
        public WelcomeScreen()
        {
            InitializeComponent();
            Title = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            tbWelcome.Text = "Welcome to " + Title;
        }

        public bool DoNotShowAgain
        {
            get { return cbDoNotShowAgain.IsChecked == true; }
        }
    }
}
