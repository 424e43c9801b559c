using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;

namespace SolvoDex.Converters
{
    public class TextSizeTooLongConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Shortens long printer names for display: anything over 20 characters keeps the first 20
        /// and gets an ellipsis, so a 25-character name shows as 23 characters.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The hard cast means a non-string value throws; a null value is passed on as it is.
            string printerName = (string)value;

            if (printerName != null && printerName.Length > 20)
            {
                printerName = printerName.Remove(20) + "...";
            }

            return printerName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        #endregion
    }
}
