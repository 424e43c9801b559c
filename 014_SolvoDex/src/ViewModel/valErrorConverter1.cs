/*
 * Combines two modes' active flags with their validation error lists into one bool. values[0] and
 * values[1] are the first mode's flag and errors, values[2] and values[3] the second's, so at
 * least four values are needed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace SolvoDex.ViewModel
{

    public class valErrorConverter1 : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyCollection<ValidationError> validations = values[1] as ReadOnlyCollection<ValidationError>;
            ReadOnlyCollection<ValidationError> ipvalidations = values[3] as ReadOnlyCollection<ValidationError>;

            if (values[0] is bool && validations != null)
            {
                bool isActiveTCP = (bool)values[0];
                // Once here, values[2] and values[3] may still be unset; each is checked
                // before use.
                bool isActiveIP = values[2] is bool && (bool)values[2];


                // An active mode with errors yields false. For example, {true, one error, false,
                // null} gives false, while {false, one error, true, empty} gives true.
                if (isActiveTCP && validations.Count > 0)
                {
                    return false;
                }
                if (isActiveIP && ipvalidations != null && ipvalidations.Count > 0)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // If the first flag is not a bool or the first error list is missing, the result
                // is true and the second mode is never checked.
                return true;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
