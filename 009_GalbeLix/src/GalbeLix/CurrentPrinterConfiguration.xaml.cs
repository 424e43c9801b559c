/*
 * Modal printer-configuration window whose Apply and Cancel buttons close it with true or false as
 * the ShowDialog result, leaving the data itself to the window's bindings.
 */
using System.Windows;
using System.Windows.Controls;

using SolvoDex.ViewModel;


namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for CurrentPrinterConfiguration.xaml
    /// </summary>
    public partial class CurrentPrinterConfiguration : Window
    {
        public CurrentPrinterConfiguration()
        {
            InitializeComponent();
        }

        private void applyButton_Click( object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
