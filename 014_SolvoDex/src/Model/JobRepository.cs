using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// The jobs of a package. A file added becomes a job that is fetched, then analysed by the
    /// engine; the engine's result updates the job, which is then ready.
    /// </summary>
    public class JobRepository : IDisposable
    {
        private readonly List<Job> m_jobs = new List<Job>();
        private readonly HPIPLink m_hpip;
        private readonly IProxy m_proxy;
        private int m_lastJobID;
        // The engine reports on its own threads; the jobs change on the thread that made the
        // repository (the UI's), where the view models read them.
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;

        public event EventHandler<JobChangedEventArgs> JobAdded;
        public event EventHandler<JobChangedEventArgs> JobRemoved;

        public JobRepository(HPIPLink hpip, IProxy proxy)
        {
            m_hpip = hpip;
            m_proxy = proxy;
            m_hpip.m_pAppData.endRenderEventHandler += OnEndRender;
        }

        public ReadOnlyCollection<Job> Jobs
        {
            get
            {
                lock (m_jobs)
                {
                    return new List<Job>(m_jobs).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Makes a job of the file (a RemoteJob for a file of the cloud), adds it and starts it.
        /// </summary>
        public Job AddNewFile(InputFile file, string invokingApplication)
        {
            RemoteInputFile remoteFile = file as RemoteInputFile;
            Job job = remoteFile != null
                ? new RemoteJob(remoteFile, invokingApplication, m_hpip, m_proxy)
                : new LocalJob(file.DisplayName, file.FileName, string.Empty, file.DeleteAfterPrinting, invokingApplication, m_hpip, m_proxy);
            job.JobID = Interlocked.Increment(ref m_lastJobID);
            job.JobChanged += OnJobChanged;
            lock (m_jobs)
            {
                m_jobs.Add(job);
            }
            if (JobAdded != null)
            {
                JobAdded(this, new JobChangedEventArgs(job));
            }
            job.State.Download();
            return job;
        }

        public Job FindJob(int jobID)
        {
            lock (m_jobs)
            {
                return m_jobs.FirstOrDefault(job => job.JobID == jobID);
            }
        }

        public void DeleteJob(Job job)
        {
            bool removed;
            lock (m_jobs)
            {
                removed = m_jobs.Remove(job);
            }
            if (removed)
            {
                job.JobChanged -= OnJobChanged;
                if (JobRemoved != null)
                {
                    JobRemoved(this, new JobChangedEventArgs(job));
                }
                job.Dispose();
            }
        }

        public void Dispose()
        {
            m_hpip.m_pAppData.endRenderEventHandler -= OnEndRender;
            foreach (Job job in Jobs)
            {
                DeleteJob(job);
            }
        }

        /// <summary>
        /// A job whose file is here goes to the engine for analysis.
        /// </summary>
        private void OnJobChanged(object sender, JobChangedEventArgs e)
        {
            if (e.Job.State is JobStateWaitingForAnalyzer)
            {
                e.Job.State.OnAnalyzing();
                e.Job.PreProcess();
            }
        }

        private void OnEndRender(WrapperJob wrapperJob)
        {
            if (m_context != null)
            {
                m_context.Post(state => EndRender(wrapperJob), null);
            }
            else
            {
                EndRender(wrapperJob);
            }
        }

        private void EndRender(WrapperJob wrapperJob)
        {
            Job job = FindJob(wrapperJob.JobID);
            if (job != null && job.State is JobStateAnalyzing)
            {
                job.Update(wrapperJob);
                job.OnAnalyzed();
            }
        }
    }
}
