/*
 * Builds a job tooltip from three nullable flags supplied by a multi-binding and joins the message
 * text for each flag that is true; it only converts one way.
 */
using System;
using System.Windows;

using System.Windows.Data;
using System.Globalization;

using AppDataWrapperNS;

namespace SolvoDex.Converters
{
    public class JobErrorsToTooltipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values must hold at least three entries; an entry that is not a bool becomes null
            // through the as cast and so counts as false below.
            bool? bIsProblemFile = values[0] as bool?;
            bool? bIsOverMaxSize = values[1] as bool?;
            bool? bIsSettingsWarning = values[2] as bool?;

            string notPrintable = Constants.getLiteralString("litFileCannotBePrinted");
            string fileSizeNotSupported = Constants.getLiteralString("litFileSizeNotSupported");
            string settingsWarning = Constants.getLiteralString("litSomeSettings");

            // Messages are appended with no separator, in the order problem file, size, settings;
            // when no flag is true the result is an empty string.
            string tooltip = "";

            if (bIsProblemFile == true)
            {

                tooltip += notPrintable;
            }

            if (bIsOverMaxSize == true)
            {
                tooltip += fileSizeNotSupported;
            }

            if (bIsSettingsWarning == true)
            {
                tooltip += settingsWarning;
            }

            return tooltip;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way, so any binding that tries to write back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
