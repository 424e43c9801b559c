using System.Windows;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for EWSPages.xaml
    /// </summary>
    public partial class EWSPages : Window
    {
        /// <summary>
        /// Plain window; it holds only a browser control.
        /// </summary>
        public EWSPages()
        {
            InitializeComponent();
        }
    }
}
