/*
 * Exposes one ContactConflict to the view: the importing and original contacts are read straight
 * from it, and UseOriginal forwards the user's choice to it and raises change notification.
 */
using AppDataWrapperNS;
using SolvoDex.Model.Contacts.ContactsUtils;
using TorleTec.Utils;

namespace SolvoDex.ViewModel.Contacts
{
    public class ContactConflictViewModel : ViewModelBase
    {
        private ContactConflict conflict;

        public ContactConflictViewModel(ContactConflict conflict)
        {
            this.conflict = conflict;
        }

        public HeleniContactWrapper Importing
        {
            get
            {
                return conflict.Importing;
            }
        }

        public HeleniContactWrapper Original
        {
            get
            {
                return conflict.Original;
            }
        }

        public bool UseOriginal
        {
            get
            {
                // The getter reads conflict again each time, so there is no separate copy of the
                // flag to keep in sync.
                return conflict.UseOriginal;
            }
            set
            {
                conflict.UseOriginal = value;
                OnPropertyChanged("UseOriginal");
            }
        }
    }
}
