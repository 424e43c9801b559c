using System.Windows;
using SolvoDex.Utils;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    /// <summary>
    /// The splash screen shown while the application starts: its name and version.
    /// </summary>
    public partial class IpSplashScreen : Window
    {
        public IpSplashScreen()
        {
            InitializeComponent();
            tbName.Text = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            DataContext = new SplashScreenViewModel();
        }
    }
}
