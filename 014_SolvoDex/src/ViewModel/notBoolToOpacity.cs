/*
 * Maps a value to opacity. True or null gives 0.0, which hides the element; false or any other
 * value gives 1.0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SolvoDex.ViewModel
{
    public class notBoolToOpacity : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isDisabled = value is bool && (bool)value;
            if (value == null)
            {
                return 0.0;
            }
            if (isDisabled)
            {
                return 0.0;
            }
            return 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true when the bool value equals the parameter parsed as a bool, so value
            // true with "False" gives false.
            bool ParameterToBool = bool.Parse(parameter.ToString());
            return !((bool)value ^ ParameterToBool);
        }

        #endregion
    }
}
