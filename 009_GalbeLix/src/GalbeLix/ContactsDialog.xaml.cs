/*
 * Code-behind for a contact-picking window whose DataContext is expected to be a ShareViewModel.
 * The OK button closes it with a true result, and double-clicking a grid row asks the view model
 * to add the current selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SolvoDex.ViewModel;
using Microsoft.Windows.Controls;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;

namespace GalbeLix
{
    public partial class ContactsDialog : Window
    {
        public ContactsDialog()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            // Maps the clicked element up to its containing row; clicks on headers or empty space
            // give null and are ignored.
            DataGridRow row = ItemsControl.ContainerFromElement(grid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row == null)
                return;

            ShareViewModel vm = this.DataContext as ShareViewModel;
            if (vm != null)
                vm.AddToSelection();
        }

    }
}
