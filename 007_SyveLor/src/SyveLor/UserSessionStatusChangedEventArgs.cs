/*
 * Carries the new Coordinator.UserSessionStatus to UserSessionStatusChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class UserSessionStatusChangedEventArgs : EventArgs
    {
        public UserSessionStatusChangedEventArgs(Coordinator.UserSessionStatus userSessionStatus)
        {
            this.UserSessionStatus = userSessionStatus;
        }

        public Coordinator.UserSessionStatus UserSessionStatus { get; set; }
    }
}
