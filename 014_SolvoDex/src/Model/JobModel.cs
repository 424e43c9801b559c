/*
 * Four states of a job's state machine; each overrides only the events it accepts and replaces the
 * job's state object before acting. A failed download can be retried. A job waiting for the
 * analyzer moves to analyzing. Printing returns to ready whether it succeeded or failed. A ready
 * job can start printing or uploading.
 */
using SolvoDex.Controllers;

namespace SolvoDex.Model
{
    public class JobStateDownloadError : JobState
    {
        public JobStateDownloadError(IJob job)
            : base(job)
        {
        }

        public override void Download()
        {
            // The state is switched before DownloadHelper runs, so a state set during the download
            // is not overwritten afterwards.
            Job.State = new JobStateDownloading(Job);
            DownloadHelper();
        }
    }

    public class JobStateWaitingForAnalyzer : JobState
    {
        public JobStateWaitingForAnalyzer(IJob job)
            : base(job)
        {
        }

        public override void OnAnalyzing()
        {
            Job.State = new JobStateAnalyzing(Job);
        }
    }

    public class JobStatePrinting : JobState
    {
        public JobStatePrinting(IJob job)
            : base(job)
        {
        }

        public override void OnPrinted()
        {
            Job.State = new JobStateReady(Job);
        }

        public override void OnPrintedError()
        {
            // A print error also returns to ready, so the job can be printed again.
            Job.State = new JobStateReady(Job);
        }
    }

    public class JobStateReady : JobState
    {
        public JobStateReady(IJob job)
            : base(job)
        {
        }

        public override void Print()
        {
            // Switching to printing first means print completion events raised during ExecutePrint
            // reach JobStatePrinting.
            Job.State = new JobStatePrinting(Job);
            Job.ExecutePrint();
        }

        public override void Upload(string packageName, string printerName, string userName)
        {
            Job.State = new JobStateUploading(Job);
            UploadHelper(packageName, printerName, userName);
        }
    }
}
