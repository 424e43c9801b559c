/*
 * Job states form a state machine in which each state object holds its IJob and handles only the
 * requests it overrides. A transition writes a new state into Job.State and then, where there is
 * work, asks the job to do it. Shown paths run Created to Downloading (which starts the download),
 * Downloading to WaitingForAnalyzer or DownloadError, and Analyzing or Uploading to Ready.
 */
namespace SolvoDex.Model
{
    /// <summary>
    /// The state of a job. Each request is ignored unless the state allows it; a state that
    /// allows it sets the next state and does the work (see also JobModel.cs).
    /// </summary>
    public abstract class JobState
    {
        protected JobState(IJob job)
        {
            Job = job;
        }

        /// <summary>
        /// The job is fixed when the state is made; a transition builds a new state object for the
        /// same job rather than changing this one.
        /// </summary>
        public IJob Job { get; private set; }

        /// <summary>
        /// These empty defaults silently drop any request a state does not override, so Print on a
        /// downloading job does nothing.
        /// </summary>
        public virtual void Download()
        {
        }

        public virtual void OnDownloaded()
        {
        }

        public virtual void OnDownloadError()
        {
        }

        public virtual void OnAnalyzing()
        {
        }

        public virtual void OnAnalyzed()
        {
        }

        public virtual void Print()
        {
        }

        public virtual void OnPrinted()
        {
        }

        public virtual void OnPrintedError()
        {
        }

        public virtual void Upload(string packageName, string printerName, string userName)
        {
        }

        public virtual void OnUploaded()
        {
        }

        protected void DownloadHelper()
        {
            Job.ExecuteDownload();
        }

        protected void UploadHelper(string packageName, string printerName, string userName)
        {
            Job.ExecuteUpload(packageName, printerName, userName);
        }
    }

    /// <summary>
    /// A new job: its file is fetched first (a local file is already there).
    /// </summary>
    public class JobStateCreated : JobState
    {
        public JobStateCreated(IJob job)
            : base(job)
        {
        }

        public override void Download()
        {
            // The new state is set before the download starts, so a completion reported
            // synchronously reaches JobStateDownloading's OnDownloaded instead of this state's
            // empty default.
            Job.State = new JobStateDownloading(Job);
            DownloadHelper();
        }
    }

    public class JobStateDownloading : JobState
    {
        public JobStateDownloading(IJob job)
            : base(job)
        {
        }

        public override void OnDownloaded()
        {
            Job.State = new JobStateWaitingForAnalyzer(Job);
        }

        public override void OnDownloadError()
        {
            Job.State = new JobStateDownloadError(Job);
        }
    }

    public class JobStateAnalyzing : JobState
    {
        public JobStateAnalyzing(IJob job)
            : base(job)
        {
        }

        public override void OnAnalyzed()
        {
            Job.State = new JobStateReady(Job);
        }
    }

    public class JobStateUploading : JobState
    {
        public JobStateUploading(IJob job)
            : base(job)
        {
        }

        public override void OnUploaded()
        {
            // Ready follows both analysis and upload, so a job returns to Ready after each upload.
            Job.State = new JobStateReady(Job);
        }
    }
}
