using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// Class for event data when a job is added or removed from the repository
    /// </summary>
    public class JobChangedEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="job">Job added or removed from the repository</param>
        public JobChangedEventArgs(Job job)
        {
            Job = job;
        }
        #endregion

        /// <summary>
        /// Job added or removed from the repository
        /// </summary>
        public Job Job {get; private set;}
    }

    /// <summary>
    /// Class used to represent a helero package-
    /// mantains the list of jobs objects and other proterties of the package
    /// </summary>
    public class Package: IDisposable
    {
        #region Constructor
        /// <summary>
        /// Constructor of the class that receives the package name, its creation time
        /// and the repository holding the jobs of the package.
        /// </summary>
        /// <param name="packageName">name of the package</param>
        /// <param name="creationTime">creation time of the package</param>
        /// <param name="jobRepository">repository with the jobs of the package</param>
        public Package(string packageName, string creationTime, JobRepository jobRepository)
        {
            PackageName = packageName;
            CreationTime = creationTime;

            m_jobRepository = jobRepository;
            // The package forwards repository events as its own, so subscribers see the package as
            // sender rather than the repository.
            m_jobRepository.JobAdded += JobAddedToRepository;
            m_jobRepository.JobRemoved += JobRemovedFromRepository;
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Event when a new job is added to the package
        /// </summary>
        public event EventHandler<JobChangedEventArgs> JobAdded;

        /// <summary>
        /// Event when a job is removed from the package
        /// </summary>
        public event EventHandler<JobChangedEventArgs> JobRemoved;
        #endregion

        #region Properties

        /// <summary>
        /// Property for accessing the Name of the Heleni Package
        /// </summary>
        public string PackageName { get;  set; }

        /// <summary>
        /// Property for accessing the Creation date of the Heleni Package in String format.
        /// </summary>
        public string CreationTime { get; set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Dispose method: stop watching for file changes in all jobs
        /// </summary>
        public void Dispose()
        {
            // Disposing the package disposes the shared repository too; a repository passed to a
            // second package must not be used after this call.
            m_jobRepository.Dispose();
        }

        /// <summary>
        /// Jobs owned by the package
        /// </summary>
        public JobRepository JobRepository { get { return m_jobRepository; } }

        /// <summary>
        /// Method for searching whether a job with the ID specified by the parameter os owned by the package.
        /// </summary>
        /// <param name="jobID">The ID of the job to find</param>
        /// <returns>The job owned by the package searched by ID. Null if not present in the repository.</returns>
        public Job FindJob(int jobID)
        {
            return m_jobRepository.FindJob(jobID);
        }

        /// <summary>
        /// Delete a job from the package
        /// </summary>
        /// <param name="job">job to delete</param>
        public void DeleteJob(Job job)
        {
            m_jobRepository.DeleteJob(job);
        }

        /// <summary>
        /// List of jobs owned by the package, from a repository
        /// </summary>
        public ReadOnlyCollection<Job> Jobs
        {
            get
            {
                return m_jobRepository.Jobs;
            }
        }

        #endregion
        #region Private Event Handlers
        /// <summary>
        /// Handler for new job added to repository
        /// </summary>
        /// <param name="sender">JobRepository which generated de event</param>
        /// <param name="e">JobChangedEventArgs: the new job added to the repository</param>
        private void JobAddedToRepository(object sender, JobChangedEventArgs e)
        {
            // Copy-free null check: with no subscribers the forwarded event is simply dropped.
            if (JobAdded != null)
            {
                JobAdded(this, e);
            }
        }

        /// <summary>
        /// Handler for new job removed from repository
        /// </summary>
        /// <param name="sender">JobRepository which generated de event</param>
        /// <param name="e">JobChangedEventArgs: the job removed from the repository</param>
        private void JobRemovedFromRepository(object sender, JobChangedEventArgs e)
        {
            if (JobRemoved != null)
            {
                JobRemoved(this, e);
            }
        }
        #endregion

        #region Private Members
        readonly JobRepository m_jobRepository;
        #endregion
    }
}
