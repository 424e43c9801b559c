/*
 * Event data carrying one message string, set once by the constructor and only readable afterward.
 */
using System;

namespace Metrics
{
    public class MessageAddedEventArgs : EventArgs
    {
        private readonly string message;

        public MessageAddedEventArgs(string message)
        {
            // Stored as given, with no check, so a null message passes through to Message.
            this.message = message;
        }

        public string Message
        {
            get { return this.message; }
        }
    }
}
