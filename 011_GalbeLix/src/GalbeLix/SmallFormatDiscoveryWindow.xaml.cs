using System;
using System.Windows;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    /// <summary>
    /// Adds a small-format printer found by the discovery wizard (it installs through its own
    /// installer); the view model closes it when the add is done or cancelled.
    /// </summary>
    public partial class SmallFormatDiscoveryWindow : Window
    {
        public SmallFormatDiscoveryWindow(DiscoveryViewModel discoveryViewModel)
        {
            InitializeComponent();
            EventHandler<DiscoveryVMEventArgs> close = (sender, e) => Close();
            discoveryViewModel.CloseAddSmallFormatPrinterTrigger += close;
            Closed += (sender, e) => discoveryViewModel.CloseAddSmallFormatPrinterTrigger -= close;
        }
    }
}
