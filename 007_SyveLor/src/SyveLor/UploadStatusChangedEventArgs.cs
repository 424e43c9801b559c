/*
 * Gives UploadStatusChanged subscribers an upload's id with its Coordinator.UploadStatus and
 * UploadCompletion, the same pair SetUploadInfo and GetUploadInfo exchange per item.
 */
using System;

namespace SyveLor
{
    public class UploadStatusChangedEventArgs : EventArgs
    {
        public UploadStatusChangedEventArgs(string uploadId, Coordinator.UploadStatus uploadStatus, Coordinator.UploadCompletion uploadCompletion)
        {
            this.UploadStatus = uploadStatus;
            this.UploadCompletion = uploadCompletion;
            this.UploadId = uploadId;
        }

        public string UploadId { get; set; }
        public Coordinator.UploadStatus UploadStatus { get; set; }
        public Coordinator.UploadCompletion UploadCompletion { get; set; }
    }
}
