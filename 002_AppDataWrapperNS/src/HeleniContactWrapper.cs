/*
 * Holds one contact's identifier, display name, email and first and last names, all set once in
 * the constructor and exposed only through read-only properties.
 */
namespace AppDataWrapperNS
{
    public class HeleniContactWrapper
    {
        private string m_id;

        private string m_name;

        private string m_email;

        private string m_firstName;

        private string m_lastName;

        public string ID
        {
            get
            {
                return this.m_id;
            }
        }

        /// <summary>
        /// Name is stored on its own and is not built from FirstName and LastName.
        /// </summary>
        public string Name
        {
            get
            {
                return this.m_name;
            }
        }

        public string Email
        {
            get
            {
                return this.m_email;
            }
        }

        public string FirstName
        {
            get
            {
                return this.m_firstName;
            }
        }

        public string LastName
        {
            get
            {
                return this.m_lastName;
            }
        }

        /// <summary>
        /// Values are stored exactly as passed, with no null or format checks, so any property may
        /// return null or an empty string.
        /// </summary>
        public HeleniContactWrapper(string id, string name, string email, string firstName, string lastName)
        {
            this.m_id = id;
            this.m_name = name;
            this.m_email = email;
            this.m_firstName = firstName;
            this.m_lastName = lastName;
        }
    }
}
