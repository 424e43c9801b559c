using System.Windows;
using SolvoDex.Services;

namespace SolvoDex.Utils
{
    /// <summary>
    /// Shows a message box through the IMessageBoxService the program registers; with none
    /// registered nothing is shown and None is returned.
    /// </summary>
    public static class SolvoDexMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            IMessageBoxService service = ServiceLocator.Instance.GetService<IMessageBoxService>();
            return service == null ? MessageBoxResult.None : service.Show(text, caption, buttons, image);
        }
    }
}
