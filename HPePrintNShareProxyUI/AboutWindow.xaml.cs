/*
 * Code-behind that only loads the about window's XAML content.
 */
using System.Windows;

namespace HPePrintNShareProxyUI
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
