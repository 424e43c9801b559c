/*
 * Converts a bound bool to Visible or Hidden for WPF bindings; Hidden keeps the element's layout
 * space. ConvertBack returns true when the bound bool equals the parameter parsed as a bool.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SolvoDex.ViewModel
{
    public class boolToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value (such as an unset value) returns Visible.
            if (!(value is bool))
                return Visibility.Visible;
            var visible = (bool)value;
            if (visible)
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            var param = bool.Parse(parameter.ToString());
            // Example: value true and parameter "False" give true ^ false = true, and the negation
            // returns false. The parameter must parse as a bool, or bool.Parse throws
            // FormatException.
            return !((bool)value ^ param);
        }
    }
}
