/*
 * Defines the batch work the job manager runs off the UI thread, and two such batches. Run blocks
 * until every job of the batch is handled and returns whether all succeeded; ProgressChanged
 * reports percentages; Cancel stops a batch between jobs. The printing batch sends one job at a
 * time to the engine behind m_appData and waits for its end-of-printing event before sending the
 * next. The saving batch only copies each job's file into a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// A batch of jobs the JobManager runs on its own thread.
    /// </summary>
    public interface ScheduledJob
    {
        event EventHandler<ScheduledJobProgressChangedEventArgs> ProgressChanged;

        bool Run();

        void Cancel();
    }

    public class ScheduledJobProgressChangedEventArgs : EventArgs
    {
        public ScheduledJobProgressChangedEventArgs(JobManager.PrintingJobData printingJobData, uint progress)
        {
            PrintingJobData = printingJobData;
            Progress = progress;
        }

        public JobManager.PrintingJobData PrintingJobData { get; private set; }

        public uint Progress { get; private set; }
    }

    /// <summary>
    /// Prints analysed jobs to a printer of this computer through the engine, one job after the
    /// other, each with its chosen pages; a copy is shared online when asked.
    /// </summary>
    public class LocalJobLocalPrinterJob : ScheduledJob
    {
        private readonly IProxy m_proxy;
        private readonly List<JobManager.JobsPagesData> m_jobs;
        private readonly IAppDataWrapper m_appData;
        private readonly IPrinter m_printer;
        private readonly PaperOptions m_paperOptions;
        private readonly bool m_isOnlineCopyNeeded;
        private readonly string m_packageName;
        private readonly string m_userName;
        /// <summary>
        /// Set by OnEndPrinting and consumed by the wait in Run. Being auto-reset, it stays set
        /// until one wait takes it, so an end reported before Run starts waiting is not lost.
        /// </summary>
        private readonly AutoResetEvent m_printed = new AutoResetEvent(false);
        /// <summary>
        /// Written by OnEndPrinting just before the event is set, so Run reads the outcome of the
        /// job it waited for.
        /// </summary>
        private bool m_printedOk;
        private bool m_cancelled;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<ScheduledJobProgressChangedEventArgs> ProgressChanged = (c, d) => { };

        public LocalJobLocalPrinterJob(IProxy proxy, List<JobManager.JobsPagesData> jobs, IAppDataWrapper appData, IPrinter printer,
                                       PaperOptions paperOptions, bool isOnlineCopyNeeded, string packageName, string userName)
        {
            m_proxy = proxy;
            m_jobs = jobs;
            m_appData = appData;
            m_printer = printer;
            m_paperOptions = paperOptions;
            m_isOnlineCopyNeeded = isOnlineCopyNeeded;
            m_packageName = packageName;
            m_userName = userName;
        }

        public bool Run()
        {
            bool result = true;
            var events = (IAppDataEvents)m_appData;
            // Subscribed before the first job is sent so the end of that job cannot be missed; the
            // finally block removes it even when a send throws.
            events.endPrintingEventHandler += OnEndPrinting;
            try
            {
                // m_cancelled is checked only between jobs, so a job already sent runs to its end.
                for (int i = 0; i < m_jobs.Count && !m_cancelled; i++)
                {
                    LocalJob job = (LocalJob)m_jobs[i].Job;
                    // Each page's settings are pushed into its own PageWrapper before the list is
                    // handed to the engine.
                    List<PageWrapper> pages = m_jobs[i].PageList.Select(PageToPrint).ToList();
                    job.State.Print();
                    // Short-circuits: a rejected send skips the wait, while an accepted one blocks
                    // until the engine reports the end, and only a reported success counts.
                    if (m_appData.SendPrintJob(job.WrapperJob, m_printer.FriendlyName, job.JobSettings.Collate, pages, m_paperOptions,
                                               RollSelection(job.JobSettings.MediaSource), false)
                        && m_printed.WaitOne() && m_printedOk)
                    {
                        job.State.OnPrinted();
                        if (m_isOnlineCopyNeeded)
                        {
                            // The online copy is made only after a successful print, never for a
                            // failed one.
                            job.State.Upload(m_packageName, m_printer.FriendlyName, m_userName);
                        }
                    }
                    else
                    {
                        // A failure marks this job and the whole batch, but the loop still goes on
                        // to the next job.
                        job.State.OnPrintedError();
                        result = false;
                    }
                }
            }
            finally
            {
                events.endPrintingEventHandler -= OnEndPrinting;
            }
            // Example: with three jobs and Cancel called while the first prints, that job
            // finishes, the other two are never sent, and the result is false even though nothing
            // failed.
            return result && !m_cancelled;
        }

        /// <summary>
        /// The jobs not yet sent are not printed.
        /// </summary>
        public void Cancel()
        {
            m_cancelled = true;
        }

        /// <summary>
        /// The engine prints a page with the settings its page carries: the page's own go there,
        /// its print size as the wanted size (mm) and a page without a crop as the all-zero box.
        /// </summary>
        private static PageWrapper PageToPrint(Page page)
        {
            PageSettings settings = page.PageSettings;
            // Writes into the page's own wrapper and returns that same object, so the Page keeps
            // the changed settings afterwards.
            page.PageWrapper.Copies = settings.Copies;
            page.PageWrapper.Quality = settings.PrintQuality.Quality;
            page.PageWrapper.RGBColorMode = settings.RGBColorMode.ColorMode;
            page.PageWrapper.AddCropmarks = settings.AddCropmarks;
            page.PageWrapper.Rotation = settings.Rotation;
            page.PageWrapper.SetWantedSize(settings.PrintSize.SizeMM.Width, settings.PrintSize.SizeMM.Height);
            // WPF's Rect.Empty holds infinite coordinates, so it is never passed to the engine.
            System.Windows.Rect crop = settings.CropBox.IsEmpty ? new System.Windows.Rect() : settings.CropBox;
            page.PageWrapper.SetCropBox(crop.Top, crop.Left, crop.Bottom, crop.Right);
            page.PageWrapper.ClipContentsByMargins = settings.ClipContentsByMargins;
            page.PageWrapper.AddWatermark = settings.AddWatermark;
            page.PageWrapper.WatermarkText = settings.WatermarkText;
            if (settings.PaperSource != null)
            {
                page.PageWrapper.RollSelection = RollSelection(settings.PaperSource.MediaSourceType, settings.PaperSource.MediaSourceNumber);
            }
            return page.PageWrapper;
        }

        private void OnEndPrinting(WrapperJob job, bool isOk)
        {
            m_printedOk = isOk;
            m_printed.Set();
        }

        private static RollSelectionW RollSelection(EMediaSourceType mediaSource, int mediaSourceNumber = 0)
        {
            switch (mediaSource)
            {
                case EMediaSourceType.Roll:
                    // Only Roll carries a number: 1 to 3 is cast straight to RollSelectionW, and
                    // anything else, such as 0 or 4, gives UnspecifiedRoll. The job-level call
                    // passes no number, so a job whose source is Roll gets UnspecifiedRoll.
                    return mediaSourceNumber >= 1 && mediaSourceNumber <= 3 ? (RollSelectionW)mediaSourceNumber : RollSelectionW.UnspecifiedRoll;
                case EMediaSourceType.Sheet: return RollSelectionW.ManualFeed;
                case EMediaSourceType.Roll1: return RollSelectionW.Roll1;
                case EMediaSourceType.Roll2: return RollSelectionW.Roll2;
                case EMediaSourceType.Roll3: return RollSelectionW.Roll3;
                case EMediaSourceType.Tray1: return RollSelectionW.Tray1;
                case EMediaSourceType.ManualFeed: return RollSelectionW.ManualFeed;
                default: return RollSelectionW.UnspecifiedRoll;
            }
        }
    }

    /// <summary>
    /// Saves the jobs' files to the folder the user chose instead of printing them.
    /// </summary>
    public class RemoteJobSaveToFilePrinterJob : ScheduledJob
    {
        private readonly JobManager.PrintingJobData m_printingJobData;

        public event EventHandler<ScheduledJobProgressChangedEventArgs> ProgressChanged = (c, d) => { };

        public RemoteJobSaveToFilePrinterJob(JobManager.PrintingJobData printingJobData)
        {
            m_printingJobData = printingJobData;
        }

        public bool Run()
        {
            List<JobManager.JobsPagesData> jobs = m_printingJobData.PrintingJobList;
            bool result = true;
            for (int i = 0; i < jobs.Count; i++)
            {
                try
                {
                    // Overwrites a file of the same name in the target folder; only the source's
                    // file name is kept, not its folders.
                    File.Copy(jobs[i].Job.Path, Path.Combine(m_printingJobData.SaveToFileFolder, Path.GetFileName(jobs[i].Job.Path)), true);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("Can't save " + jobs[i].Job.Path + ": " + e.Message);
                    result = false;
                }
                // Reported after each file, whether it failed or not. With three jobs, integer
                // division gives 33, 66 and 100. With no jobs the loop never runs and no progress
                // is raised.
                ProgressChanged(this, new ScheduledJobProgressChangedEventArgs(m_printingJobData, (uint)((i + 1) * 100 / jobs.Count)));
            }
            return result;
        }

        /// <summary>
        /// Does nothing, so a save batch always runs to its end.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
