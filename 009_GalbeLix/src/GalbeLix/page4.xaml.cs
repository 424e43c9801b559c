/*
 * Final page of a printer-add flow, hosted in a NavigationWindow whose DataContext holds the
 * shared DiscoveryViewModel. Back returns to Page3 or Page1 according to the model's GeneralSearch
 * flag. The add button runs the model's add command only when the friendly name is unused, then
 * closes the host window. Typing in the name box enables button20 only for non-blank text.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using SolvoDex.Utils;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for Page4.xaml
    /// </summary>
    public partial class Page4 : System.Windows.Controls.Page
    {
        public Page4()
        {
            InitializeComponent();
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if the parent is some other type, so the null check only covers a
            // page with no parent.
            NavigationWindow window = (NavigationWindow)this.Parent;
            if (window != null)
            {
                DiscoveryViewModel model = window.DataContext as DiscoveryViewModel;
                if (model != null)
                {
                    if (model.GeneralSearch)
                    {
                        window.Navigate(new Uri("Page3.xaml", UriKind.Relative));
                    }
                    else
                    {
                        window.Navigate(new Uri("Page1.xaml", UriKind.Relative));
                    }
                }
            }
        }

        private void buttonAddPrinter_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow window = (NavigationWindow)this.Parent;
            if (window != null)
            {
                DiscoveryViewModel model = window.DataContext as DiscoveryViewModel;
                if (model != null)
                {
                    // A duplicate name shows a message and returns early, keeping the window open
                    // so the name can be edited.
                    if (!model.PrinterFriendlyNameExists())
                    {
                        model.AddPrintersCommand.Execute(null);
                    }
                    else
                    {
                        string msg = SolvoDex.Constants.getLiteralString("litPrinterNameExists");
                        string caption = ConfigMgr.Instance.ReadString(@"/Config/Values/AppPrettyName");
                        MessageBoxButton button = MessageBoxButton.OK;
                        MessageBoxImage buttonImage = MessageBoxImage.Asterisk;

                        SolvoDexMessageBox.Show(msg, caption, button, buttonImage);

                        return;
                    }
                }

            }
            // The window also closes when the DataContext is not a DiscoveryViewModel, and nothing
            // is added then.
            Window child = (Window)this.Parent;
            child.Close();
        }

        private void tbFriendlyName_KeyUp(object sender, RoutedEventArgs e)
        {
            // Text of "  " trims to length 0 and disables button20, while "Lab" enables it.
            button20.IsEnabled = (tbFriendlyName.Text.Trim().Length > 0);
        }
    }
}
