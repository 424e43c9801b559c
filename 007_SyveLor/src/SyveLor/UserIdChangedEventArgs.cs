/*
 * Passes the new user id to UserIdChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class UserIdChangedEventArgs : EventArgs
    {
        public UserIdChangedEventArgs(string userId)
        {
            this.UserId = userId;
        }

        public string UserId { get; set; }
    }
}
