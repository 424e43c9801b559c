/*
 * Source of contacts to import, returned as HeleniContactWrapper items.
 */
using AppDataWrapperNS;
using System.Collections.Generic;
using SolvoDex.Utils;

namespace SolvoDex.Model.Contacts
{
    public interface IContactsImporter
    {
        IEnumerable<HeleniContactWrapper> GetContacts();
    }
}
