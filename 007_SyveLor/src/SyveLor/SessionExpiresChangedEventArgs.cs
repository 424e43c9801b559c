/*
 * Tells SessionExpiresChanged subscribers whether the session now expires.
 */
using System;

namespace SyveLor
{
    public class SessionExpiresChangedEventArgs : EventArgs
    {
        public SessionExpiresChangedEventArgs(bool sessionExpires)
        {
            this.SessionExpires = sessionExpires;
        }

        public bool SessionExpires { get; set; }
    }
}
