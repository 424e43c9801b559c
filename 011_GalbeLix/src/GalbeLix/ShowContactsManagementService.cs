/*
 * Opens the contacts manager as a modal dialog for a server connection, then raises
 * OnContactsImported once it closes. With a parent window, the parent owns the dialog, and a blur
 * effect is added before the blocking start and removed after it. Without a parent, the dialog
 * starts on its own.
 */
using System;
using GalbeLix.Contacts;
using SolvoDex.Model;
using System.Windows;

namespace GalbeLix
{
    public class ShowContactsManagementService : BaseBlurrScreenService, SolvoDex.Services.IShowContactsManagementService
    {
        private event EventHandler OnContactsImportedEvent;

        public ShowContactsManagementService(Window parent) :
            base(parent)
        { }

        void SolvoDex.Services.IShowContactsManagementService.Show(ServerConnection server)
        {
            ContactsManagerController controller = new ContactsManagerController(server);
            if (parent != null)
            {
                // The owner must be set before Start, so that the Content setter centres each page
                // over the parent.
                controller.NavigationWindow.Owner = parent;
                CreateBlurEffect();
                // Start opens the window with ShowDialog, so this call blocks until the contacts
                // manager closes.
                if (controller.StartCommand.CanExecute(null))
                {
                    controller.StartCommand.Execute(null);
                }
                DeleteBlurEffect();
            }
            else
            {
                if (controller.StartCommand.CanExecute(null))
                {
                    controller.StartCommand.Execute(null);
                }
            }
            //When the contacts manager is closed, launch the event
            if (OnContactsImportedEvent != null)
                OnContactsImportedEvent(this, new EventArgs());
        }

        public event EventHandler OnContactsImported
        {
            add
            {
                OnContactsImportedEvent += value;
            }
            remove
            {
                OnContactsImportedEvent -= value;
            }
        }
    }
}
