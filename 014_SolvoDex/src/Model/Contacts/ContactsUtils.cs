using AppDataWrapperNS;

namespace SolvoDex.Model.Contacts.ContactsUtils
{
    /// <summary>
    /// What the import does with one contact of the file: add it, or update the name of the
    /// contact of that e-mail address.
    /// </summary>
    public class ContactImportAction
    {
        public enum ActionEnum
        {
            Add,
            Update
        }

        public ActionEnum Action { get; set; }
        public HeleniContactWrapper Contact { get; set; }
    }

    /// <summary>
    /// A contact of the file whose e-mail address the user's contacts already hold, and whether
    /// the one held is kept.
    /// </summary>
    public class ContactConflict
    {
        public HeleniContactWrapper Importing { get; set; }
        public HeleniContactWrapper Original { get; set; }
        public bool UseOriginal { get; set; }
    }
}
