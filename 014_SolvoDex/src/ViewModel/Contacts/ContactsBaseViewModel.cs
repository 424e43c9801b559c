using TorleTec.Utils;

namespace SolvoDex.ViewModel.Contacts
{
    /// <summary>
    /// Base of the contacts import's view models: the controller that moves the import through
    /// its steps.
    /// </summary>
    public class ContactsBaseViewModel : ViewModelBase
    {
        public ContactsBaseViewModel(IContactsManagerController controller)
        {
            Controller = controller;
        }

        public IContactsManagerController Controller { get; private set; }
    }
}
