/*
 * Defines one upload entry as the UI sees it, the item type held in the history manager's shared
 * Uploads list. It offers commands to cancel, retry, remove or get support for that upload, plus
 * its progress, status, and remote printer details.
 */
using System;

using TorleTec.Utils;
using static SyveLor.Coordinator;

namespace ViewModel
{
    public interface IUploadViewModel
    {
        #region commands

        #region Bound Commands

        RelayCommand CancelUploadCommand { get; }

        RelayCommand RetryUploadCommand { get; }

        RelayCommand RemoveUploadCommand { get; }

        RelayCommand ShowEpsSupportCommand { get; }

        #endregion Bound Commands

        #region Bound Properties

        string UploadId { get; }

        bool IsRemotePrint { get; }

        string FileName { get; set; }

        DateTime Date { get; set; }

        SyveLor.Coordinator.UploadStatus UploadStatus { get; set; }

        SyveLor.Coordinator.UploadCompletion UploadCompletion { get; set; }

        /// <summary>
        /// Byte counts are long, so files beyond the int range still fit.
        /// </summary>
        long BytesUploaded { get; set; }

        long FileSize { get; set; }

        string RemotePrinterName { get; set; }

        PrintStatus PrintStatus { get; set; }

        #endregion Bound Properties
        #endregion
    }
}
