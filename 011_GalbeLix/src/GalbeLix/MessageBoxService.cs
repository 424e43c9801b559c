/*
 * Passes message box requests straight to the WPF MessageBox and returns the user's choice.
 */
using System.Windows;
using SolvoDex.Services;

namespace GalbeLix
{
    public class MessageBoxService : IMessageBoxService
    {
        MessageBoxResult IMessageBoxService.Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, buttons, image);
        }
    }
}
