/*
 * Implements IMessageBoxService by passing every argument straight to the WPF MessageBox.Show and
 * returning the button the user chose.
 */
using System.Windows;

using SolvoDex.Services;

namespace GalbeLix
{
    public class MessageBoxService : IMessageBoxService
    {
        #region IMessageBoxService Members

        MessageBoxResult IMessageBoxService.Show( string text, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            return MessageBox.Show( text, caption, buttons, image);
        }

        #endregion
    }
    
}
