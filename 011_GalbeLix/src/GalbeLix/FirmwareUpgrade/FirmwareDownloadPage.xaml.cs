/*
 * Firmware download page that exposes its WPF DataContext through IPage, so code holding only an
 * IPage can set the page's bound data.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalbeLix.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for FirmwareDownloadPage.xaml
    /// </summary>
    public partial class FirmwareDownloadPage : Page, IPage
    {
        #region Constructors

        public FirmwareDownloadPage()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Interfaces

        /// <summary>
        /// The explicit implementation forwards to the FrameworkElement property, so both names
        /// read and write one value.
        /// </summary>
        object IPage.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion Interfaces
    }
}
