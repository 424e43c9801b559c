/*
 * Streams a firmware image to a device over an ISocket on a BackgroundWorker thread, in chunks of
 * up to 1 MiB. StartUploadAsync stores the completion and progress callbacks and starts the
 * worker. upgrader_DoWork rewinds the stream, opens the socket, sends the bytes and closes the
 * socket, while ReportProgress and the completed event route back to those callbacks.
 * bytesUploaded and totalBytesToSend are shared between the worker and the progress handler.
 * CancelAsync only asks the loop to stop between chunks, and the completion callback then receives
 * false.
 */
namespace SolvoDex.Model.FirmwareUpgrade
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;

    public class FirmwareUpload : IFirmwareUpload
    {
        private Stream fwStream;
        private ISocket socket;
        private Int64 bytesUploaded;
        private Int64 totalBytesToSend;
        private Action<Boolean> uploadCompleted;
        private Action<UploadProgressChangedEventArgs> progress;
        private BackgroundWorker upgrader;

        public FirmwareUpload(Stream fwStream, ISocket socket)
        {
            this.fwStream = fwStream;
            this.socket = socket;
            bytesUploaded = 0;
            totalBytesToSend = 0;

            upgrader = new BackgroundWorker();
            upgrader.WorkerReportsProgress = true;
            upgrader.WorkerSupportsCancellation = true;
            upgrader.DoWork += new DoWorkEventHandler(upgrader_DoWork);
            upgrader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(upgrader_RunWorkerCompleted);
            upgrader.ProgressChanged += new ProgressChangedEventHandler(upgrader_ProgressChanged);
        }

        /// <summary>
        /// Must not be called again while an upload is running, because
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException when the worker is
        /// busy.
        /// </summary>
        public void StartUploadAsync(Action<Boolean> uploadCompleted, Action<UploadProgressChangedEventArgs> progress)
        {
            this.bytesUploaded = 0;
            this.uploadCompleted = uploadCompleted;
            this.progress = progress;

            upgrader.RunWorkerAsync();
        }

        public void CancelAsync()
        {
            upgrader.CancelAsync();
        }

        private void upgrader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progress.Invoke(new UploadProgressChangedEventArgs(e.ProgressPercentage, e.UserState,bytesUploaded , totalBytesToSend));
        }

        private void upgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run always reports false; otherwise the Boolean result set by the worker
            // is passed through.
            if (e.Cancelled)
            {
                uploadCompleted.Invoke(false);
            }
            else
            {
                uploadCompleted.Invoke((Boolean)e.Result);
            }

        }

        private void upgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            int chunkSize = 1024 * 1024 ;
            Int64 totalBytesRead = 0;
            int bytesRead = 0;
            bool errors = false;
            bool needToResetSocket = false;

            // Rewinding lets the same stream be uploaded again; a stream that cannot seek, or a
            // seek that throws, ends the run with false before the socket is opened.
            if (fwStream.CanSeek)
            {
                try
                {
                    fwStream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception ex)
                {
                    needToResetSocket = true;
                    Trace.WriteLine("Could not seek stream to the beggining: " + ex.ToString());
                }
            }
            else
            {
                needToResetSocket = true;
                Trace.WriteLine("Could not seek stream to the beggining, the stream does not support Seek operation");
            }

            if (needToResetSocket)
            {
                e.Result = false;
                return;
            }


            // An empty stream gives a total of zero, so the loop never runs, no progress is
            // reported and the result is true.
            totalBytesToSend = fwStream.Length;

            byte[] fwBytes = new byte[chunkSize];

            if(!socket.Open())
            {
                e.Result = false;
                return;
            }   

            while (!errors && !upgrader.CancellationPending && bytesUploaded < totalBytesToSend)
            {
                // Reads a full chunk except at the tail: a 2.5 MiB image is read as 1 MiB, 1 MiB
                // and then 0.5 MiB.
                int bytesToRead = totalBytesRead + chunkSize > totalBytesToSend ? (int)(totalBytesToSend - totalBytesRead) : chunkSize;
                try
                {
                    bytesRead = fwStream.Read(fwBytes, 0, bytesToRead);
                }
                catch (Exception ex)
                {
                    errors = true;
                    Trace.WriteLine("Error reading firmware from disk: " + ex.ToString());
                    break;
                }

                totalBytesRead += bytesRead;
                int bytesSentLastLoop = 0;
                // Send may accept fewer bytes than offered, so this loops, advancing the offset,
                // until the whole chunk has gone or a send throws.
                while (bytesSentLastLoop < bytesRead)
                {
                    try
                    {
                        bytesSentLastLoop += socket.Send(fwBytes, bytesSentLastLoop, bytesRead - bytesSentLastLoop);
                    }
                    catch (Exception ex)
                    {
                        errors = true;
                        Trace.WriteLine("Error sending the firmware to the printer: " + ex.ToString());
                        break;
                    }
                }
                bytesUploaded += bytesSentLastLoop;

                // Float division keeps the ratio from truncating to zero; for the 2.5 MiB example
                // the reported percentages are 40, 80 and 100.
                upgrader.ReportProgress((int)((float)bytesUploaded / (float)totalBytesToSend * 100));
            }

            socket.Close();
            if (upgrader.CancellationPending)
            {
                // Setting Cancel makes RunWorkerCompleted see Cancelled, which then reports false.
                e.Cancel = true;
                e.Result = false;
            }
            else
            {
                e.Result = !errors;
            }
        }
    }
}
