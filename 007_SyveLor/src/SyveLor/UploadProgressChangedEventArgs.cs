/*
 * Reports an upload's id and bytes sent so far to UploadProgressChanged subscribers; the count is
 * a long, as SetUploadProgress takes.
 */
using System;

namespace SyveLor
{
    public class UploadProgressChangedEventArgs : EventArgs
    {
        public UploadProgressChangedEventArgs(string uploadId, long bytesUploaded)
        {
            this.BytesUploaded = bytesUploaded;
            this.UploadId = uploadId;
        }

        public string UploadId { get; set; }
        public long BytesUploaded { get; set; }
    }
}
