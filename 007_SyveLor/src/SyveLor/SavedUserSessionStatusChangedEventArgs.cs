/*
 * Carries a saved Coordinator.UserSessionStatus value to SavedUserSessionStatusChanged
 * subscribers.
 */
using System;

namespace SyveLor
{
    public class SavedUserSessionStatusChangedEventArgs : EventArgs
    {
        public SavedUserSessionStatusChangedEventArgs(Coordinator.UserSessionStatus savedUserSessionStatus)
        {
            this.SavedUserSessionStatus = savedUserSessionStatus;
        }

        public Coordinator.UserSessionStatus SavedUserSessionStatus { get; set; }
    }
}
