/*
 * Passes the new user name to UserNameChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class UserNameChangedEventArgs : EventArgs
    {
        public UserNameChangedEventArgs(string userName)
        {
            this.UserName = userName;
        }

        public string UserName { get; set; }
    }
}
