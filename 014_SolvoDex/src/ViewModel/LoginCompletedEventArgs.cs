using System;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Whether the user is signed in once a sign-in has ended.
    /// </summary>
    public class LoginCompletedEventArgs : EventArgs
    {
        public LoginCompletedEventArgs(bool isLogged)
        {
            IsLogged = isLogged;
        }

        public bool IsLogged { get; private set; }
    }
}
