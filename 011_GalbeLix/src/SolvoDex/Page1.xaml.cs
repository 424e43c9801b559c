/*
 * Code-behind for a page whose button tells the hosting navigation window to load Page2.xaml.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SolvoDex
{
    /// <summary>
    /// Interaction logic for Page1.xaml
    /// </summary>
    public partial class Page1 : Page
    {
        #region	C-Tor
        public Page1()
        {
            InitializeComponent();
        }
        #endregion
        
        #region call backs
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // When the page's Parent is not a NavigationWindow, the as-cast yields null and the
            // click does nothing.
            NavigationWindow navWin = this.Parent as NavigationWindow;
            if (null != navWin)
            {
                navWin.Navigate(new System.Uri("Page2.xaml", System.UriKind.Relative));
            }
        }
        #endregion  //#region call backs
    }
}
