/*
 * Chooses a WPF foreground brush from a bound value. A string that ValidationUtils accepts as an
 * email address gets black, and any other value, including null or a non-string, gets gray.
 * Converting back throws NotImplementedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using SolvoDex.Utils;

namespace SolvoDex.Converters
{
    public class EMailToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String email = value as String;
            
            if (email != null && SolvoDex.ViewModel.ValidationUtils.isEmail(email))
	        {
                 return new SolidColorBrush(Colors.Black);
	        }
            
	        return new SolidColorBrush(Colors.Gray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
