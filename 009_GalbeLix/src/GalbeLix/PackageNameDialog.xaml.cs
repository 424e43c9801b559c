/*
 * Dialog for entering a package name on a MainWindowViewModel. The name is cleared when button1 is
 * clicked or when the window closes without a true DialogResult, such as through the title bar;
 * button2 closes with true and keeps it.
 */
using System.Windows;
using System.Windows.Controls;

using SolvoDex.ViewModel;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for PackageNameDialog.xaml
    /// </summary>
    public partial class PackageNameDialog : Window
    {
        public PackageNameDialog()
        {
            InitializeComponent();
        }
        
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is true here, so the closing handler leaves the name alone and the
            // clearing is done directly below.
            this.DialogResult = true;
            MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
            
            if (vm!=null)
                vm.PackageName = "";
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool DlgResult = false;
            // Closing without any button leaves DialogResult null, which is treated as false.
            if (DialogResult != null)
                DlgResult = DialogResult.Value;

            if(!DlgResult)
            {
                MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
                if (vm != null)
                    vm.PackageName = "";
            }
        }
    }
}
