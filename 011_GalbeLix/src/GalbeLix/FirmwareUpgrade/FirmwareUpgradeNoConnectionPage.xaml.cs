using System.Windows.Controls;

namespace GalbeLix.FirmwareUpgrade
{
    /// <summary>
    /// Shown when the firmware cannot be downloaded for want of a connection: retry or cancel,
    /// through the download view model's controller.
    /// </summary>
    public partial class FirmwareUpgradeNoConnectionPage : Page, IPage
    {
        public FirmwareUpgradeNoConnectionPage()
        {
            InitializeComponent();
        }

        object IPage.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
