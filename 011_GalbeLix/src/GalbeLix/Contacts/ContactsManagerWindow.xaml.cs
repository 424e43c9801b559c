/*
 * A navigation window that loads its XAML layout through Application.LoadComponent on construction
 * and sets its title from a configuration value read at that time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace GalbeLix.Contacts
{
    /// <summary>
    /// Interaction logic for ContactsManagerWindow.xaml
    /// </summary>
    public class ContactsManagerWindow : NavigationWindow, IComponentConnector
    {
        /// <summary>
        /// Set once the layout is loaded, so later InitializeComponent calls return without loading
        /// it again.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// The constructor of the window
        /// </summary>
        public ContactsManagerWindow() :
            base()
        {
            InitializeComponent();
            this.Title = SolvoDex.Utils.ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
        }

        public void Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocator = new Uri("/HPePrintAndShare;component/contacts/contactsmanagerwindow.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }
    }
}
