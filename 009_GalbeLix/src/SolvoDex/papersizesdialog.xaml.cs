/*
 * Paper sizes window whose Apply button sets DialogResult to true, which closes a window opened
 * with ShowDialog and returns true to the caller.
 */
using System.Windows;
using SolvoDex.ViewModel;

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
            DialogResult = true;
        } 

    }
}
