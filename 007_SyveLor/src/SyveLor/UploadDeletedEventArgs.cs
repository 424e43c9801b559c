/*
 * Names the removed upload to UploadDeleted subscribers by its id.
 */
using System;

namespace SyveLor
{
    public class UploadDeletedEventArgs : EventArgs
    {
        public UploadDeletedEventArgs(string uploadId)
        {
            UploadId = uploadId;
        }

        public string UploadId { get; set; }
    }
}
