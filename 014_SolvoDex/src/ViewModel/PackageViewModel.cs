/*
 * Wraps a model package for the UI and keeps an observable list of job view models in step with
 * the package's JobAdded and JobRemoved events. Those handlers post their work to the dispatcher
 * captured at construction, so the job list is only changed on that thread. Each change to the
 * list, or to a job's IsChecked, recomputes the three-state all-jobs checkbox, whether that
 * checkbox is enabled, and the first checked job. Setting AreAllJobsChecked pushes the value down
 * to the jobs that are not share-only. Disposing disposes every job view model and the package
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using TorleTec.Utils;
using SolvoDex.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// ViewModel for Packages
    /// </summary>
    public class PackageViewModel : ViewModelBase
    {
        #region members

        /// <summary>
        /// Model owned by this view model: OnDispose disposes it.
        /// </summary>
        readonly Model.Package m_package;
        private readonly ObservableCollection<JobViewModel> m_jobs;
        public PackageTreeViewModel m_packageTreeVM;
        private JobViewModel m_selectedJobVM;
        public MainWindowViewModel m_mainWindowVM;
        private bool m_isSelected = false;
        /// <summary>
        /// Dispatcher of the thread that built this object; the model job events post their work
        /// here.
        /// </summary>
        private readonly Dispatcher m_dispatcher;
        private bool allCheckedEnabled = false;
        /// <summary>
        /// Cached result of FindFirstJobChecked, refreshed only by RecalculateAreAllJobsSelected.
        /// </summary>
        private JobViewModel m_firstJobVMChecked = null;
        #endregion

        #region constructor

        public PackageViewModel(Model.Package package, PackageTreeViewModel packageTreeVM)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }

            m_dispatcher = Dispatcher.CurrentDispatcher;

            m_package = package;
            m_packageTreeVM = packageTreeVM;
            // packageTreeVM is dereferenced here, so a null tree view model fails with
            // NullReferenceException rather than the ArgumentNullException used for package.
            m_mainWindowVM = packageTreeVM.m_mainWindowVM;

            Package.JobAdded += new EventHandler<Model.JobChangedEventArgs>(m_package_JobAdded);
            Package.JobRemoved += new EventHandler<Model.JobChangedEventArgs>(m_package_JobRemoved);
            
            m_jobs = new ObservableCollection<JobViewModel>();  
            // Attached before the initial jobs are added, so every add in the loop below
            // recomputes the checkbox state.
            m_jobs.CollectionChanged += new NotifyCollectionChangedEventHandler(Jobs_CollectionChanged);
   
            foreach (var job in package.Jobs)
            {
                CreateJobViewModel(job);
            }

            this.DisplayName = this.Package.PackageName;
        }

        void Jobs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RecalculateAreAllJobsSelected();
        }

        private void CreateJobViewModel(Model.Job job)
        {
            // Invisible jobs get no view model, so FindJobViewModel returns null for them and
            // RemoveJobViewModel ignores them.
            if (!job.IsVisible)  
            {
                return;
            }

            JobViewModel jobVM = new JobViewModel(job, this);
            jobVM.IsChecked = job.IsInitiallyChecked;
            // The check policy depends on whether the current printer is remote.
            jobVM.ApplyFullJobCheckOnlyPolicy(m_packageTreeVM.m_mainWindowVM.IsCurrentPrinterRemote());

            // Adding raises CollectionChanged, so the checkbox state is recomputed with this job's
            // initial IsChecked before its PropertyChanged handler is attached.
            Jobs.Add(jobVM); 
             
            jobVM.PropertyChanged += new PropertyChangedEventHandler(jobVM_PropertyChanged);

            OnPropertyChanged("Jobs");
        }

        void m_package_JobAdded(object sender, Model.JobChangedEventArgs e)
        {
            // BeginInvoke only queues the work, so the model event returns before the view model
            // exists.
            m_dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new System.Threading.ThreadStart(() =>
                {
                    CreateJobViewModel(e.Job);
                }));
        }

        void m_package_JobRemoved(object sender, Model.JobChangedEventArgs e)
        {
            m_dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new System.Threading.ThreadStart(() =>
                {
                    RemoveJobViewModel(e.Job);
                }));  
        }

        private void RemoveJobViewModel(Model.Job job)
        {
            JobViewModel jobVM = FindJobViewModel(job.JobID);
            if (jobVM == null)
            {
                return;
            }

            // Removing raises CollectionChanged, so the checkbox state is recomputed without this
            // job.
            bool removed = m_jobs.Remove(jobVM);
            // A new delegate for the same method and target compares equal, so this detaches the
            // handler added in CreateJobViewModel.
            jobVM.PropertyChanged -= new PropertyChangedEventHandler(jobVM_PropertyChanged);

            OnPropertyChanged("Jobs");
            jobVM.Dispose();
            GC.SuppressFinalize(jobVM);
        }
 
        #endregion

        #region custom ViewModel properties
        
        public Model.Package Package
        {
            get { return m_package; }
        } 

        public ObservableCollection<JobViewModel> Jobs
        {
            get
            {
                return m_jobs;
            }
        }

        public string PackageName
        {
            get { return Package.PackageName; }
            set
            {
                Package.PackageName = value;
                OnPropertyChanged("PackageName");
            }
        }

        public string CreationTime
        {
            get { return Package.CreationTime; }
            set
            {
                Package.CreationTime = value;
                OnPropertyChanged("CreationTime");
            }
        }

        public PageViewModel SelectedPage
        {
            get
            {
                if (m_selectedJobVM == null)
                {
                    return null;
                }
                return m_selectedJobVM.m_currentPageVM;
            }
            set
            {
                // The value is ignored; the setter only raises the notification so bindings read
                // the getter again.
                OnPropertyChanged("SelectedPage");
            }
        }

        /// <summary>
        /// Gets or sets a boolean indicating whether the all-jobs-checkbox is enabled
        /// </summary>
        public bool AllCheckedEnabled
        {
            get 
            {   
                return allCheckedEnabled; 
            }
            set 
            {
                if (allCheckedEnabled != value)
                {
                    allCheckedEnabled = value;
                    OnPropertyChanged("AllCheckedEnabled");
                }
            }
        }

        /// <summary>
        /// Returns the first selected JobViewModel, null otherwise
        /// </summary>
        public JobViewModel FirstJobChecked
        {
            get
            {
                return m_firstJobVMChecked;
            }
            private set
            {
                if (value != m_firstJobVMChecked)
                {
                    m_firstJobVMChecked = value;
                    OnPropertyChanged("FirstJobChecked");
                }
            }
        }

        /// <summary>
        /// Share-only jobs are left out of the count. For example, jobs checked true and false plus
        /// one share-only job give the list [true, false], which ThreeStateListCheckableCalc
        /// reduces. If every job is share-only, the list is empty: the checkbox is disabled and
        /// FirstJobChecked becomes null, while areAllJobsChecked keeps the value computed from the
        /// empty list.
        /// </summary>
        public void RecalculateAreAllJobsSelected()
        {
            JobViewModel firstJobVMSelected = null;
            if (Jobs.Count > 0)
            {
                IEnumerable<bool?> checkedJobs = Jobs.Where(x => !x.IsOnlyForShare).Select(x => x.IsChecked).ToArray();
                areAllJobsChecked = CollectionUtils.ThreeStateListCheckableCalc(checkedJobs);
                if (checkedJobs.Count() > 0)
                {
                    AllCheckedEnabled = true;
                    firstJobVMSelected = FindFirstJobChecked();
                }
                else
                {
                    AllCheckedEnabled = false;
                }
            }
            else 
            {
                AllCheckedEnabled = false;
                areAllJobsChecked = false;
            }
            OnPropertyChanged("AreAllJobsChecked");
            this.FirstJobChecked = firstJobVMSelected;
        }

        private JobViewModel FindFirstJobChecked()
        {
            JobViewModel result = null;
            foreach (JobViewModel jobVM in Jobs)
            {
                // The match rule uses the job's analysis flag and its page checks, not the job's
                // own IsChecked.
                if (jobVM.Job.IsJobAnalyzed && jobVM.IsSomePageChecked)
                {
                    result = jobVM;
                    break;
                }
            }
            return result;
        }

        private bool? areAllJobsChecked = false;
        public bool? AreAllJobsChecked
        {
            get
            {
                return areAllJobsChecked;
            }
            // With null no job is touched. With a bool each non-share job is set to it, and the
            // stored value is then overwritten with that bool, whatever the per-job recalculations
            // produced.
            set
            {
                if (value.HasValue)
                {
                    bool allChecksChecked = value.Value;
                    foreach (var jobVM in this.Jobs)
                    {
                        if (!jobVM.IsOnlyForShare)
                        {
                            jobVM.IsChecked = allChecksChecked;
                        }
                    }
                    areAllJobsChecked = allChecksChecked;
                }
                else
                {
                    areAllJobsChecked = (bool?)null;
                }
                OnPropertyChanged("AreAllJobsChecked");
            }
        }
        #endregion

        #region methods
        
        /// <summary>
        /// Only deselects and deletes from the model; the view model leaves Jobs only through the
        /// JobRemoved handler, after the dispatcher runs it.
        /// </summary>
        public void RemoveJob(Model.Job job)
        {
            if (job == null)
            {
                throw new ArgumentNullException("job");
            }

            JobViewModel jobVM = FindJobViewModel(job.JobID);
            if (jobVM != null)
            {
                if (jobVM.IsSelected)
                {
                    jobVM.IsSelected = false;
                }
                Package.DeleteJob(job);
            }
        }

        public JobViewModel FindJobViewModel(int jobID)
        {
            // Returns null when no job has the ID. SingleOrDefault throws
            // InvalidOperationException if two view models share the ID.
            return Jobs.Where(x => x.Job.JobID == jobID).SingleOrDefault();
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value != m_isSelected)
                {
                    m_isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Job view models are disposed before the package they belong to.
        /// </summary>
        protected override void OnDispose()
        {
            m_jobs.CollectionChanged -= new NotifyCollectionChangedEventHandler(Jobs_CollectionChanged); 

            foreach (var jobVM in m_jobs)
            {
                jobVM.Dispose();
                GC.SuppressFinalize(jobVM);
            }
            m_package.Dispose();
            GC.SuppressFinalize(m_package);

            base.OnDispose();
        }
        #endregion

        #region eventhandling

        private void jobVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A check change on any job recomputes the package-level checkbox and the first
            // checked job.
            if (e.PropertyName == "IsChecked")
            {
                RecalculateAreAllJobsSelected();
            }
            else if (e.PropertyName == "PagesForTreeview")
            {
                MultiSelectionSettingsViewModel multiSelectionSettings = m_packageTreeVM.m_mainWindowVM.MultiSelectionSettings;

                if (sender is JobViewModel)
                {
                    JobViewModel changedVM = sender as JobViewModel;
                    // When the multi-selection settings apply to all, the changed job's pages get
                    // them first. Every item is then refreshed in either case.
                    if (multiSelectionSettings.ApplyToAll)
                    {
                        multiSelectionSettings.ApplyMultiSelectionSettingsToItems(changedVM.JobPages);
                    }
                    multiSelectionSettings.UpdateAllItems();
                }
            }
        }

        #endregion
    }
}
