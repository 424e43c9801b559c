using System;
using System.Threading;

namespace SolvoDex.Model
{
    /// <summary>
    /// Raises UserSessionChanged from its own thread each time the named system event is signalled.
    /// Handlers that touch the UI must marshal to it themselves.
    /// </summary>
    public class UserSessionWatch
    {
        private const string SessionChangeEventName = @"HPServiceDriverSessionStatusChange";

        public event EventHandler UserSessionChanged = delegate { };
        public bool IsWatching { get; private set; }
        private readonly Thread m_watcher;

        private EventWaitHandle m_changeUserSessionSignal;

        public UserSessionWatch()
        {
            m_changeUserSessionSignal = null;
            IsWatching = false;
            m_watcher = null;

            try
            {
                // The named event may not exist yet; the watcher thread keeps retrying the open.
                m_changeUserSessionSignal = EventWaitHandle.OpenExisting(SessionChangeEventName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // So we call it later when it is there
            }

            m_watcher = new Thread(WatchUserSessionChange);
            m_watcher.Start();
            // Set right after Start, so it is true before the thread has opened the handle.
            IsWatching = true;
        }

        public void ShutDown()
        {
            if (m_watcher != null)
            {
                // The loop has no exit of its own; this abort is what ends it.
                m_watcher.Abort();
                IsWatching = false;
            }
        }

        private void WatchUserSessionChange()
        {
            while (true) // Run until aborted
            {
                if (m_changeUserSessionSignal == null)
                {
                    try
                    {
                        // Check again. Should be there after first session stat change.
                        m_changeUserSessionSignal = EventWaitHandle.OpenExisting(SessionChangeEventName);
                    }
                    catch (WaitHandleCannotBeOpenedException)
                    {
                        // Nothing to catch             
                    }
                }

                // If there is a handle then we can wait for a signal
                if (m_changeUserSessionSignal != null)
                {
                    // Blocks until signalled. If the event stays signalled, the handler is raised
                    // once per pass, about every 400 ms.
                    m_changeUserSessionSignal.WaitOne();
                    UserSessionChanged(this, null);
                }

                // Don't hog all the CPU if we loop around hard
                Thread.Sleep(400);
            }
        }
    }
}
