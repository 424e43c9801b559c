/*
 * Shows a modal OK dialog with a title and message, centered on and blurring the owner window when
 * one exists.
 */
using System;

using SolvoDex.Services;
using System.Windows;
using System.Threading;

namespace GalbeLix
{
    public class OKDialogService : BaseBlurrScreenService, IOKDialog
    {
        public OKDialogService(Window parent) : base(parent)
        {
        }

        public void Show(string title, string message)
        {
            if (parent != null)
            {
                Action DoShowDialog = () =>
                {
                    OKDialog dlg = new OKDialog(title, message);
                    dlg.Owner = parent;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    CreateBlurEffect();
                    dlg.ShowDialog();
                    DeleteBlurEffect();
                };

                // WPF windows must be created and shown on the thread that owns the parent, so
                // calls from another thread queue the dialog asynchronously and Show returns
                // before it appears.
                if (parent.Dispatcher.Thread != Thread.CurrentThread)
                    parent.Dispatcher.BeginInvoke(DoShowDialog);
                else
                    DoShowDialog();
            }
            else
            {
                OKDialog dlg = new OKDialog(title, message);
                dlg.ShowDialog();
            }
        }
    }
}
