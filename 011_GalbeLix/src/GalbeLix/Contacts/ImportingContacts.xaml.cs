using System.Windows;
using System.Windows.Controls;

namespace GalbeLix.Contacts
{
    /// <summary>
    /// Interaction logic for ImportingContacts.xaml
    /// </summary>
    public partial class ImportingContacts : Page
    {
        /// <summary>
        /// Constructor of the view ImportingContacts.
        /// </summary>
        public ImportingContacts()
        {
            // The page has no code-behind logic; its DataContext is set by
            // ContactsManagerController before it is shown.
            InitializeComponent();
        }
    }
}
