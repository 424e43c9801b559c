using System.Windows;
using System.Windows.Controls;

namespace GalbeLix.Contacts
{
    /// <summary>
    /// Interaction logic for CSVSettings.xaml
    /// </summary>
    public partial class CSVSettings : Page
    {
        /// <summary>
        /// Constructor of the view CSVSettings.
        /// </summary>
        public CSVSettings()
        {
            // Only loads the XAML; the controller assigns a CSVSettingsViewModel as DataContext.
            InitializeComponent();
        }
    }
}
