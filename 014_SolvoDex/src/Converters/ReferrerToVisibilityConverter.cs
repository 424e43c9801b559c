using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace SolvoDex.Converters
{
    /// <summary>
    /// Converter from referrer  to visibility status
    /// </summary>
    public class ReferrerToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// From referrer to visibility status. 
        /// </summary>
        /// <param name="value">String datatype</param>
        /// <param name="targetType">Target data type</param>
        /// <param name="parameter">No parameter implemented</param>
        /// <param name="culture">The System.Globalization.CultureInfo object that represents
        /// the culture to use in the converter.</param>
        /// <returns>true if the source string is not empty</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty text, the value AutoCAD and any non-string value all hide the element;
            // any other string shows it.
            if (value == null) return Visibility.Collapsed;

            if (value is string)
            {
                string strValue = value as string;

                //Hotfix LFY-178
                if (strValue.Equals("") || strValue.Equals("AutoCAD"))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// No back conversion required. This method won't be implemented.
        /// </summary>
        /// <param name="value">String value.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
