/*
 * Passes the new session token to SessionTokenChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class SessionTokenChangedEventArgs : EventArgs
    {
        public SessionTokenChangedEventArgs(string sessionToken)
        {
            this.SessionToken = sessionToken;
        }

        public string SessionToken { get; set; }
    }
}
