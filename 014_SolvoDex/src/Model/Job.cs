/*
 * Abstract base of a job. It owns its pages and settings, exposes the print settings its
 * subclasses compute, and forwards download, upload and analysis notifications to its current
 * JobState object, which holds the behaviour for each stage. Subclasses add pages through AddPage,
 * call NotifyJobChanged when their data changes, and call the protected On methods when transfers
 * end. OnAnalyzed is public and also raises JobAnalyzed. State must be assigned before any
 * notification, since the On methods call it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// A file of the package: its pages, settings and state. LocalJob fills it from the engine's
    /// analysis; the state object (JobState) decides what each request does.
    /// </summary>
    public abstract class Job : IJob, IDisposable
    {
        public enum JobType
        {
            JobType_NOTSUPPORTED,
            JobType_PLT,
            JobType_PPT,
            JobType_PDF,
            JobType_YELLOW,
            JobType_DWF,
            JobType_TIFF,
            JobType_JPG,
            JobType_PCL3,
            JobType_UNKNOWN
        }

        /// <summary>
        /// The job owns these pages: Dispose disposes each one and then empties the list.
        /// </summary>
        private readonly List<Page> m_pages = new List<Page>();
        protected JobSettings m_jobSettings = new JobSettings();
        protected HPIPLink m_talrevia;
        protected IProxy m_proxy;

        public event EventHandler<JobChangedEventArgs> JobChanged;
        public event EventHandler JobAnalyzed;

        /// <summary>
        /// Every job starts with IsInitiallyChecked set to true, while the analysis flags stay
        /// false until a subclass sets them.
        /// </summary>
        protected Job(string jobDisplayName, string jobFilePath, string thumbnailPath,
                      bool bDeleteAfterPrinting, string invokingApplication, HPIPLink talrevia, IProxy proxy)
        {
            JobName = jobDisplayName;
            Path = jobFilePath;
            Thumbnail = thumbnailPath;
            DeleteAfterPrinting = bDeleteAfterPrinting;
            InvokingApplication = invokingApplication;
            m_talrevia = talrevia;
            m_proxy = proxy;
            IsInitiallyChecked = true;
        }

        /// <summary>
        /// The On methods delegate to whatever instance is here at the moment they are called.
        /// </summary>
        public JobState State { get; set; }

        public string JobName { get; set; }
        public string Path { get; set; }
        public string Thumbnail { get; set; }
        public int JobID { get; set; }
        public bool DeleteAfterPrinting { get; private set; }
        public string InvokingApplication { get; private set; }
        public bool IsJobAnalyzed { get; protected set; }
        public bool IsThirdPartyHPGL2 { get; protected set; }
        public bool IsNonAnalyzableHPGL2 { get; protected set; }
        public bool HasCopyPermission { get; protected set; }
        public bool IsInitiallyChecked { get; protected set; }
        public bool IsJobBeingDownloaded { get; protected set; }

        /// <summary>
        /// A job not shown in the job tree.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Always returns the same settings instance, so callers change the job's settings in
        /// place.
        /// </summary>
        public JobSettings JobSettings
        {
            get { return m_jobSettings; }
        }

        /// <summary>
        /// Returns a read-only wrapper over the live list, so pages added later through AddPage
        /// also appear in a collection returned earlier.
        /// </summary>
        public ReadOnlyCollection<Page> JobPages
        {
            get { return m_pages.AsReadOnly(); }
        }

        protected void AddPage(Page page)
        {
            m_pages.Add(page);
        }

        /// <summary>
        /// After this the page list is empty, so a second call disposes nothing.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (Page page in m_pages)
            {
                page.Dispose();
            }
            m_pages.Clear();
        }

        #region Job Properties

        public abstract JobType Type { get; }
        public abstract bool IsReadyToPrint { get; }
        public abstract string JobTempDir { get; }
        public abstract bool RemoveTopBottomBlankAreas { get; }
        public abstract bool RemoveMarginBetweenPages { get; }
        public abstract bool AutoRotate { get; }
        public abstract bool CutterEnabled { get; }
        public abstract bool EconomodeEnabled { get; }
        public abstract bool MaxDetailEnabled { get; }
        public abstract bool ExtraPassesEnabled { get; }
        public abstract bool CropMarksEnabled { get; }
        public abstract float PaperWidth { get; }
        public abstract float PaperLength { get; }
        public abstract int Scale { get; }
        public abstract int NumOfCopies { get; }
        public abstract int Resolution { get; }
        public abstract string MediaID { get; }
        public abstract WrapperJob.MediaSourceType MediaSource { get; }
        public abstract WrapperJob.MarginLayoutType MarginLayout { get; }
        public abstract WrapperJob.OrientationType Orientation { get; }
        public abstract WrapperJob.PaletteSourceType PaletteSource { get; }
        public abstract WrapperJob.ColorSpaceType ColorSpace { get; }
        public abstract WrapperJob.ColorSpaceType EmulatedPrinter { get; }
        public abstract WrapperJob.RenderModeType RenderMode { get; }
        public abstract bool IsReverseOrder { get; }
        public abstract WrapperJob.MarginType Margin { get; }
        public abstract WrapperJob.PrintQualityType PrintQuality { get; }
        public abstract CBasicColorSliders BasicColorSliders { get; }
        public abstract CSpecificColorSliders SpecificColorSliders { get; }
        public abstract WrapperJob.OutputBinTypeW OutputBin { get; }
        public abstract WrapperJob.RenderIntentType RenderIntent { get; }
        public abstract bool InkedArea { get; }
        public abstract string AccountId { get; }
        public abstract WrapperJob.MarginType MarginSetting { get; }

        #endregion

        /// <summary>
        /// Takes the engine's analysis of the job file.
        /// </summary>
        public abstract void Update(WrapperJob wrapperJob);

        /// <summary>
        /// Hands the job file to the engine for analysis.
        /// </summary>
        public abstract void PreProcess();

        public abstract void ExecuteDownload();
        public abstract void ExecuteUpload(string packageName, string printerName, string userName);
        public abstract void ExecutePrint();

        protected void NotifyJobChanged()
        {
            // Copying the delegate first prevents a handler removed on another thread, between the
            // check and the call, from leaving a null to invoke.
            EventHandler<JobChangedEventArgs> handler = JobChanged;
            if (handler != null)
            {
                handler(this, new JobChangedEventArgs(this));
            }
        }

        /// <summary>
        /// The file is here: the job waits for the analyzer.
        /// </summary>
        protected void OnDownloaded()
        {
            State.OnDownloaded();
        }

        protected void OnDownloadError()
        {
            State.OnDownloadError();
        }

        protected void OnUploaded()
        {
            State.OnUploaded();
        }

        /// <summary>
        /// The engine's analysis has been taken (Update): the job is ready.
        /// </summary>
        public void OnAnalyzed()
        {
            // The state moves first, so JobAnalyzed handlers already see the analyzed state.
            State.OnAnalyzed();
            EventHandler handler = JobAnalyzed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
