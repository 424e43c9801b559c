/*
 * WPF multi-binding converter that shows a name only while a visibility flag is true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolvoDex.Converters
{
    public class HelloUserConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            var name = values[0] as string;
            var isVisible = values[1] as bool?;

            // A flag that is false, null or not a bool yields an empty string; a name that is not
            // a string comes back as null.
            if (isVisible == true)
            {
                return name;
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
