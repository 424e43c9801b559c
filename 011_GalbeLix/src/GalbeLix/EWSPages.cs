using System.Windows.Controls;
using System.Windows;


namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for EWSPages.xaml
    /// </summary>
    public partial class EWSPages : Window
    {
        /// <summary>
        /// Window hosting a WebBrowser for the printer's web pages.
        /// </summary>
        public EWSPages()
        {
            InitializeComponent();
        }
    }
}
