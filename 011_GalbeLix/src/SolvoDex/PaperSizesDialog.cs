/*
 * Code-behind for the paper sizes dialog.
 */
using System.Windows;

namespace SolvoDex
{
    /// <summary>
    /// Interaction logic for PaperSizesDialog.xaml
    /// </summary>
    public partial class PaperSizesDialog : Window
    {
        public PaperSizesDialog()
        {
            InitializeComponent();
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
        }
    }
}
