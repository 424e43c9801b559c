/*
 * Shows the welcome dialog modally, blurring the owner window while it is open when one was given.
 * It keeps the dialog's do-not-show-again choice for later queries.
 */
using SolvoDex.Services;
using System.Windows;

namespace GalbeLix
{
    public class WelcomeScreenService : BaseBlurrScreenService, IWelcomeDialogService
    {
        /// <summary>
        /// False until Show has run, then the last dialog's choice.
        /// </summary>
        private bool m_bDoNotShowAgain;
        public WelcomeScreenService(Window parent)
            : base(parent)
        { }

        void IWelcomeDialogService.Show()
        {
            WelcomeScreen dlg = new WelcomeScreen();
            if (null != parent)
            {
                dlg.Owner = parent;

                CreateBlurEffect();

                dlg.ShowDialog();
                
                DeleteBlurEffect();
            }
            else
                dlg.ShowDialog();

            // Read after ShowDialog returns, when the dialog has closed.
            m_bDoNotShowAgain = dlg.DoNotShowAgain;
        }

        bool IWelcomeDialogService.DoNotShowAgain()
        {
            return m_bDoNotShowAgain;
        }
    }
}
