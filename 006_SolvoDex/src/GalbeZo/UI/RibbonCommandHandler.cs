/*
 * Routes ribbon clicks into AutoCAD. A RibbonButton's CommandParameter string is sent to the
 * active document's command line, and a RibbonTextBox's text is shown in a message box.
 */
using System;
using Autodesk.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;

namespace GalbeZo.UI
{
    public class RibbonCommandHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CanExecute is constant, so subscriptions are accepted but not stored.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            RibbonButton button = parameter as RibbonButton;
            if (button != null)
            {
                // The trailing space in the parameter acts as Enter, so the command runs.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute((String)button.CommandParameter, true, false, true);
            }

            RibbonTextBox textBox = parameter as RibbonTextBox;
            if (textBox != null)
            {
                System.Windows.Forms.MessageBox.Show(textBox.TextValue);
            }
        }
    }
}
