/*
 * Downloads a firmware image into a stream supplied by the caller and checks it against an
 * expected MD5 hash. Progress and the outcome are reported through two callbacks.
 * StartDownloadAsync first hashes the stream. On a match it reports 100 percent and completes at
 * once on the calling thread; otherwise it starts a BackgroundWorker. The worker truncates the
 * stream, copies the response body into it in 4096-byte chunks, rewinds it and hashes it again,
 * leaving true or false for the completion handler to wrap in a FirmwareDownloadResult. The worker
 * writes bytesDownloaded and bytesToDownload, and the progress handler reads them to turn worker
 * percentages into byte-based events.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace SolvoDex.Model.FirmwareUpgrade
{
    public class FirmwareDownload : IFirmwareDownload
    {
        /// <summary>
        /// Compared case-insensitively against the lowercase hex MD5 of the stream; a null value
        /// makes every check return false.
        /// </summary>
        private string expectedHash;
        /// <summary>
        /// These two callbacks are assigned only in StartDownloadAsync and are invoked by the
        /// worker handlers without a null check; StartDownloadAsync assigns them before it starts
        /// the worker.
        /// </summary>
        private Action<FirmwareDownloadResult> downloadCompleted;
        private Action<DownloadProgressChangedEventArgs> progress;

        /// <summary>
        /// Serves both as the earlier download being checked and as the destination of a new one.
        /// The worker replaces its contents, and it is handed back in the result except after
        /// cancellation.
        /// </summary>
        private Stream fwStream;
        
        private BackgroundWorker downloader;
        private IWebRequest request;

        private long bytesDownloaded;
        private long bytesToDownload;
        
        public FirmwareDownload(Stream fwStream, IWebRequest request, string expectedHash)
        {
            this.fwStream = fwStream;
            this.expectedHash = expectedHash;

            bytesDownloaded = 0;

            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the
            // synchronization context of the thread that called RunWorkerAsync, so when started
            // from a UI thread the callbacks run there.
            downloader = new BackgroundWorker();
            downloader.WorkerReportsProgress = true;
            downloader.WorkerSupportsCancellation = true;
            downloader.DoWork += new DoWorkEventHandler(downloaded_DoWork);
            downloader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloader_RunWorkerCompleted);
            downloader.ProgressChanged += new ProgressChangedEventHandler(downloader_ProgressChanged);
            
            this.request = request;
            
        }

        /// <summary>
        /// Must not be called again while a download is running, because RunWorkerAsync throws
        /// InvalidOperationException while the worker is busy.
        /// </summary>
        public void StartDownloadAsync(Action<FirmwareDownloadResult> downloadCompleted, Action<DownloadProgressChangedEventArgs> progress)
        {
            this.downloadCompleted = downloadCompleted;
            this.progress = progress;

			bool bDownloadedCorrectly = IsFirmwareDownloadedCorrectly(fwStream, expectedHash);

            //If the FW was already downloaded, don't download it again.
            if (bDownloadedCorrectly)
            {
                // The length is passed as both received and total bytes, so a stream that already
                // matches looks like a finished download; progress fires before completion, both
                // synchronously.
                long value = fwStream.Length;
                this.progress(new DownloadProgressChangedEventArgs(100, null, value, value));
                FirmwareDownloadResult result = new FirmwareDownloadResult() { Stream = fwStream, IsDownloadedCorrectly = true };
                this.downloadCompleted(result);
            }
            else
            {
                downloader.RunWorkerAsync();
            }           
        }

        /// <summary>
        /// Only sets CancellationPending; the copy loop sees it after its current chunk, and the
        /// completion callback then gets a null stream.
        /// </summary>
        public void CancelAsync()
        {
            downloader.CancelAsync();
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and formats each of the 16 hash
        /// bytes as two lowercase hex digits, giving 32 characters to compare with the lowercased
        /// expected hash. Any exception, including one from a null expected hash, is logged and
        /// yields false. The stream is left at its end.
        /// </summary>
        private bool IsFirmwareDownloadedCorrectly(Stream fwStream, string expectedMD5Hash)
        {
            try
            {
                MD5 md5 = MD5.Create();
                StringBuilder builder = new StringBuilder();
                byte[] hash = md5.ComputeHash(fwStream);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2").ToLower());
                }
                
                string hashString = builder.ToString();
                if (hashString.Equals(expectedMD5Hash.ToLower()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to check if firmware upgrade was downloaded successful: " + e.ToString());
                return false;
            }
        }

        #region Background worker event handlers
        /// <summary>
        /// ReportProgress carries only a percentage, so the byte counts come from the fields the
        /// worker maintains.
        /// </summary>
        private void downloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progress(new DownloadProgressChangedEventArgs(e.ProgressPercentage, e.UserState, bytesDownloaded, bytesToDownload));
        }

        /// <summary>
        /// Cancelled and Error are tested before Result because reading
        /// RunWorkerCompletedEventArgs.Result throws when either is set. An error still hands back
        /// the partly written stream, marked as not correct.
        /// </summary>
        private void downloader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FirmwareDownloadResult result; 

            if (e.Cancelled)
            {
                result = new FirmwareDownloadResult() { Stream = null, IsDownloadedCorrectly = false };
            }
            else if (e.Error != null)
            {
                Trace.WriteLine("Error downloading the firmware upgrade: " + e.Error.ToString());
                result = new FirmwareDownloadResult() { Stream = fwStream, IsDownloadedCorrectly = false };
            }
            else
            {
                result = new FirmwareDownloadResult() { Stream = fwStream, IsDownloadedCorrectly = (bool) e.Result };
            }

            downloadCompleted(result);
        }

        /// <summary>
        /// Runs on the worker thread. True goes into e.Result only when the response body was read
        /// to its end with no error or cancellation, the stream could be rewound, and the hash
        /// matched; every early exit stores false.
        /// </summary>
        private void downloaded_DoWork(object sender, DoWorkEventArgs e)
        {
            //Set the previous FW length to 0: in case we reached this point, it's because the FW file created seems to be corrupted. If the server supports resuming
            //downloads, we will not be able to download a corrupted file.
            fwStream.SetLength(0);
            // Reset here as well as in the constructor so that a second run reports progress from
            // zero.
            bytesDownloaded = 0;

            int buffersize = 4096;
            int actualBytesReaded = 0;
            byte[] buffer = new byte[buffersize];
            bool downloadError = false;

            IWebResponse response = null;
            try
            {
                // Any exception from GetResponse is logged and then handled the same way as a null
                // response.
                response = request.GetResponse();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Error downloading firmware, get response error: " + exc.ToString());
                downloadError = true;
            }

            if (response == null || downloadError)
            {
                e.Result = false;
                return;
            }

            //If the current http protocol doesn't return a stream to do seek throw error. In this case we cannot support resume.
            if (SeekStream(fwStream))
            {
                // SeekStream returns true on failure, so a stream that cannot be rewound ends the
                // run before anything is read.
                e.Result = false;
                return;
            }

            using (var stream = response.GetResponseStream())
            {
                // Read before the null check below; this value becomes the denominator of every
                // progress percentage.
                bytesToDownload = response.ContentLength;

                if (stream == null)
                {
                    e.Result = false;
                    return;
                }

                do
                {
                    try
                    {
                        // Read returns 0 only at the end of the body, which ends the loop after a
                        // final zero-length write and one more progress report.
                        actualBytesReaded = stream.Read(buffer, 0, buffersize);
                
                        fwStream.Write(buffer, 0, actualBytesReaded);
                    }
                    catch (Exception exc)
                    {
                        downloadError = true;
                        Trace.WriteLine("Error downloading the firmware upgrade: " + exc.ToString());
                        break;
                    }
                    bytesDownloaded += actualBytesReaded;
                    // After 2048 of 8192 bytes this reports (2048 / 8192) × 100 = 25; without the
                    // float casts, integer division would give 0 until the last byte.
                    downloader.ReportProgress((int)(((float)bytesDownloaded / (float)bytesToDownload) * 100.0));

                } while (!downloader.CancellationPending && actualBytesReaded > 0);

            }

            //If download was cancelled
            if (downloader.CancellationPending)
            {
                // Setting e.Cancel makes the completion handler take its Cancelled branch; the
                // partial data stays in fwStream.
                e.Cancel = true;
                e.Result = false;
                return;
            }

            if (downloadError)
            {
                e.Result = false;
                return;
            }

            // Rewinds so that the final hash covers the whole written image rather than starting
            // at its end.
            if (SeekStream(fwStream))
            {
                e.Result = false;
                return;
            }

            e.Result = IsFirmwareDownloadedCorrectly(fwStream, expectedHash);
        }
        #endregion Background worker event handlers


        /// <summary>
        /// Returns true when seeking failed. A stream that cannot seek, or an exception from Seek,
        /// counts as failure; only a successful rewind to offset 0 returns false.
        /// </summary>
        internal bool SeekStream(Stream stream)
        {
            bool seekError = false;
            if (stream.CanSeek)
            {
                try
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception e)
                {
                    seekError = true;
                    Trace.WriteLine("Could not seek stream to the beggining: " + e.ToString());
                }
            }
            else
            {
                seekError = true;
            }

            return seekError;
        }
    }
}
