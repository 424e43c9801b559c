using System.Collections.Generic;

namespace SolvoDex.Model
{
    /// <summary>
    /// Manager that fills the necessary information required to NotifyHeleniCaptureEvent notification
    /// </summary>
    public class HeleniEvent
    {
        public static List<JobToUpload> GetJobsToUpload(List<Job> jobs)
        {
            List<JobToUpload> jobList = new List<JobToUpload>();

            // Every job must be a LocalJob; any other Job subtype throws InvalidCastException.
            foreach (LocalJob localJob in jobs)
            {
                JobToUpload jobToUpload = new JobToUpload() { JobName = localJob.JobName, Path = localJob.Path };
                foreach (Page p in localJob.JobPages)
                {
                    jobToUpload.AddPage(p.ThumbPath);
                }
                jobList.Add(jobToUpload);
            }
            
            return jobList;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public HeleniEvent(IProxy proxy)
        {
            m_proxy = proxy;
        }

        protected IProxy m_proxy;

        public class JobToUpload
        {
            private readonly List<string> m_pageList = new List<string>();

            /// <summary>
            /// JobName
            /// </summary>
            public string JobName { get; set; }

            /// <summary>
            /// Path
            /// </summary>
            public string Path { get; set; }

            /// <summary>
            /// Returns a list of strings representing the Thumb paths from a job
            /// </summary>
            /// <returns>A list that represents a list of thumb paths from job</returns>
            public List<string> GetPageList()
            {
                // The internal list itself is returned, so caller changes affect the job.
                return m_pageList;
            }

            /// <summary>
            /// Adds a page to the JobToUpload
            /// </summary>
            /// <param name="pagePath">string that represents the path to append </param>
            public void AddPage(string pagePath)
            {
                m_pageList.Add(pagePath);
            }
        }
    }
}
