using System.Windows;
using System.Windows.Media;

namespace SolvoDex.Converters
{
    /// <summary>
    /// Finds a brush among the application's resources by its key; null when there is none.
    /// </summary>
    public static class SolidColorBrushLocator
    {
        public static SolidColorBrush GetSolidColorBrush(string key)
        {
            return Application.Current == null ? null : Application.Current.TryFindResource(key) as SolidColorBrush;
        }
    }
}
