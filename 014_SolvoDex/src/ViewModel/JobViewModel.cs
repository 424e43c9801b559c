/*
 * Wraps one Job for the WPF tree and print screens and keeps a list of page view models in step
 * with the job's pages. The constructor lists a plain placeholder page and then calls
 * LoadJobDetails, which derives flags from the job type and, once the job reports pages, replaces
 * the placeholder with checkable pages. Check state runs both ways: setting the job's IsChecked
 * pushes the value to every checkable page, and each page's IsChecked change is folded back into a
 * three-state job value. The job's JobChanged event reloads details and pages, while JobAnalyzed
 * only raises notifications and marks loading as complete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SolvoDex.Model;
using SolvoDex.Utils;
using TorleTec.Utils;


namespace SolvoDex.ViewModel
{
    /// <summary>
    /// One node of the package tree; the owning PackageViewModel supplies the MainWindowViewModel
    /// that every page view model here shares.
    /// </summary>
    public class JobViewModel : ViewModelBase
    {
        /// <summary>
        /// Dispatcher of the thread that built this view model.
        /// </summary>
        private readonly Dispatcher m_dispatcher;

        private Job m_job;
        private ObservableCollection<PageViewModel> m_pages = new ObservableCollection<PageViewModel>();
        private PackageViewModel m_packageVM;
        public MainWindowViewModel m_mainWindowVM;
        private bool m_isCurrent;
        private bool m_isSelectedInTreeView;
        private bool m_isExpanded;
        /// <summary>
        /// Three-state job check: true or false when all pages agree, null for a mixed selection.
        /// </summary>
        private bool? m_isChecked;
        private bool m_isTaskCompleted;
        private bool m_loadCompleted;
        private bool m_isOnlyForShare;        

        public bool IsFilePreviewSupported { get; private set; }

        private bool m_isThirdPartyHPGL2;
        private bool m_isNonAnalyzableHPGL2;
        /// <summary>
        /// Page last reported as selected; it is cleared only when that same page reports
        /// deselection.
        /// </summary>
        public PageViewModel m_currentPageVM;
        private int m_currentProgress;

        private bool m_isFileNotSupported;
        private bool m_isSomePageSizeNotSupported;
        private bool m_areSomeFileSettingsNotSupported;

        /// <summary>
        /// State used for temporal UI disabling when a validation policy is enabled
        /// </summary>
        private bool m_applyFullJobCheckOnlyPolicy;

        /// <summary>
        /// Steps run in order: event hooks, placeholder page, settings wrapper, config flag, then
        /// LoadJobDetails, which needs m_mainWindowVM and JobSettings already set.
        /// </summary>
        public JobViewModel(Job job, PackageViewModel packageVM)
        {
            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_job = job;
            m_job.JobChanged += m_job_JobChanged;
            m_job.JobAnalyzed += m_job_JobAnalyzed;
            m_packageVM = packageVM;

            // Reached through the package's tree view model, so packageVM and that chain must be
            // non-null here.
            m_mainWindowVM = m_packageVM.m_packageTreeVM.m_mainWindowVM;
            // The placeholder keeps JobPages non-empty before analysis; it is a plain
            // PageViewModel, so AreThereCheckablePageViewModels reports false until LoadPages
            // replaces it.
            AddNewPage(new PageViewModel(m_mainWindowVM));

            JobSettings =
                new JobSettingsViewModel(job.JobSettings, m_packageVM.m_packageTreeVM.m_mainWindowVM);

            //read if preview is enabled from the config
            IsFilePreviewSupported = ConfigMgr.Instance.ReadBool("/Config/Features/FilePreview/Supported");

            // Defaults to true; ApplyFullJobCheckOnlyPolicy only reads this once its policy flag
            // is already set.
            JobAllowsSettingsPerPage = true;
            
            m_loadCompleted = false;
            // Starts at 1, so the first CurrentProgress value that moves it by more than 20 (or
            // equals 100) is the first one published.
            m_currentProgress = 1;
            IsExpanded = true;

            LoadJobDetails();
        }

#pragma warning disable 1591
        ~JobViewModel()
        {
            
        }
#pragma warning restore 1591

        protected override void OnDispose()
        {
            // Unhooks every page from this object before each is disposed, then releases the job
            // and its settings this view model owns.
            m_job.JobChanged -= m_job_JobChanged;
            foreach (PageViewModel pageVM in JobPages)
            {
                pageVM.PropertyChanged -= pageVM_PropertyChanged;
                pageVM.Dispose();
                GC.SuppressFinalize(pageVM);
            }
            JobPages.Clear();
            Job.Dispose();
            GC.SuppressFinalize(Job);
            JobSettings.Dispose();
            m_packageVM = null;
        }

        /// <summary>
        /// Does not rebuild the pages; it only tells bindings to re-read JobPages and
        /// LoadCompleted.
        /// </summary>
        void m_job_JobAnalyzed(object sender, EventArgs e)
        {
            //reload pages
            OnPropertyChanged("JobPages"); //before the next line to update IsChecked immediately (otherwise Preview button doesn't respect user's Custom selection.
            // The field is written directly, so the setter's equality check is bypassed and the
            // notification always follows.
            m_loadCompleted = true;
            OnPropertyChanged("LoadCompleted");
        }

        /// <summary>
        /// Every job change triggers a full reload of details and pages, not a partial update.
        /// </summary>
        void m_job_JobChanged(object sender, JobChangedEventArgs e)
        {
            UpdateJobDetails();
        }

        /// <summary>
        /// Pages are rebuilt first so that the PagesForTreeview notification reflects the new
        /// count.
        /// </summary>
        private void UpdateJobDetails()
        {
            LoadJobDetails();
            OnPropertyChanged("JobName");
            OnPropertyChanged("Path");
            OnPropertyChanged("Thumbnail");
            OnPropertyChanged("PagesForTreeview");
        }

        /// <summary>
        /// With no pages reported yet, the current list (the constructor's placeholder) is kept as
        /// is.
        /// </summary>
        private void LoadPages()
        {
            if (m_job.JobPages == null || m_job.JobPages.Count == 0) return;

            DeletePreviousPages();

            // Pages are numbered from 1 in the job's order, e.g. a three-page job gets 1, 2, 3.
            int iPgNum = 1;
            foreach (Page page in m_job.JobPages)
            {
                CheckablePageViewModel pageVM = new CheckablePageViewModel(page, iPgNum++, m_job.JobID, m_mainWindowVM);
                // A new page takes the job's check (a job checked while it was analysed).
                pageVM.IsChecked = m_isChecked == true;

                // Set base size
                if (m_mainWindowVM.CurrentPrinter != null)
                {
                    // Without a current printer the page keeps its default paper source.
                    pageVM.PageSettings.PaperSource = m_mainWindowVM.CurrentPrinter.CurrentPaper;
                }
                // The page's reported width and height become the file size, which is also the
                // base size and the default print size.
                pageVM.PageSettings.FilePrintSize.SizeMM = new Size(page.Size.cx, page.Size.cy);
                pageVM.PageSettings.BasePrintSize = pageVM.PageSettings.FilePrintSize;

                // Set print size
                pageVM.PageSettings.PrintSize = pageVM.PageSettings.BasePrintSize;
                // A requested fit-to-roll mode overrides the base size; any other requested value
                // leaves PrintSize at the base size.
                if (m_job.JobSettings.RequestedDefaultPrintSize == PrintSize.EType.FIT_TO_ROLL)
                {
                    pageVM.PageSettings.PrintSize = pageVM.PageSettings.FitToRollPrintSize;
                }
                else if (m_job.JobSettings.RequestedDefaultPrintSize == PrintSize.EType.FIT_TO_ROLL_H)
                {
                    pageVM.PageSettings.PrintSize = pageVM.PageSettings.FitToRollHPrintSize;
                }
                else if (m_job.JobSettings.RequestedDefaultPrintSize == PrintSize.EType.FIT_TO_ROLL_V)
                {
                    pageVM.PageSettings.PrintSize = pageVM.PageSettings.FitToRollVPrintSize;
                }

                // Set callbacks
                pageVM.PropertyChanged += pageVM_PropertyChanged;
                // Copies changes on any page trigger the job-wide collate check in
                // PageSettings_PropertyChanged.
                pageVM.PageSettings.PropertyChanged += PageSettings_PropertyChanged;

                // Uses the stored policy flag, so a policy enabled before the pages existed still
                // disables each new page.
                ApplyFullJobCheckOnlyPolicyToPage(pageVM, m_applyFullJobCheckOnlyPolicy);

                AddNewPage(pageVM);
            }
        }

        /// <summary>
        /// The back-reference is set before the add, so anything reacting to the collection change
        /// already sees this job.
        /// </summary>
        private void AddNewPage(PageViewModel pageVM)
        {
            pageVM.JobViewModel = this;
            JobPages.Add(pageVM);
        }

        private void DeletePreviousPages()
        {
            // Pages are removed one at a time from the front and disposed as they go.
            while (0 < m_pages.Count)
            {
                PageViewModel pageVM = m_pages[0];
                m_pages.Remove(pageVM);
                pageVM.Dispose();
                GC.SuppressFinalize(pageVM);
            }
            // m_pages now points to a new instance, so a binding still holding the old collection
            // only sees the new pages after a JobPages notification.
            m_pages = new ObservableCollection<PageViewModel>();
        }


        /// <summary>
        /// Update check all with what is summed up from the pages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Scans all pages on each Copies change; e.g. copies 1, 2, 1 leave settings alone, and
            // setting the 2 back to 1 turns Collate and reverse order off. An empty page list
            // counts as all ones.
            if (e.PropertyName == "Copies")
            {
                bool isAllCopiesEqualToOne = true;
                foreach (PageViewModel page in m_pages)
                {
                    if (page.PageSettings.Copies != 1)
                    {
                        isAllCopiesEqualToOne = false;
                        break;
                    }
                }
                if (isAllCopiesEqualToOne)
                {
                    JobSettings.Collate = false;
                    JobSettings.IsReverseOrderFromUI = false;
                }
            }
        }

        /// <summary>
        /// Determine if a conversion of settings is needed when a page gets checked/unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // After the job's value is recomputed, clipping is re-evaluated and the size warning
            // is set to whatever IsCurrentSizeTooBig reports, so it can also be cleared here.
            if (e.PropertyName == "IsChecked")
            {
                RecalculateIsChecked();
                m_mainWindowVM.ReevaluateClipping();
                if (IsCurrentSizeTooBig())
                {
                    IsSomePageSizeNotSupported = true;
                }
                else
                {
                    IsSomePageSizeNotSupported = false;
                }
            }
            else if (e.PropertyName == "IsSelected")
            {
                // Events from anything that is not a PageViewModel are ignored.
                PageViewModel pageVM = sender as PageViewModel;
                if (pageVM == null) return;
                if (pageVM.IsSelected)
                {
                    m_currentPageVM = pageVM;
                }
                else
                {
                    // Deselecting a page other than the current one leaves m_currentPageVM
                    // unchanged.
                    if (m_currentPageVM == pageVM)
                    {
                        m_currentPageVM = null;
                    }
                }

                // Both notifications go out for selection and deselection alike.
                OnPropertyChanged("Thumbnail");
                OnPropertyChanged("JobPages");
            }
            else if (e.PropertyName == "IsPageTooBig")
            {
                // Recomputes the size warning over all checked pages, not just the sender.
                PageViewModel pageVM = sender as PageViewModel;
                if (pageVM == null) return;
                if (IsCurrentSizeTooBig())
                {
                    IsSomePageSizeNotSupported = true;
                }
                else
                {
                    IsSomePageSizeNotSupported = false;
                }
            }
        }

        /// <summary>
        /// Job Name shown in the UI
        /// If Job hasn't been analyzed then prepend text saying that we are waiting
        /// for the particular job
        /// </summary>
        public string JobName
        {
            get
            {
                // Until analysis the name carries the localized "litWaitingFor" text and a space
                // in front of it.
                if (m_job.IsJobAnalyzed)
                    return m_job.JobName;
                else
                    return Constants.getLiteralString("litWaitingFor") + " " + m_job.JobName;
            }
        }

        /// <summary>
        /// The returned instance changes whenever LoadPages rebuilds the list.
        /// </summary>
        public ObservableCollection<PageViewModel> JobPages
        {
            get
            {
                return m_pages;
            }
        }

        public string Path
        {
            get
            {
                return m_job.Path;
            }
        }

        public string Thumbnail
        {
            get
            {
                return m_job.Thumbnail;
            }
        }

        public string InvokingApplication
        {
            get
            {
                return m_job.InvokingApplication;
            }
        }

        public Job Job
        {
            get
            {
                return m_job;
            }
        }

        public bool IsFileNotSupported
        {
            get
            {
                return m_isFileNotSupported;
            }
            set
            {
                // Repeated writes of the same value do nothing, including the package
                // recalculation.
                if (m_isFileNotSupported == value)
                {
                    return;
                }

                m_isFileNotSupported = value;
                // A file marked unsupported is unchecked, which also pushes false to its checkable
                // pages through the IsChecked setter.
                if (value)
                {
                    IsChecked = false;
                }

                // Runs for both true and false, so the package's all-jobs-selected state follows
                // the change.
                m_packageVM.RecalculateAreAllJobsSelected();
                OnPropertyChanged("IsFileNotSupported");
            }
        }

        public bool IsSomePageSizeNotSupported
        {
            get
            {
                return m_isSomePageSizeNotSupported;
            }
            set
            {
                if (m_isSomePageSizeNotSupported != value)
                {
                    m_isSomePageSizeNotSupported = value;
                    OnPropertyChanged("IsSomePageSizeNotSupported");
                }
            }
        }

        public bool AreSomeFileSettingsNotSupported
        {
            get
            {
                return m_areSomeFileSettingsNotSupported;
            }
            set
            {
                if (m_areSomeFileSettingsNotSupported != value)
                {
                    m_areSomeFileSettingsNotSupported = value;
                    OnPropertyChanged("AreSomeFileSettingsNotSupported");
                }
            }
        }

        public bool IsOnlyForShare
        {
            get
            {
                return m_isOnlyForShare;
            }
            private set
            {
                // Writes the same way as the other flags: equal values are ignored and only real
                // changes notify.
                if (value == m_isOnlyForShare)
                {
                    return;
                }

                m_isOnlyForShare = value;
                OnPropertyChanged("IsOnlyForShare");
            }
        }

        public bool IsThirdPartyHPGL2
        {
            get
            {
                return m_isThirdPartyHPGL2;
            }
            private set
            {
                if (value == m_isThirdPartyHPGL2)
                {
                    return;
                }

                m_isThirdPartyHPGL2 = value;
                OnPropertyChanged("IsThirdPartyHPGL2");
            }
        }

        public bool IsNonAnalyzableHPGL2
        {
            get
            {
                return m_isNonAnalyzableHPGL2;
            }
            private set
            {
                if (value == m_isNonAnalyzableHPGL2)
                {
                    return;
                }

                m_isNonAnalyzableHPGL2 = value;
                OnPropertyChanged("IsNonAnalyzableHPGL2");
            }
        }

        public bool IsCurrent
        {
            get
            {
                return m_isCurrent;
            }
            set
            {
                if (value == m_isCurrent)
                {
                    return;
                }

                m_isCurrent = value;
                OnPropertyChanged("IsCurrent");
            }
        }

        public bool LoadCompleted
        {
            get
            {
                return m_loadCompleted;
            }
            set
            {
                if (value == m_loadCompleted)
                {
                    return;
                }

                m_loadCompleted = value;
                OnPropertyChanged("LoadCompleted");
            }
        }

        public ObservableCollection<PageViewModel> PagesForTreeview
        {
            get
            {
                // Only return pages when they are different than 1, to display them in preview
                if (JobPages.Count > 1)
                {
                    return JobPages;
                }
                else
                {
                    return null;
                }
            }
        }

        public ObservableCollection<PageViewModel> PagesForPrint
        {
            get
            {
                // Only return pages when they are 1 or greater than 1, to display them in preview
                if (JobPages.Count > 0)
                {
                    return JobPages;
                }
                else
                {
                    return null;
                }
            }
        }

        public MainWindowViewModel MainWindowVm
        {
            get
            {
                return m_mainWindowVM;
            }
        }

        public bool CompletedTask
        {
            get
            {
                return m_isTaskCompleted;
            }
            set
            {
                if (value == m_isTaskCompleted)
                {
                    return;
                }

                m_isTaskCompleted = value;
                OnPropertyChanged("CompletedTask");
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_isSelectedInTreeView;
            }
            set
            {
                if (value != m_isSelectedInTreeView)
                {
                    m_isSelectedInTreeView = value;
                    OnPropertyChanged("IsSelected");
                    // Selecting the node in the tree also makes the job current, and deselecting
                    // it clears that, after IsSelected itself has notified.
                    IsCurrent = value;
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return m_isExpanded;
            }
            set
            {
                if (value != m_isExpanded)
                {
                    m_isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }
        /// <summary>
        /// Reads every page's current check, including a placeholder's, and combines them through
        /// the shared three-state helper.
        /// </summary>
        private void RecalculateIsChecked()
        {
            bool? isChecked = CollectionUtils.ThreeStateListCheckableCalc(JobPages.Select(x => (bool?)x.IsChecked).ToArray());
            
            // What we do is just set the m_isChecked instead of the IsChecked, so as to not evaluate all children again recursively
            m_isChecked = isChecked;
            // Writing the field, not the property, keeps the setter from pushing the result back
            // down to every page.
            OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Sets the current policy settings in all pages contained in the job.
        /// 
        /// When a policy is applied, only full job printing is enabled, avoiding any granularity when printing specific pages.
        /// </summary>
        public void ApplyFullJobCheckOnlyPolicy(bool isPolicyEnabled)
        {
            // Once the policy is on, a job with JobAllowsSettingsPerPage false ignores any further
            // call, including one that would turn the policy off.
            if (m_applyFullJobCheckOnlyPolicy && !JobAllowsSettingsPerPage)
            {
                return;
            }

            if (m_applyFullJobCheckOnlyPolicy == isPolicyEnabled)
            {
                return;
            }
            // The flag is stored before the page check, so a job still showing its placeholder
            // gets the policy later from LoadPages.
            m_applyFullJobCheckOnlyPolicy = isPolicyEnabled;
            if (!AreThereCheckablePageViewModels())
            {
                return;
            }

            // A mixed (null) selection collapses to unchecked; e.g. two of three pages checked
            // becomes all three unchecked, since full-job printing allows no partial choice.
            bool isFullCheck = IsChecked ?? false;
            IsChecked = isFullCheck;
            foreach (var pageVM in JobPages)
            {
                ApplyFullJobCheckOnlyPolicyToPage(pageVM, isPolicyEnabled);
            }
        }
    
        /// <summary>
        /// Disables a checkable page's check box while the policy is on and re-enables it when it
        /// is off; other page types are only traced.
        /// </summary>
        private static void ApplyFullJobCheckOnlyPolicyToPage(PageViewModel pageVM, bool isPolicyEnabled)
        {
            CheckablePageViewModel checkablePageVM = pageVM as CheckablePageViewModel;
            if (checkablePageVM != null)
            {
                checkablePageVM.IsEnabled = !isPolicyEnabled;
            }
            else
            {
                Trace.WriteLine("Received a PageViewModel when expecting a CheckablePageViewModel");
            }
        }       

        public bool? IsChecked
        {
            get
            {
                return m_isChecked;
            }
            set
            {
                // A null value only records the mixed state and never touches the pages.
                if (value.HasValue)
                {
                    // Check if it's clicked changes truly...
                    if (value != m_isChecked)
                    {
                        // Only a real change is pushed to every checkable page and clears
                        // CompletedTask.
                        bool val = (bool)value;
                        m_isChecked = val;
                        if (AreThereCheckablePageViewModels())
                        {
                            foreach (PageViewModel page in JobPages)
                            {
                                page.IsChecked = val;
                            }
                        }
                        CompletedTask = false;
                        OnPropertyChanged("IsChecked");
                    }
                    // Runs even when the value did not change; it can set the size warning but
                    // never clears it.
                    if (IsCurrentSizeTooBig())
                    {
                        IsSomePageSizeNotSupported = true;
                    }
                }
                else
                {
                    m_isChecked = null;
                    OnPropertyChanged("IsChecked");
                }
                // Clipping is re-evaluated on every write, null included.
                m_mainWindowVM.ReevaluateClipping();
            }
        }

        private bool AreThereCheckablePageViewModels()
        {
            // Only the first page's exact type is checked, so a lone placeholder makes this false.
            return JobPages != null && JobPages.Count > 0 && JobPages[0].GetType() == typeof(CheckablePageViewModel);
        }

        public bool IsSomePageChecked
        {
            get
            {
                // A fully checked job answers at once; otherwise pages are scanned and the first
                // checked one gives true.
                if (IsJobFullyChecked)
                {
                    return true;
                }
                
                bool isSomePageChecked = false;
                // PagesForPrint is null only for an empty list, which yields false.
                if (PagesForPrint != null)
                {
                    foreach (PageViewModel page in PagesForPrint)
                    {
                        if (page.IsChecked)
                        {
                            isSomePageChecked = true;
                            break;
                        }
                    }
                }
                return isSomePageChecked;
            }
        }

        public bool IsJobFullyChecked
        {
            get
            {
                // A mixed (null) state counts as not fully checked.
                return IsChecked ?? false;
            }
        }

        public bool IsClipped { get; set; }

        /// <summary>
        /// Property that returns the job options from its JobSettings model
        /// </summary>
        public JobSettingsViewModel JobSettings { get; set; }

        /// <summary>
        /// Value used to disable/enable all the job UI controls in terms of checking/unchecking pages.
        /// </summary>
        public bool JobAllowsSettingsPerPage { get; set; }

        public int CurrentProgress
        {
            get
            {
                return m_currentProgress;
            }
            set
            {
                // Small steps are dropped to limit notifications; e.g. from 1, setting 15
                // (difference 14) is ignored, 30 (difference 29) is stored, and 100 is always
                // stored.
                if (Math.Abs(value - m_currentProgress) > 20 || value == 100)
                {
                    m_currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }

            }
        }

        public bool AreCheckableJobPages
        {
            get
            {
                // Reflects only whether the application was started from the web, not anything
                // about this job.
                return MainWindowVm.IsAppStartedFromWeb;
            }
        }

        /// <summary>
        /// Flags/sets up a job as not selected and completed
        /// </summary>
        public void PendingPrintFinished()
        {
            //we only support 1 final print so no need to wait for the others
            IsChecked = false;
            // Written after the IsChecked change, because that setter clears CompletedTask;
            // writing the field raises no CompletedTask notification.
            m_isTaskCompleted = true;
        }

        /// <summary>
        /// Checks if the size of the current job page is too big to be printed on the current printer
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentSizeTooBig()
        {
            // Only DWF and PDF jobs are checked; every other type reports false.
            if (m_job.Type != Job.JobType.JobType_DWF &&
                    m_job.Type != Job.JobType.JobType_PDF)
            {
                return false;
            }

            PrinterViewModel currentPrinter = m_mainWindowVM.CurrentPrinter;
            // With no printer chosen nothing is reported as too big.
            if (currentPrinter == null)
            {
                return false;
            }
            foreach (PageViewModel pageVM in JobPages)
            {
                // Only checked pages count; a too-big page that is unchecked does not set the
                // warning.
                if (pageVM.IsChecked &&
                    pageVM.IsPageTooBig)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// loads job related details into the objects
        /// </summary>
        private void LoadJobDetails()
        {
            // An unsupported job type can only be shared, which later marks the file unsupported
            // and unchecks it.
            IsOnlyForShare = (m_job.Type == Job.JobType.JobType_NOTSUPPORTED);

            // The config-based preview flag is only ever turned off here, never back on, so a
            // later reload of another type keeps it off.
            if (IsOnlyForShare)
            {
                IsFilePreviewSupported = false;
            }
            else if (m_job.Type == Job.JobType.JobType_DWF || m_job.Type == Job.JobType.JobType_PDF)
            {
                //Do not display 2d preview on DWF and PDF, instead display thumbnail if there is more than one page.
                IsFilePreviewSupported = false; // default behavior
            }

            // Copied from the job on each load; either one later marks some file settings as
            // unsupported.
            IsThirdPartyHPGL2 = m_job.IsThirdPartyHPGL2;
            IsNonAnalyzableHPGL2 = m_job.IsNonAnalyzableHPGL2;
            IsClipped = false;
            LoadPages();
            // Runs after LoadPages so the three-state value reflects the new pages; while only the
            // placeholder is listed, the job keeps its check.
            if (AreThereCheckablePageViewModels())
            {
                // Skipped while only the placeholder is listed.
                RecalculateIsChecked();
            }

            // Update checked and button states if needed
            if (IsOnlyForShare)
            {
                IsFileNotSupported = true;
                // Returning here skips the HPGL2 and size checks for share-only jobs.
                return;
            }

            if (IsThirdPartyHPGL2 || IsNonAnalyzableHPGL2)
            {
                // Both flags here only turn warnings on; clearing them is left to their setters.
                AreSomeFileSettingsNotSupported = true;
            }

            // Check if current file size if too big
            if (IsCurrentSizeTooBig())
            {
                IsSomePageSizeNotSupported = true;
            }

        }
    }
}
