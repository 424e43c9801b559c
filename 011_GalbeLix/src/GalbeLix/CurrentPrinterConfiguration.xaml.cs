/*
 * Printer configuration dialog whose Apply and Cancel handlers only set DialogResult, so the code
 * that opened it learns which button was pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GalbeLix
{
    public partial class CurrentPrinterConfiguration : Window
    {
        #region Constructors

        public CurrentPrinterConfiguration()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods and Events

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion Methods and Events
    }
}
