/*
 * Code-behind that only loads the history manager window's XAML.
 */
using System.Windows;

namespace HPePrintNShareProxyUI
{
    public partial class HistoryManagerWindow : Window
    {
        public HistoryManagerWindow()
        {
            InitializeComponent();
        }
    }
}
