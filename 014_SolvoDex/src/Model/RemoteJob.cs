using System.ComponentModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// A job whose file comes from a remote source by FileID. It reports ready to print from the
    /// start, but Path is only set once the download finishes.
    /// </summary>
    public class RemoteJob : LocalJob
    {
        public string FileID { get; private set; }
        private readonly JobDownloader m_jobDownloader;

        public RemoteJob(RemoteInputFile inputFile,
            string invokingApplication,
            HPIPLink hpip,
            IProxy proxy)
            : base(inputFile.DisplayName, string.Empty, string.Empty,
               inputFile.DeleteAfterPrinting,
               invokingApplication,
               hpip, proxy)
        {
            FileID = inputFile.FileID;
            IsInitiallyChecked = inputFile.IsCheckedInEvent;

            m_proxy = proxy;
            // OnRequestDownloaded filters this downloader's events by FileID, so events for other
            // files are ignored there.
            m_jobDownloader = JobDownloader.GetJobDownloader(m_proxy);
            m_jobDownloader.RequestDownloaded += OnRequestDownloaded;

            State = new JobStateCreated(this);
        }

        public override bool IsReadyToPrint { get { return true; } }

        // This job is created from a JDN, so it is ready

        public override void ExecuteDownload()
        {
            // Set before the worker starts so the flag is already true while the download runs.
            IsJobBeingDownloaded = true;

            var downloadWorker = new BackgroundWorker();
            downloadWorker.DoWork += DownloadJobDoWork;
            // The worker's own completion is not used; success or failure arrives through the
            // RequestDownloaded event.
            downloadWorker.RunWorkerAsync();
        }

        // Called by download worker
        private void DownloadJobDoWork(object sender, DoWorkEventArgs e)
        {
            m_jobDownloader.DownloadJobFileSync(FileID);
        }

        // Called when download finishes
        private void OnRequestDownloaded(object sender, JobDownloader.RequestDownloadedEventArgs e)
        {
            // Ignore events not addressed to us
            if ((string)e.FileId != this.FileID)
                return;

            if (e.WasDownloadedOk)
            {
                // The cast means the event must come from a JobDownloader, which supplies the path
                // of the downloaded file.
                Path = ((JobDownloader)sender).JobPath;

                // It looks like files can be downloaded with collisions.
                // Ensure that we have a unique name
                // (The unique file name generator leaves the extension alone while controlling the filename,
                // which is usually (but here not) also used to determine the file type.)
                string correctPath = Utils.UniqueFileNameGenerator.BuildUniqueFileNameWithJobName(Path, JobName);

                // Rename the file based on its type (SG, PS, PDF, etc.)
                // Either a move or a copy/delete gets the job done.
                // In this case use Directory.Move in the hope that is is more efficient.
                try
                {
                    // Directory.Move also moves a single file. An IOException, such as a move
                    // across volumes or an existing target, falls back to copy and delete. Any
                    // other exception keeps the downloaded path.
                    System.IO.Directory.Move(Path, correctPath);
                }
                catch (System.IO.IOException)
                {
                    try
                    {
                        System.IO.File.Copy(Path, correctPath);
                        try
                        {
                            // If this delete fails, a second copy stays behind, but the job still
                            // uses the renamed file.
                            System.IO.File.Delete(Path);
                        }
                        catch (System.Exception)
                        {
                            System.Diagnostics.Trace.WriteLine("Can't delete file: " + Path);
                        }
                    }
                    catch (System.Exception)
                    {
                        // Failed that approach too.  Maybe the download works differently.
                        // Use the non-renamed path
                        correctPath = Path;
                    }
                }
                catch (System.Exception)
                {
                    // Some other exception type, maybe a permissions one.
                    // Use the non-renamed path
                    correctPath = Path;
                }

                // This is the renamed path if the move or copy worked, otherwise the original
                // download path.
                Path = correctPath;

                IsJobBeingDownloaded = false;
                OnDownloaded();             // Notify state manager the job is ready to print
                NotifyJobChanged();         // Tell the JobList we have changed too
            }
            else
            {
                // The flag is cleared on failure too, so the job does not keep showing as
                // downloading.
                IsJobBeingDownloaded = false;
                OnDownloadError();
                NotifyJobChanged();
            }
        }
    }
}
