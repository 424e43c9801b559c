/*
 * Hands the new password string to PasswordChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class PasswordChangedEventArgs : EventArgs
    {
        public PasswordChangedEventArgs(string password)
        {
            this.Password = password;
        }

        public string Password { get; set; }
    }
}
