/*
 * Builds a display name for a multi-binding from three bound values: first name, last name and a
 * full name. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

using System.Security.Principal;

using SolvoDex.Model;
using SolvoDex.ViewModel;

using AppDataWrapperNS;

namespace SolvoDex.Converters
{
    public class FirstAndLastNameToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string first = values[0] as string ?? string.Empty;
            string last = values[1] as string ?? string.Empty;
            string fullName = values[2] as string;

            // If only one of the two names is present, only that one is returned. A value that is
            // not a string counts as empty, so "Ann" with null gives "Ann".
            if (last.Equals(string.Empty) && !first.Equals(string.Empty)) return first;
            if (!last.Equals(string.Empty) && first.Equals(string.Empty)) return last;
            if (last.Equals(fullName) && first.Equals(fullName)) return fullName;

            if (last.Equals(string.Empty) && first.Equals(string.Empty)) return fullName;

            // Both names are present and not both equal to the full name: "Ann" and "Lee" give
            // "Lee, Ann".
            return last + ", " + first;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
