/*
 * Code-behind that only loads the balloon notification window's XAML.
 */
using System.Windows;

namespace HPePrintNShareProxyUI
{
    public partial class BalloonWindow : Window
    {
        public BalloonWindow()
        {
            InitializeComponent();
        }
    }
}
