/*
 * Wraps an unsafe IHeleniContacts pointer assigned from Module1.ux at construction and handed to
 * Module1.uw on disposal. Dispose(bool) clears the pointer afterwards, so repeated calls do
 * nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AppDataWrapperNS
{
    public class HeleniContactsWrapper : System.IDisposable
    {
        public enum ErrorCodes
        {
            SUCCESS = 0,
            NOT_LOGGED_IN = 1,
            GENERIC_ERROR = 2
        }

        private unsafe IHeleniContacts* m_pHeleniContacts;

        public unsafe HeleniContactsWrapper()
        {
            this.m_pHeleniContacts = Module1.ux();
        }

        private unsafe void DestroyInstance()
        {
            Module1.uw(this.m_pHeleniContacts);
        }

        private unsafe void FinalizeInstance()
        {
            Module1.uw(this.m_pHeleniContacts);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            // After the first Dispose the pointer is null, so uw is never called twice on it.
            if (this.m_pHeleniContacts == null)
            {
                return;
            }
            // Both branches pass the pointer to Module1.uw; p only chooses a direct call or the
            // route through FinalizeInstance.
            if (p)
            {
                Module1.uw(this.m_pHeleniContacts);
            }
            else
            {
                this.FinalizeInstance();
            }
            // Clearing the field makes later calls stop at the null check.
            this.m_pHeleniContacts = null;
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
