/*
 * Code-behind for the firmware upload page, which passes the IPage DataContext straight through to
 * the element's own DataContext, so holders of an IPage can read and set the page's bound view
 * model.
 */
namespace GalbeLix.FirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for FirmwareUploadPage.xaml
    /// </summary>
    public partial class FirmwareUploadPage : IPage
    {
        public FirmwareUploadPage()
        {
            InitializeComponent();
        }
        #region IPage Members

        object IPage.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
