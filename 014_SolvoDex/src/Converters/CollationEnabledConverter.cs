/*
 * Decides whether collation can be enabled from four bound flags. It returns true when the fourth
 * flag is true, or when the first three are all true. If any value is null or not a bool, the
 * result is false, even when the fourth flag alone would have enabled collation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;

namespace SolvoDex.Converters
{
    public class CollationEnabledConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool? document = values[0] as bool?;
            bool? copies = values[1] as bool?;
            bool? workJobCenter = values[2] as bool?;
            bool? outputBinCapabilities = values[3] as bool?;

            // The binding must supply at least four values, because a shorter array throws when it
            // is indexed.
            if (!copies.HasValue ||
                !document.HasValue ||
                !workJobCenter.HasValue ||
                !outputBinCapabilities.HasValue)
            {
                return false;
            }

            if (outputBinCapabilities.GetValueOrDefault() && outputBinCapabilities.HasValue)
            {
                return true;
            }

            // Example: {true, true, true, false} reaches the innermost branch and returns true,
            // while {true, false, true, false} falls through to false.
            if (document.GetValueOrDefault() && document.HasValue)
            {
                if (copies.GetValueOrDefault() && copies.HasValue)
                {
                    if (workJobCenter.GetValueOrDefault() && workJobCenter.HasValue)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
