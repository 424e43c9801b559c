/*
 * Describes a newly queued upload for NewUploadAdded subscribers: its id, display name, both
 * package names, its purpose and its size.
 */
using System;

namespace SyveLor
{
    public class NewUploadAddedEventArgs : EventArgs
    {
        public NewUploadAddedEventArgs(string uploadId, string displayName, string announcePackage, string carrierPackage, bool isRemotePrint, Int64 uploadSize)
        {
            UploadId = uploadId;
            DisplayName = displayName;
            AnnouncePackage = announcePackage;
            CarrierPackage = carrierPackage;
            IsRemotePrint = isRemotePrint;
            UploadSize = uploadSize;
        }

        public string UploadId { get; set; }
        public string DisplayName { get; set; }
        public string AnnouncePackage { get; set; }
        public string CarrierPackage { get; set; }
        public bool IsRemotePrint { get; set; }
        /// <summary>
        /// Int64, so sizes beyond int.MaxValue bytes fit.
        /// </summary>
        public Int64 UploadSize { get; set; }
    }
}
