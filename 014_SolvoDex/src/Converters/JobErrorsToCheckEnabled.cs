using System;
using System.Windows.Data;
using System.Globalization;

namespace SolvoDex.Converters
{
    /// <summary>
    /// Converter From Job errors values to booleans
    /// </summary>
    public class JobErrorsToCheckEnabled : IMultiValueConverter
    {
        /// <summary>
        /// Job flags (SmartSetPlus Misconfiguration, HardPlus Misconfiguration, GPJL Conversion Error) to bool
        /// </summary>
        /// <param name="values">Multivalue parameters</param>
        /// <param name="targetType">Target data type</param>
        /// <param name="parameter">No parameter implemented</param>
        /// <param name="culture">The System.Globalization.CultureInfo object that represents
        /// the culture to use in the converter.</param>
        /// <returns>a bool</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the SmartSetPlus flag disables the check; the other two are read but do not
            // affect the result. Fewer than three values throws IndexOutOfRangeException.
            bool? smartSetPlusMisconfiguration = values[0] as bool?;
            Nullable<bool> hardPlusMisconfiguration = values[1] as bool?;
            Nullable<bool> conversionFailed = values[2] as bool?;

            if ((smartSetPlusMisconfiguration ?? false) == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No back conversion required. This method won't be implemented.
        /// </summary>
        /// <param name="value">bool object.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>bool value</returns>
        /// <exception cref="NotImplementedException">This method won't be implemented</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
