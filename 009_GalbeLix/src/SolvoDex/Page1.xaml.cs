/*
 * First page of a navigation flow; its button moves the hosting NavigationWindow to Page2.xaml.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using SolvoDex.ViewModel;

namespace SolvoDex
{
    /// <summary>
    /// Interaction logic for Page1.xaml
    /// </summary>
    public partial class Page1 : Page
    {
        public Page1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // When the page is not hosted directly in a NavigationWindow the cast gives null and
            // the click does nothing.
            NavigationWindow navigationWindow = Parent as NavigationWindow;
            if (navigationWindow != null)
            {
                navigationWindow.Navigate(new Uri("Page2.xaml", UriKind.Relative));
            }
        }
    }
}
