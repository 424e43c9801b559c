/*
 * One-way WPF value converter that turns a selection flag into a text brush: white when selected,
 * black otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using SolvoDex.Utils;

namespace SolvoDex.Converters
{
    public class SelectedToForegroundConverter : IValueConverter
    {

        private SolidColorBrush selectedForegroundBrush;
        /// <summary>
        /// Looks up JobSelectedBrush through SolidColorBrushLocator on first read and keeps it in
        /// the field; if the lookup returns null it is tried again on the next read.
        /// </summary>
        private SolidColorBrush SelectedForegroundBrush
        {
            get
            {
                if (selectedForegroundBrush == null)
                {
                    selectedForegroundBrush = SolidColorBrushLocator.GetSolidColorBrush("JobSelectedBrush");
                }
                return selectedForegroundBrush;
            }
        }

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // Anything but a boxed true falls through to black, including null or a value that is
            // not a bool.
            var isSelected = value as bool?;
            if (isSelected == true)
            {
                return Brushes.White;
            }
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
