/*
 * Second page of the flow, shown while discovery runs. Back returns to Page1.xaml. When the
 * progress bar reaches 100, the page reads the DiscoveryViewModel from the hosting
 * NavigationWindow's DataContext and, if discovery has completed with printers found, moves on to
 * Page3.xaml for a general search or Page4.xaml otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


using SolvoDex.ViewModel;


namespace SolvoDex
{
    /// <summary>
    /// Interaction logic for Page2.xaml
    /// </summary>
    public partial class Page2 : Page
    {
        public Page2()
        {
            InitializeComponent();

        }
        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow navigationWindow = Parent as NavigationWindow;
            if (navigationWindow != null)
            {
                navigationWindow.Navigate(new Uri("Page1.xaml", UriKind.Relative));
            }
        }

        private void progressBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double val = e.NewValue;

            // Only a value exactly equal to 100 triggers the check; intermediate values such as
            // 99.5 are ignored.
            if (val == 100d)
            {
                NavigationWindow navigationWindow = (NavigationWindow) Parent;

                if (navigationWindow != null)
                {
                    DiscoveryViewModel discovery = navigationWindow.DataContext as DiscoveryViewModel;

                    if (discovery !=null )
                    {
                        // If discovery is not complete or found no printers, the page stays put
                        // even at 100.
                        if( discovery.DiscoveryCompleted  && discovery.PrintersFound)
                        {
                            if( discovery.GeneralSearch)
                            {
                                navigationWindow.Navigate(new Uri("Page3.xaml", UriKind.Relative));
                            }
                            else
                            {
                                navigationWindow.Navigate(new Uri("Page4.xaml", UriKind.Relative));
                            }
                        }
                    }
                }
            }
        }
    }
}
