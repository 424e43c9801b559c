/*
 * Tells UserIsLoggedFromProxyChanged subscribers whether the login is now flagged as coming from
 * the proxy.
 */
using System;

namespace SyveLor
{
    public class UserIsLoggedFromProxyChangedEventArgs : EventArgs
    {
        public UserIsLoggedFromProxyChangedEventArgs(bool userIsLoggedFromProxy)
        {
            this.UserIsLoggedFromProxy = userIsLoggedFromProxy;
        }

        public bool UserIsLoggedFromProxy { get; set; }
    }
}
