/*
 * About window whose check-for-updates click opens the configured about-info link, or the default
 * server when that is empty, and then closes itself.
 */
using System.Windows.Input;
using SolvoDex;
using SolvoDex.ViewModel;
using System.Diagnostics;
using System.Windows;
using SolvoDex.Model;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void showCheckForUpdates(object sender, MouseButtonEventArgs e)
        {
            AboutViewModel aboutViewModel = this.DataContext as AboutViewModel;
            if (aboutViewModel != null)
            {
              string modelDisplayName = "";
              modelDisplayName = aboutViewModel.Config.AboutInfoUrl;
              // If both the configured URL and the default server are empty, nothing is started;
              // the window closes in every case, including when DataContext is not an
              // AboutViewModel.
              if (modelDisplayName == "")
                modelDisplayName = ServerConnection.GetDefaultServer();
              if (modelDisplayName != "")
                Process.Start(modelDisplayName);
            }
            Close();
        }
    }
}
