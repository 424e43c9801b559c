using System.Collections.Specialized;
using System;
using System.Collections.Generic;

namespace SolvoDex.Utils
{
    /// <summary>
    /// This class can watch other files related to a job which is printing.
    /// It collects the files related to loads, metadata, etc... and watches
    /// for other temporary files that will hold specific printer data.
    /// </summary>
    public class JobFilesWatcher
    {
        /// <summary>
        /// Generic EventArgs class that carries a job_id as class members.
        /// </summary>
        public class HPrintEventArgs : EventArgs
        {
            private int m_jobId;

            public HPrintEventArgs(int jobId)
            {
                m_jobId = jobId;
            }

            public int JobId
            {
                get { return m_jobId; }
            }
        }

        /// <summary>
        /// Generic EventHandler class that carries a job_id as class members.
        /// </summary>
        public delegate void JobFilesAvailableHandler(object obj, HPrintEventArgs printEventArgs);

        /// <summary>
        /// The event triggered when all of the monitored files for the specified job_id are complete.
        /// </summary>
        public event JobFilesAvailableHandler JobFilesAvailable;

        /// <summary>
        /// Only the keys matter in these dictionaries; the values are always empty strings.
        /// </summary>
        private Dictionary<string, string> m_waitingFiles;
        private Dictionary<string, string> m_completedFiles;
        private List<FileReadyWatcher> m_watcherList;
        private int m_jobId;

        /// <summary>
        /// We can register with it, or unregister.
        /// Protected JobFilesAvailable-Function is called with this notification.
        /// </summary>
        /// <param Name="obj"></param>
        /// <param Name="args"></param>
        protected void OnJobFilesAvailable(object obj, HPrintEventArgs args)
        {
            if (JobFilesAvailable != null)
                JobFilesAvailable(obj, args);
        }

        /// <summary>
        /// Constructor taking the job_id that is passed back when all files are available.
        /// </summary> 
        public JobFilesWatcher(int jobId)
        {
            m_waitingFiles = new Dictionary<string, string>();
            m_completedFiles = new Dictionary<string, string>();
            m_watcherList = new List<FileReadyWatcher>();

            m_jobId = jobId;
        }

        /// <summary>
        /// The method to initially call in order to start monitoring the filesystem for
        /// availablility of the files in <code>m_waitingFiles</code>.
        /// </summary>
        public void Start()
        {
            // Setup the FileReadyWatchers...
            StringCollection keyCol = new StringCollection();
            // The keys are copied first because a synchronous OnFileReady callback from Start
            // would remove keys from m_waitingFiles while it is being enumerated.
            foreach (String key in m_waitingFiles.Keys)
            {
                keyCol.Add(key);
            }

            foreach (String key in keyCol)
            {
                FileReadyWatcher frw = new FileReadyWatcher(key);
                m_watcherList.Add(frw);
                frw.FileReadyEvent += new EventHandler<FileReadyWatcher.FileReadyArgs>(OnFileReady);
                // Start can notify at once, so completion, End and the job event may all happen
                // inside this loop.
                frw.Start();
            }

            keyCol.Clear();
        }

        /// <summary>
        /// Method to end watching for the files.
        /// </summary>
        public void End()
        {
            // Stop the FileReadyWatchers...
            foreach (FileReadyWatcher frw in m_watcherList)
            {
                // Watchers stay in the list after End, so a second Start adds more alongside them.
                frw.End();
            }
            m_waitingFiles.Clear();
            m_completedFiles.Clear();
        }

        /// <summary>
        /// Add file to the list of those to watch.
        /// </summary>
        /// <param Name="path"> The path and filename of the file to watch for.</param>
        /// <returns> True if file is properly added to the lists.
        ///    False if duplicate is found.</returns>
        public bool AddFile(string path)
        {
            if (m_waitingFiles.ContainsKey(path))
            {
                // Paths are compared as exact strings, so different spellings of one file are
                // treated as separate entries.
                return false;
            }
            m_waitingFiles.Add(path, "");
            return true;
        }

        /// <summary>
        /// The method that gets called when a monitored file is finished being populated,
        /// and is able to be read. Once we receive all such notifications (one per monitored file) we are 
        /// complete, and can send a notification to the original caller.
        /// </summary>
        /// <param Name="source"></param>
        /// <param Name="e"></param> 
        private void OnFileReady(object source, FileReadyWatcher.FileReadyArgs e)
        {
            // A duplicate notification for the same file is ignored.
            bool allDone;
            lock (m_waitingFiles)
            {
                if (!m_waitingFiles.Remove(e.Filename))
                {
                    return;
                }
                m_completedFiles.Add(e.Filename, "");
                allDone = 0 == m_waitingFiles.Count;
            }

            // Once we have finished handling all registered files, we are complete, and can
            // notify back to the original caller.
            if (allDone)
            {
                // End clears both dictionaries before the event is raised, so handlers cannot see
                // which files completed.
                End();
                // Notification event to the handler(s), if we're completed.
                HPrintEventArgs hea = new HPrintEventArgs(m_jobId);
                // Starting with no files added never raises this event, because the completion
                // check runs only inside OnFileReady.
                OnJobFilesAvailable(this, hea);
            }
        }
    }
}
