/*
 * Discovery progress page that moves on when its progress bar reaches 100. It goes to Page3 for a
 * general search and to Page4 otherwise, but only if the DiscoveryViewModel in the
 * NavigationWindow's DataContext reports that discovery completed with printers found. The Back
 * button returns to Page1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SolvoDex.Utils;
using SolvoDex.ViewModel;

namespace SolvoDex
{
    /// <summary>
    /// Interaction logic for Page2.xaml
    /// </summary>
    public partial class Page2 : System.Windows.Controls.Page
    {
        public Page2()
        {
            InitializeComponent();
        }
        private void buttonBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Navigation happens only when the page is the direct content of a NavigationWindow;
            // any other parent skips it.
            NavigationWindow window = this.Parent as NavigationWindow;
            if (window != null)
                window.Navigate(new Uri("Page1.xaml", UriKind.Relative));
        }

        private void progressBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double progress = e.NewValue;
            // The comparison is exact, so the bar's value has to land on 100; otherwise the page
            // stays put.
            if (progress == 100)
            {
                NavigationWindow window = (NavigationWindow)this.Parent;
                if (window != null)
                {
                    DiscoveryViewModel discoveryVM = window.DataContext as DiscoveryViewModel;
                    if (discoveryVM != null)
                    {
                        if (discoveryVM.DiscoveryCompleted && discoveryVM.PrintersFound)
                        {
                            if (discoveryVM.GeneralSearch == true)
                            {
                                window.Navigate(new Uri("Page3.xaml", UriKind.Relative));
                                return;
                            }

                            window.Navigate(new Uri("Page4.xaml", UriKind.Relative));
                        }
                    }
                }
            }
        }
    }
}
