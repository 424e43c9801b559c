/*
 * Queues print batches and runs them one per Run call on a new worker thread. A caller fills a
 * PrintingJobData with print settings and job/page pairs, passes it to Queue, then calls Run. Run
 * dequeues the oldest batch and picks a ScheduledJob type from the printer kind and the
 * save-to-file flag. It then starts an STA thread that takes on the caller's UI culture, raises
 * JobStarted, relays the job's progress as JobProgressChanged, runs the job and raises
 * JobCompleted. currentPrintingJobData links Run, CancelCurrentJob and the completion handler that
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    public class JobManager
    {
        /// <summary>
        /// All three events are raised on the job's worker thread with the PrintingJobData as
        /// sender, so handlers that touch UI must marshal back themselves.
        /// </summary>
        public event EventHandler<JobManagerEventArgs> JobCompleted;
        public event EventHandler<JobManagerEventArgs> JobStarted;
        public event EventHandler<JobManagerProgressChangedEventArgs> JobProgressChanged;

        /// <summary>
        /// Pairs one job with the page list that goes with it in a batch.
        /// </summary>
        public struct JobsPagesData
        {
            public JobsPagesData(Job job, IEnumerable<Page> pageList)
                : this()
            {
                Job = job;
                PageList = pageList;
            }

            public Job Job { get; private set; }

            public IEnumerable<Page> PageList { get; private set; }
        }

        /// <summary>
        /// Holds everything one Run call needs: the print settings and the batch of jobs, plus the
        /// scheduled job, culture and owning manager that Run fills in before the worker thread
        /// starts.
        /// </summary>
        public class PrintingJobData
        {
            private readonly List<JobsPagesData> printingJobList;
            public IAppDataWrapper AppData { get; private set; }
            public IPrinter Printer { get; private set; }
            public PaperOptions PaperOptions { get; private set; }
            public IProxy Proxy { get; private set; }
            public string PackageName { get; private set; }
            public string Username { get; private set; }
            public bool IsOnlineCopyNeeded { get; private set; }
            public bool IsRemotePrint { get; private set; }
            public bool IsSaveToFilePrint { get; private set; }

            public ScheduledJob ScheduledJob { get; set; }
            internal CultureInfo CurrentCulture { get; set; }
            public string SaveToFileFolder { get; private set; }              

            public PrintingJobData(IAppDataWrapper pAppData, IPrinter printer, PaperOptions paperOptions, IProxy proxy, string packageName, string currentUsername, bool isOnlineCopyNeeded, bool isRemotePrint, bool isSaveToFilePrint, string saveToFileFolder)
            {                      
                AppData = pAppData;
                Printer = printer;
                PaperOptions = paperOptions;
                Proxy = proxy;
                PackageName = packageName;
                Username = currentUsername;
                IsOnlineCopyNeeded = isOnlineCopyNeeded;
                IsRemotePrint = isRemotePrint;
                IsSaveToFilePrint = isSaveToFilePrint;

                SaveToFileFolder = saveToFileFolder;

                printingJobList = new List<JobsPagesData>();
            }

            public void Add(JobsPagesData jobsPagesData)
            {
                printingJobList.Add(jobsPagesData);
            }

            public List<JobsPagesData> PrintingJobList
            {
                get { return printingJobList; }
            }
	          
            /// <summary>
            /// Run sets this. The static event raisers reach the manager's events through it, since
            /// the worker thread holds only this object.
            /// </summary>
            public JobManager JobManager { get; set; }
        }

        public class JobManagerEventArgs : EventArgs
        {
            public JobManagerEventArgs(PrintingJobData printingJobData)
            {
                this.printingJobData = printingJobData;
            }

            public PrintingJobData printingJobData { get; private set; }
        }

        public class JobManagerProgressChangedEventArgs : JobManagerEventArgs
        {
            public JobManagerProgressChangedEventArgs(PrintingJobData printingJobData, uint progress)
                : base(printingJobData)
            {
                Progress = progress;
            }

            public uint Progress { get; private set; }
        }

        /// <summary>
        /// Pending batches in arrival order; each Run call removes one.
        /// </summary>
        private readonly Queue<PrintingJobData> printingJobList;
        public JobManager()
        {
            printingJobList = new Queue<PrintingJobData>();

            // Subscribing its own handler means completion clears currentPrintingJobData, so
            // CancelCurrentJob does nothing once a job has finished.
            JobCompleted += JobManager_JobCompleted;
        }

        public virtual void Queue(PrintingJobData printingJobData)
        {
            printingJobList.Enqueue(printingJobData);
        }

        private PrintingJobData currentPrintingJobData = null;
        public virtual void Run()
        {
            // Dequeue throws InvalidOperationException when nothing is queued, so each Run call
            // needs an earlier Queue call.
            PrintingJobData printingJobData = printingJobList.Dequeue();

            currentPrintingJobData = printingJobData;
            
            printingJobData.JobManager = this;

            // A local printer takes precedence over the save-to-file flag. Every other batch
            // becomes a remote-printer job, where the as cast yields null for a printer that is
            // not a RemotePrinter.
            if (printingJobData.Printer is LocalPrinter)
            {
                LocalJobLocalPrinterJob localJobLocalPrinterJob = new LocalJobLocalPrinterJob(printingJobData.Proxy, printingJobData.PrintingJobList, printingJobData.AppData, printingJobData.Printer, printingJobData.PaperOptions, printingJobData.IsOnlineCopyNeeded, printingJobData.PackageName, printingJobData.Username);
                printingJobData.ScheduledJob = localJobLocalPrinterJob;
            }
            else if (printingJobData.IsSaveToFilePrint)
            {
                RemoteJobSaveToFilePrinterJob remoteJobPrintJob = new RemoteJobSaveToFilePrinterJob(printingJobData);
                printingJobData.ScheduledJob = remoteJobPrintJob;
            }
            else
            {
                // The as casts give null for jobs of the other type, so both lists keep one entry
                // per batch item, in batch order.
                List<LocalJob> localJobs = printingJobData.PrintingJobList.Select(printingJob => printingJob.Job as LocalJob).ToList();
                List<RemoteJob> remoteJobs = printingJobData.PrintingJobList.Select(printingJob => printingJob.Job as RemoteJob).ToList();

                if (remoteJobs.Count > 0 && remoteJobs.First() != null)
                {
                    LocalJobRemotePrinterJob localJobRemotePrinterJob = new LocalJobRemotePrinterJob(printingJobData.Proxy, localJobs, printingJobData.Printer as RemotePrinter, printingJobData.Username, String.Empty);
                    printingJobData.ScheduledJob = localJobRemotePrinterJob;
                }
                else
                {
                    LocalJobRemotePrinterJob LocalJobRemotePrinterJob = new LocalJobRemotePrinterJob(printingJobData.Proxy, localJobs, printingJobData.Printer as RemotePrinter, printingJobData.Username, String.Empty);
                    printingJobData.ScheduledJob = LocalJobRemotePrinterJob;
                }
            }

            // The caller's UI culture is captured here and applied on the worker thread, so text
            // produced during the job uses the same language.
            printingJobData.CurrentCulture = Thread.CurrentThread.CurrentUICulture;

            // SetApartmentState must come before Start. The thread is not a background thread, so
            // it keeps the process alive until the job ends.
            Thread thread = new Thread(RunScheduledJob);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(printingJobData);
        }

        void JobManager_JobCompleted(object sender, JobManagerEventArgs e)
        {
            currentPrintingJobData = null;
        }

        /// <summary>
        /// Only the job from the latest Run can be cancelled, and how it stops is left to the
        /// scheduled job. Before Run or after completion, nothing happens.
        /// </summary>
        public virtual void CancelCurrentJob()
        {
            if (currentPrintingJobData != null && currentPrintingJobData.ScheduledJob != null)
            {
                currentPrintingJobData.ScheduledJob.Cancel();
            }
        }

        /// <summary>
        /// The events fire in the order JobStarted, then any JobProgressChanged, then JobCompleted.
        /// If Run throws, JobCompleted is not raised and currentPrintingJobData stays set.
        /// </summary>
        private static void RunScheduledJob(Object obj)
        {
            PrintingJobData printingJobData = obj as PrintingJobData;
            if (printingJobData.CurrentCulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = printingJobData.CurrentCulture;
            }
            OnJobStarted(printingJobData);
            // Attached after JobStarted and before Run, so progress reports never come before the
            // start event.
            printingJobData.ScheduledJob.ProgressChanged += ScheduledJob_ProgressChanged;
            printingJobData.ScheduledJob.Run();
            OnJobCompleted(printingJobData);
        }

        /// <summary>
        /// Being static, it finds the manager through the PrintingJobData carried in the event
        /// args.
        /// </summary>
        private static void ScheduledJob_ProgressChanged(object sender, ScheduledJobProgressChangedEventArgs e)
        {
            OnJobProgressChanged(e.PrintingJobData, e.Progress);
        }

        private static void OnJobStarted(PrintingJobData printingJobData)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            EventHandler<JobManagerEventArgs> copy = printingJobData.JobManager.JobStarted;
            if (copy != null)
            {
                copy(printingJobData, new JobManagerEventArgs(printingJobData));
            }
        }

        private static void OnJobCompleted(PrintingJobData printingJobData)
        {
            EventHandler<JobManagerEventArgs> copy = printingJobData.JobManager.JobCompleted;
            if (copy != null)
            {
                copy(printingJobData, new JobManagerEventArgs(printingJobData));
            }
        }

        private static void OnJobProgressChanged(PrintingJobData printingJobData, uint progress)
        {
            EventHandler<JobManagerProgressChangedEventArgs> copy = printingJobData.JobManager.JobProgressChanged;
            if (copy != null)
            {
                copy(printingJobData, new JobManagerProgressChangedEventArgs(printingJobData, progress));
            }
        }
    }
}
