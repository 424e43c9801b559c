/*
 * Turns a bound flag into tooltip text. True yields the localized message looked up under the
 * "litFileSizeNotSupported" key. False, null or any non-bool value yields null, so no tooltip is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace SolvoDex.Converters
{
    public class PageTooBigToTooltipConverter : IValueConverter 
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The message is fetched on every call, even when the flag turns out false and the
            // text is thrown away.
            string stringPageTooBig = Constants.getLiteralString("litFileSizeNotSupported");

            // A non-bool value becomes null through the as-cast, so the helper takes its null
            // branch.
            return PageTooBigOrNullableBoolToTooltip(value as bool?, stringPageTooBig);
        }

        private object PageTooBigOrNullableBoolToTooltip(object value, string stringPageTooBig)
        {
            if (value == null)
            {
                return null;
            }
            else if (value is bool?)
            {
                bool? boolValue = value as bool?;
                if (boolValue.GetValueOrDefault() && boolValue.HasValue)
                {
                    return stringPageTooBig;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
