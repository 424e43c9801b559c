using System;
using System.Windows;
using System.Windows.Data;

namespace SolvoDex.Converters
{
	/// <summary>
	///     Converts a boolean into a cursor name: true -> "Hand", false -> null
	/// </summary>
	public class BooleanToHandCursor : IValueConverter
	{
		/// <summary>
		/// Throws when the value is null or not a boolean. A null result leaves the default cursor.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool checkValue = (bool)value;

			if (checkValue)
			{
				return "Hand";
			}
			else
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
