/*
 * Progress window for a ProgressRenderViewModel. On load it removes the WS_SYSMENU style from its
 * Win32 window, which hides the title-bar system menu and close button, and any close still goes
 * through the view model's CancelCommand when that command can run.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using SolvoDex.ViewModel;

namespace GalbeLix
{
    public partial class ProgressRender : Window
    {
        private const Int32 GWL_STYLE = -16;
        private const Int32 WS_SYSMENU = 524288;

        public ProgressRender()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {

            ProgressRenderViewModel vm = this.DataContext as ProgressRenderViewModel;

            // Closing is not cancelled here; it only gives the view model the chance to stop the
            // work in progress.
            if ( vm.CancelCommand.CanExecute(null) )
            {
                vm.CancelCommand.Execute(null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Reads the current window style and clears just the system-menu bit, keeping every
            // other style bit.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        [DllImport("user32.dll", SetLastError = true)]
        private extern static Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

        [DllImport("user32.dll")]
        private extern static Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);
    }
}
