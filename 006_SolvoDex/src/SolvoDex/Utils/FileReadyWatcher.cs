using System;
using System.IO;

namespace SolvoDex.Utils
{
    /// <summary>
    /// Class to check whether a file is ready or not. It can be treated
    /// to wait until a file is complete in size, and nobody is using it, so
    /// we can operate on it on further calls.
    /// </summary>
    public class FileReadyWatcher
    {
        /// <summary>
        /// Since we need a small class to pass the filename of the created file with this event,
        /// we need a subclass of EventArgs. We are responsible for the constructors for this class.
        /// </summary>
        public class FileReadyArgs : EventArgs
        {
            /// <summary>
            /// In this case, the only needed attribute is the file name.
            /// </summary>
            private String filename;

            /// <summary>
            /// The constructor just stores the file name which has been read in.
            /// </summary>
            /// <param name="s">File name param string.</param>
            public FileReadyArgs(String s)
            {
                filename = s;
            }

            /// <summary>
            /// The filename property that allows the filename in the current instance
            /// to be accessed and modified. 
            /// </summary>
            public String Filename
            {
                get
                {
                    return filename;
                }

                set
                {
                    filename = value;
                }
            }
        }

        /// <summary>
        /// Declaration of the type of event handler that we're going to return.
        /// </summary>
        public event EventHandler<FileReadyArgs> FileReadyEvent;

        /// <summary>
        /// A private member ot our class for holding the name of the file that we're waiting on.
        /// </summary>
        private String m_filename = "";

        /// <summary>
        /// This is our class watcher that we'll use to check the file.
        /// </summary>
        private FileSystemWatcher m_watcher = null;

        /// <summary>
        /// Our constructor for the present class. We create a template instance of the
        /// <code>FileSystemWatcher</code>and keep it for later in our class instance.
        /// </summary>
        /// <param name="filename"></param>
        public FileReadyWatcher(String filename)
        {
            // Start compares the path exactly with the FullPath of each event, so it should be a
            // full path in the form the watcher reports.
            m_filename = filename;
            m_watcher = new FileSystemWatcher();
        }

        /// <summary>
        /// Our main method that's going to kick off the watching process, until we're done.
        /// We check first to see if the file is available. If it is, we notify immediately 
        /// and there is no need to start the filesystem event check. If the file isn't
        /// present or is not completed we go on.
        /// </summary>
        public void Start()
        {
            // First check to see if the file is already available. If it is, the
            // we can notify.
            bool ready = IsFileAvailable(m_filename);
            // An already finished file is reported synchronously from Start, before Start returns,
            // and the watcher is never enabled.
            if (true == ready)
            {
                // The one and only notification path if the file is ready.
                NotifyFileAvailable(m_filename);
                return;
            }

            // If we haven't notified (i.e. triggered the EventHandler) already, start
            // the filesystem event monitor. Based on the first file name.
            String dir = Path.GetDirectoryName(m_filename);
            // An empty directory name, as for a bare file name, makes this setter throw.
            m_watcher.Path = dir;

            // Watch for changes in LastWrite times, and the renaming of files or directories. 
            // This is a good way to catch all changes to the file.

            m_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName 
             | NotifyFilters.Attributes | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

            // Only watch the filename we care about. Note that this may not be necessary,
            // but it's useful to keep the functionality in the event we need to expand upon it.
            m_watcher.Filter = Path.GetFileName(m_filename);
            // Add event handlers.
            m_watcher.Created += new FileSystemEventHandler(OnChanged);
            // Only Created and Changed are handled, so a file that arrives by rename is not
            // caught.
            m_watcher.Changed += new FileSystemEventHandler(OnChanged);
            // Begin watching.
            m_watcher.EnableRaisingEvents = true;

            // Check again in case the file was finished before watching began.
            if (true == IsFileAvailable(m_filename))
            {
                m_watcher.EnableRaisingEvents = false;
                NotifyFileAvailable(m_filename);
            }
        }

        /// <summary>
        /// Method to effectively end the task and stop the monitoring of files.
        /// </summary>
        public void End()
        {
            m_watcher.EnableRaisingEvents = false;
            // Removing a new delegate works because delegate equality compares target and method.
            m_watcher.Created -= new FileSystemEventHandler(OnChanged);
            m_watcher.Changed -= new FileSystemEventHandler(OnChanged);
        }

        /// <summary>
        /// The method called when a file event is detected within the watched path.
        /// This happens if the file's LastWrite and LastAccess properties were changed.
        /// We check to see if the file is complete, and if it is, we'll notify. If not,
        /// we'll move on, and continue until the file is finished and no other process
        /// is using it.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // We only care about one file, so if no match, we're out of here.
            if (e.FullPath != m_filename)
            {
                // The comparison is ordinal and case-sensitive.
                return;
            }

            // If the file is not available yet, we wait for the next file event.
            bool ready = IsFileAvailable(e.FullPath);
            // Events can arrive on thread-pool threads while the file is still being written; the
            // lock test filters out those partial states.
            if (true == ready)
            {
                // Our notification path.
                m_watcher.EnableRaisingEvents = false;
                // Raising events is turned off first to limit duplicate notifications, though
                // events already queued may still arrive.
                NotifyFileAvailable(e.FullPath);
            }
        }

        /// <summary>
        /// Notification function called when the file is determined to be complete, and is not being used
        /// by any other process.
        /// </summary>
        /// <param name="fileName">The filename that's ready to be reported back to the caller.</param>
        private void NotifyFileAvailable(String fileName)
        {
            EventHandler<FileReadyArgs> handler = FileReadyEvent;
            FileReadyArgs args = new FileReadyArgs(fileName);
            // The handler is copied before use; with no subscriber it is null and this line
            // throws.
            handler(this, args);
        }

        /// <summary>
        /// Check to see if the file is complete, and is not in use by any other process.
        /// </summary>
        /// <param name="fileName">The filename that's complete and ready for use.</param>
        /// <returns>A boolean true if the file is read to be used, false if it's still being processed.</returns>
        private static bool IsFileAvailable(String fileName)
        {
            bool ready = false;

            // The only way to ensure the file isn't being used at this point in time is to
            // open it with a lock on it. We don't need to worry about the indiviual reader
            // settings, since their classes will deal with them. If we fail to open the file
            // we'll just return false.
            try
            {
                // Opening with ReadWrite and FileShare.None succeeds only when no other handle is
                // open; a missing file, a read-only file or a locked file all count as not ready.
                using (FileStream fs = new FileStream(fileName, FileMode.Open,
                  FileAccess.ReadWrite, FileShare.None, 100))
                {
                    fs.Close();
                }
                ready = true;
            }
            catch (Exception)
            {
            }

            return ready;
        }
    }
}
