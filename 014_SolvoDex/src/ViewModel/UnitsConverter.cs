using System;
using System.Windows;
using System.Windows.Data;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Converts between a number and another number as a string
    /// </summary>
    public class UnitsConverter : IValueConverter
    {
        #region Implement interface

        // Convert from model (double) to view (string)
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Despite its name this holds the value in display units, in inches when the parameter
            // is "in".
            double valueInMillimeters = 0;

            string units = parameter as string;
            if (value is double)
            {
                double doubleValue = (double)value;

                // if we're supposed to display inches,
                // convert from our internal millimeters to the display units :)
                if (units == "in")
                {
                    // Stored millimetres are divided by 25.4 for inches: 254 becomes 10.
                    valueInMillimeters = (doubleValue) / 25.4;
                }
                else
                {
                    valueInMillimeters = doubleValue;
                }
            }

            // Zero, and any value that is not a double, shows as an empty box.
            if (valueInMillimeters != 0)
                return valueInMillimeters.ToString();

            // otherwise leave it at zero
            return "";

        }

        // Convert from view (string) to model (double)
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String UnitType = parameter as string;
            String valueOftheTextBox = value as string;

            double millimeters = 0;

            if (string.IsNullOrWhiteSpace(valueOftheTextBox))
                return millimeters;

            double parsed;
            if (!double.TryParse(valueOftheTextBox, out parsed))
                return DependencyProperty.UnsetValue;

            if (UnitType == "in")
            {
                millimeters = parsed * 25.4;
            }
            else
            {
                millimeters = parsed;
            }

            return millimeters;
        }
        #endregion
    }
}
