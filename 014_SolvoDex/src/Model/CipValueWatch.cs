using System;
using System.Threading;

namespace SolvoDex.Model
{
    /// <summary>
    /// Watches over cip value changes
    /// </summary>
    public class CipValueWatch
    {

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CipValueWatch()
        {
            m_changeCipValueSignal = null;
            IsWatching = false;
            m_watcher = null;

            try
            {
                // The driver may not have created the event yet; the watch thread keeps trying to
                // open it.
                m_changeCipValueSignal = System.Threading.EventWaitHandle.OpenExisting(CipValueChangeEventName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                //Event does not exists
            }

            // The thread is not a background thread, so it keeps the process alive until ShutDown
            // aborts it.
            m_watcher = new Thread(WatchUserSessionChange);
            m_watcher.Start();
            IsWatching = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Thread status. true if thread was launched.
        /// </summary>
        public bool IsWatching { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shutdown the cip value watch thread
        /// </summary>
        public void ShutDown()
        {
            if (m_watcher != null)
            {
                // Abort is the only way out, because the loop never ends and WaitOne blocks with
                // no timeout.
                m_watcher.Abort();
                IsWatching = false;
            }
        }

        #endregion

        #region Public events

        /// <summary>
        /// Raised when cip key value changes
        /// </summary>
        public event EventHandler CipValueChanged = (delegate { });

        #endregion

        #region Private and protected Methods

        /// <summary>
        /// Method for the watch thread
        /// </summary>
        private void WatchUserSessionChange()
        {
            while (true)
            {
                if (m_changeCipValueSignal == null)
                {
                    try
                    {
                        m_changeCipValueSignal = System.Threading.EventWaitHandle.OpenExisting(CipValueChangeEventName);
                    }
                    catch (WaitHandleCannotBeOpenedException)
                    {
                        // This should happen if the driver is not installed or simply has not generated the event yet
                    }
                }

                if (m_changeCipValueSignal != null)
                {
                    // Blocks until the driver signals. The handler runs on this worker thread, not
                    // the UI thread.
                    m_changeCipValueSignal.WaitOne();
                    CipValueChanged(this, null);
                }

                // Sets the retry rate for opening the event and the minimum gap between
                // notifications.
                Thread.Sleep(400);
            }
        }

        #endregion

        #region Private and protected fields

        // Event from Local Service helping operations that involve the cip key.
        // We need this because the access to the registry may be disabled by the
        // Administrator and we need to react to change cip key values operations
        const string CipValueChangeEventName = "HPServiceDriverCipValueChange";

        // Thread responsible of listen to cip key value change event
        readonly Thread m_watcher;
        EventWaitHandle m_changeCipValueSignal;

        #endregion

    }

}
