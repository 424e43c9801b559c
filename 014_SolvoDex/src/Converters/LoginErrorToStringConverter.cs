using System;
using System.Windows.Data;
using System.Globalization;

namespace SolvoDex.Converters
{
    /// <summary>
    /// Converts an invalid email or password login error into the equivalent string message code
    /// </summary>
    public class LoginErrorToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// From an invalid email or password status flag to the resource formatted mesage string of the error.
        /// </summary>
        /// <param name="values">InvalidEmailOrPassword status flag, and verificationFailed status flag</param>
        /// <param name="targetType">(not used) </param>
        /// <param name="parameter">(not used)</param>
        /// <param name="culture">(not used)</param>
        /// <returns>resource formatted message string of the error</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning an empty string means no message is shown.
            if (values.Length != 2)
                return ""; // empty message

            // Returns empty only when both values are non-bool; if one is a bool, the other is
            // read as false.
            if ( ( !(values[0] is Nullable<bool>) ) && ( !(values[1] is Nullable<bool>) ) )
                return ""; // empty message

            bool? invalidEmailOrPassword = values[0] as bool?;
            bool? verificationFailed = values[1] as bool?;

            // The invalid-credentials message wins when both flags are set.
            if ((invalidEmailOrPassword ?? false) == true)
                return Constants.getLiteralString("litInvalidEmailOrPassword");
            if ((verificationFailed ?? false) == true)
                return Constants.getLiteralString("litConnectionError");
            return ""; // empty message
        }

        /// <summary>
        /// No back conversion required. This method won't be implemented.
        /// </summary>
        /// <param name="value">Invalid Login error display message in string format.</param>
        /// <param name="targetTypes">Array of types to convert to, same size as the amount of flags in values array.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Array of error flags by which the display string was constructed.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
