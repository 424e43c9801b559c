/*
 * Downloads a job file or its preview pages synchronously through the API request classes and
 * keeps what succeeded: the job path and a growing list of preview paths. Each public download
 * builds a request and runs it through a private helper that records the path only on success. It
 * then raises RequestDownloaded once with the file id and the outcome, whether the download
 * succeeded or failed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    public class JobDownloader
    {
        #region Events
        public class RequestDownloadedEventArgs : System.EventArgs
        {
            public RequestDownloadedEventArgs(string fileId, bool wasDownloadedOk)
            {
                FileId = fileId;
                WasDownloadedOk = wasDownloadedOk;
            }

            public string FileId { get; private set; }

            public bool WasDownloadedOk { get; private set; }
        }

        /// <summary>
        /// Occurs when [download ok].
        /// </summary>
        public event System.EventHandler<RequestDownloadedEventArgs> RequestDownloaded;
        #endregion

        #region Methods
        /// <summary>
        /// Returns a fresh instance each time, so JobPath and the preview list are never shared
        /// between callers.
        /// </summary>
        public static JobDownloader GetJobDownloader(IProxy proxy)
        {
            return new JobDownloader(proxy);
        }
        #endregion

        #region Properties
        public string JobPath { get; private set; }

        /// <summary>
        /// Filled in download order; nothing in this class clears it, so paths from earlier calls
        /// on the same instance remain.
        /// </summary>
        private readonly List<string> m_previewPaths;
        /// <summary>
        /// AsReadOnly gives a read-only view over the live list, not a copy, so later downloads
        /// show up in a view already handed out.
        /// </summary>
        public ReadOnlyCollection<string> PreviewPaths { get { return this.m_previewPaths.AsReadOnly(); } }
        readonly IProxy proxy; 
        #endregion

        #region Constructors
        public JobDownloader(IProxy proxy)
        {
            this.proxy = proxy;
            this.m_previewPaths = new List<string>();
        }
        #endregion

        #region Public Methods
        public bool DownloadJobFileSync(string fileId)
        {
            var downloadRequest = new DownloadJobAPIRequest(proxy)
            {
                FileID = fileId
            };

            bool downloadOk = this.DownloadJobSync(downloadRequest);
            NotifyRequestDownloaded(fileId, downloadOk);

            return downloadOk;
        }

        public bool DownloadPreviewFileSync(string fileId)
        {
            var downloadRequest = new DownloadPreviewAPIRequest(proxy)
            {
                FileID = fileId
            };

            bool downloadOk = this.DownloadPreviewSync(downloadRequest);
            NotifyRequestDownloaded(fileId, downloadOk);

            return downloadOk;
        }

        /// <summary>
        /// One request object is reused, with only its PageNumber changing. The loop stops at the
        /// first failed page: with 3 pages and page 2 failing, the list gains page 1 only, page 3
        /// is never asked for, and false is returned. With numberOfPages of 0 or less, no request
        /// runs and the result is false.
        /// </summary>
        public bool DownloadAllPreviewFilesSync(string fileId, int numberOfPages)
        {

            var downloadRequest = new DownloadPreviewAPIRequest(proxy)
            {
                FileID = fileId
            };

            bool downloadOk = false;
            for (int pageNumber = 1; pageNumber <= numberOfPages; pageNumber++)
            {
                downloadRequest.PageNumber = pageNumber;
                downloadOk = this.DownloadPreviewSync(downloadRequest);

                if (downloadOk == false)
                {
                    break;
                }
            }
            // Raised once for the whole set of pages, not once per page.
            NotifyRequestDownloaded(fileId, downloadOk);

            return downloadOk;
        } 
        #endregion

        #region Private Methods
        private void OnFileDownloaded(object sender, BinaryFileAPIRequest.FileDownloadedEventArgs e)
        {
            if (sender is DownloadJobAPIRequest)
            {
                if (e.WasDownloadedOk)
                {
                    this.JobPath = ((DownloadJobAPIRequest)sender).JobPath;
                }
            }
            else if (sender is DownloadPreviewAPIRequest)
            {
                if (e.WasDownloadedOk)
                {
                    m_previewPaths.Add(((DownloadPreviewAPIRequest)sender).PreviewPath);
                }
            }

            NotifyRequestDownloaded(((BinaryFileAPIRequest)sender).FileID, e.WasDownloadedOk);
        }

        private void NotifyRequestDownloaded(string fileId, bool wasDownloadedOk)
        {
            // Checked before raising so that having no subscribers is not an error.
            if (RequestDownloaded != null)
            {
                RequestDownloaded(this, new RequestDownloadedEventArgs(fileId, wasDownloadedOk));
            }
        }

        private bool DownloadJobSync(DownloadJobAPIRequest downloadRequest)
        {
            bool result = downloadRequest.DownloadSync();
            if(result)
            {
                this.JobPath = downloadRequest.JobPath;
            }
            return result;
        }
        private bool DownloadPreviewSync(DownloadPreviewAPIRequest downloadRequest)
        {
            bool result = downloadRequest.DownloadSync();
            if (result)
            {
                m_previewPaths.Add(downloadRequest.PreviewPath);
            }
            return result;
        }
        #endregion
    }
}
