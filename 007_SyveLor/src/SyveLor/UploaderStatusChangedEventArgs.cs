/*
 * Carries the uploader's new Coordinator.UploaderStatus to UploaderStatusChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class UploaderStatusChangedEventArgs : EventArgs
    {
        public UploaderStatusChangedEventArgs(Coordinator.UploaderStatus uploaderStatus)
        {
            this.UploaderStatus = uploaderStatus;
        }

        public Coordinator.UploaderStatus UploaderStatus { get; set; }
    }
}
