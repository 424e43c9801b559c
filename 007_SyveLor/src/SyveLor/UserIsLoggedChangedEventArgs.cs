/*
 * Tells UserIsLoggedChanged subscribers whether a user is now logged in.
 */
using System;

namespace SyveLor
{
    public class UserIsLoggedChangedEventArgs : EventArgs
    {
        public UserIsLoggedChangedEventArgs(bool userIsLogged)
        {
            this.UserIsLogged = userIsLogged;
        }

        public bool UserIsLogged { get; set; }
    }
}
