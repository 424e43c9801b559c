/*
 * Shows the language-change notification window modally, blurring the owner if there is one, and
 * passes the user's two answers back through out parameters once the window closes.
 */
using SolvoDex.Services;
using System.Windows;

namespace GalbeLix
{
    public class ChangeLanguageNotificationService : BaseBlurrScreenService, IChangeLanguageNotification
    {
        public ChangeLanguageNotificationService(Window parent)
            : base(parent)
        {
        }

        public void Show(out bool changeLanguage, out bool restart)
        {
            ChangeLanguageNotificationWindow dlg = new ChangeLanguageNotificationWindow();

            if (parent != null)
            {
                dlg.Owner = parent;
                CreateBlurEffect();
                dlg.ShowDialog();
                DeleteBlurEffect();
            }
            else
                dlg.ShowDialog();


            // These are read after ShowDialog returns, so they reflect the closed window's final
            // state.
            changeLanguage = dlg.ChangeLanguage;
            restart = dlg.Restart;     
        }

    }
}
