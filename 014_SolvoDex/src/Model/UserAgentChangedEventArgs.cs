using System;

namespace SolvoDex.Model
{
    /// <summary>
    /// Arguments for the UserAgentChanged event.
    /// </summary>
    public class UserAgentChangedEventArgs : EventArgs
    {
        //the new user agent value
        private readonly string userAgent;

        /// <summary>
        /// Creates a UserAgentChangedEventArgs, containing the new UserAgent value.
        /// </summary>
        /// <param name="userAgent">User Agent string</param>
        public UserAgentChangedEventArgs(string userAgent)
        {
            this.userAgent = userAgent;
        }

        /// <summary>
        /// Gets the UserAgent string.
        /// </summary>
        public string UserAgent
        {
            get { return userAgent; }
        }
    }
}
