/*
 * A wizard page sends the hosting NavigationWindow back to Page1 or Page2 or on to Page4, and
 * sorts its DataGrid's IPAddress column by numeric address instead of by text. The Sorting handler
 * catches that column, toggles its direction, and installs one of two comparers on the grid's
 * ListCollectionView. Both comparers inherit static helpers that turn a dotted address into a
 * 32-bit number and compare two addresses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Net;
using System.ComponentModel;

using System.Net.NetworkInformation;

using TorleTec.Utils;
using SolvoDex.ViewModel;

namespace SolvoDex
{
    public partial class Page3 : Page
    {

        public Page3()
        {
            InitializeComponent();
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when the page sits directly in a NavigationWindow; with any
            // other Parent the click does nothing.
            NavigationWindow w = this.Parent as NavigationWindow;
            if (w != null)
                w.Navigate(new Uri("Page1.xaml", UriKind.Relative));

        }

        private void buttonRefreshBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow w = this.Parent as NavigationWindow;
            if (w != null)
                w.Navigate(new Uri("Page2.xaml", UriKind.Relative));

        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow w = this.Parent as NavigationWindow;
            if (w != null)
                w.Navigate(new Uri("Page4.xaml", UriKind.Relative));

        }

        /// <summary>
        /// Abstract only so the two comparers can share these static helpers; it holds no state.
        /// </summary>
        private abstract class DPIpComparer
        {
            public static bool IsGreater(string ipAddr1, string ipAddr2)
            {
                return (IpAddressToLongBackwards(ipAddr1) > IpAddressToLongBackwards(ipAddr2));
            }

            public static bool IsLess(string ipAddr1, string ipAddr2)
            {
                return (IpAddressToLongBackwards(ipAddr1) < IpAddressToLongBackwards(ipAddr2));
            }

            private static uint IpAddressToLongBackwards(string ipAddress)
            {
                IPAddress ip = IPAddress.Parse(ipAddress);
                byte[] byteIP = ip.GetAddressBytes();

                uint ipnum = ((uint)(byteIP[0])) << 24;
                ipnum += ((uint)(byteIP[1])) << 16;
                ipnum += ((uint)(byteIP[2])) << 8;
                ipnum += (uint)byteIP[3];

                return ipnum;
            }
        }

        /// <summary>
        /// Returns -1 when x's address is numerically smaller and 1 when it is larger, so items run
        /// from lowest to highest address. Equal addresses give 0. Both items must be
        /// DiscoveredPrinterViewModel, or the casts throw.
        /// </summary>
        private class DescendentComparer : DPIpComparer, IComparer
        {
            public int Compare(object x, object y)
            {
                int val = 0;
                string ipAddressX = ((DiscoveredPrinterViewModel)x).IPAddress;
                string ipAddressY = ((DiscoveredPrinterViewModel)y).IPAddress;

                if (IsLess(ipAddressX, ipAddressY))
                {
                    val = -1;
                }
                else if (IsGreater(ipAddressX, ipAddressY))
                {
                    val = 1;
                }
                return val;
            }
        }

        /// <summary>
        /// The signs are the reverse of DescendentComparer, so items run from highest to lowest
        /// address. Equal addresses give 0.
        /// </summary>
        private class AscendentComparer : DPIpComparer, IComparer
        {
            public int Compare(object x, object y)
            {
                int val = 0;
                string ipAddressX = ((DiscoveredPrinterViewModel)x).IPAddress;
                string ipAddressY = ((DiscoveredPrinterViewModel)y).IPAddress;

                if (IsLess(ipAddressX, ipAddressY))
                {
                    val = 1;
                }
                else if (IsGreater(ipAddressX, ipAddressY))
                {
                    val = -1;
                }
                return val;
            }
        }

        #region Event handlers


        /// <summary>
        /// Only the IPAddress column is intercepted; every other column falls through to the grid's
        /// default sorting.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (e.Column.SortMemberPath == "IPAddress")
            {
                //needed to avoit the repopulation of the datagrid
                e.Handled = true;


                DataGrid dg = sender as DataGrid;
                // The custom sort goes on the default view of ItemsSource, which must be a
                // ListCollectionView, or the cast throws. Assigning CustomSort re-sorts that view
                // with the given comparer.
                ListCollectionView lcv = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(dg.ItemsSource);

                //No current Sort Direction
                if (e.Column.SortDirection == null)
                {
                    // The first click on an unsorted column picks Descending, and each later click
                    // flips the direction: none, then Descending, Ascending, Descending and so on.
                    e.Column.SortDirection = ListSortDirection.Descending;
                    lcv.CustomSort = new DescendentComparer();
                }
                else
                {
                    if (e.Column.SortDirection == ListSortDirection.Descending)
                    {
                        e.Column.SortDirection = ListSortDirection.Ascending;
                        lcv.CustomSort = new AscendentComparer();
                    }
                    else
                    {
                        e.Column.SortDirection = ListSortDirection.Descending;
                        lcv.CustomSort = new DescendentComparer();
                    }
                }
            }
        }

        #endregion

    }
}
