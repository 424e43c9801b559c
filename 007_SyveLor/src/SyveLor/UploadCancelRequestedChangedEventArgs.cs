/*
 * Tells UploadCancelRequestedChanged subscribers which upload the cancel flag belongs to, and the
 * flag's new value.
 */
using System;

namespace SyveLor
{
    public class UploadCancelRequestedChangedEventArgs : EventArgs
    {
        public UploadCancelRequestedChangedEventArgs(string uploadId, bool uploadCancelRequested)
        {
            this.UploadId = uploadId;
            this.UploadCancelRequested = uploadCancelRequested;
        }

        public string UploadId { get; set; }
        public bool UploadCancelRequested { get; set; }

    }
}
