using System.Windows;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// 
    /// Used in the scenario where a dialog box tries to close using MVVM
    /// 
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Attached property that lets a view model close a dialog by binding to it. Changes are
        /// copied to Window.DialogResult.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogHelper),
                                                new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Has no effect on anything that is not a Window.
                var window = d as Window;
                if (window != null)
                {
                    // WPF throws if DialogResult is set on a window not shown with ShowDialog.
                    // That exception is swallowed.
                    window.DialogResult = e.NewValue as bool?;
                }
            }
            catch
            {
                // keeping it quiet since anyway the mid-tier handles all the cases
            }
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

    }
}
