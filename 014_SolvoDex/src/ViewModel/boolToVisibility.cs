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
            // The cast throws for null before the null check runs, so a null value never returns
            // Visible.
            var visible = (bool)value;
            if (value == null)
                return Visibility.Visible;
            if (visible)
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Returns value when the parameter is "true" and its negation when it is "false"; a
            // parameter that does not parse as a bool throws.
            var param = bool.Parse(parameter.ToString());
            return !((bool)value ^ param);
        }
    }
}
