using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SolvoDex.Services
{
    /// <summary>
    /// Abstraction of the class MessageBox
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>
        /// Shows a message box dialog with the specified text, caption, buttons, and image.
        /// It has the similarity with <c>MessageBox.Show</c>
        /// </summary>
        MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image);
    }
}
