using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace SolvoDex.Converters
{
    public class JobErrorsToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Job flags values (SmartSetPlus Misconfiguration, HardPlus Misconfiguration, GPJL Conversion Error) to Visibility
        /// </summary>
        /// <param name="values">Job flags values</param>
        /// <param name="targetType">Target data type</param>
        /// <param name="parameter">No parameter implemented</param>
        /// <param name="culture">The System.Globalization.CultureInfo object that represents
        /// the culture to use in the converter.</param>
        /// <returns>a Visibility object</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least three bound values in this order; fewer throws
            // IndexOutOfRangeException. A value that is not a bool, such as an unset binding,
            // counts as false.
            bool? smartSetPlusMisconfiguration = values[0] as bool?;
            bool? hardPlusMisconfiguration = values[1] as bool?;
            bool? conversionFailed = values[2] as bool?;

            if ((smartSetPlusMisconfiguration ?? false) == true ||
                (hardPlusMisconfiguration ?? false) == true ||
                (conversionFailed ?? false) == true)
            {
                return Visibility.Visible;
            }

            // Hidden rather than Collapsed, so the element keeps its layout space when no error
            // flag is set.
            return Visibility.Hidden;
        }

        /// <summary>
        /// No back conversion required. This method won't be implemented.
        /// </summary>
        /// <param name="value">Visibility object.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Job flags values (SmartSetPlus Misconfiguration, HardPlus Misconfiguration, GPJL Conversion Error)</returns>
        /// <exception cref="NotImplementedException">This methos ins ot implemented</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
