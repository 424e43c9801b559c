using System.ComponentModel;
using System;
using EldaRel;

namespace SyveLor
{
    /// <summary>
    /// Runs IpcObserver repeatedly on a BackgroundWorker until Stop is called; each IpcObserver
    /// call is expected to sleep, otherwise the loop spins.
    /// </summary>
    public abstract class InterfaceWorker
    {
        readonly BackgroundWorker m_ipcObserver;
        bool m_bRunning = false;
        bool m_bStopRequest = false;


        protected InterfaceWorker()
        {
            m_ipcObserver = new BackgroundWorker();
            m_ipcObserver.DoWork += WorkerLoop;
            m_ipcObserver.RunWorkerCompleted += WorkerLoopStop;
        }
        
        #region Worker utilities methods

        /// <summary>
        /// Method to execute the proper code to interface with the Proxy
        /// every time the thread wakes up
        /// </summary>
        protected abstract void IpcObserver();
        #endregion

        #region Worker control methods

        /// <summary>
        /// Starts the execution of the observer worker
        /// </summary>
        public void Run()
        {
            // m_bRunning is set only once the worker thread starts, so a second Run right after
            // the first can reach RunWorkerAsync and hit the logged InvalidOperationException.
            if (!m_bRunning)
            {
                m_bStopRequest = false;
                //Launch Thread;
                try
                {
                    m_ipcObserver.RunWorkerAsync();
                }
                catch (InvalidOperationException e)
                {
                    ProxyLogs.LogMessage("Interface worker", "Trying to run an already running background task " + e.Message);
                }
                return;
            }
        }
        /// <summary>
        /// Requests the observer task to stop
        /// </summary>
        public void Stop()
        {
            // A stop request before the worker thread set m_bRunning is ignored.
            if (m_bRunning)
            {
                m_bStopRequest = true;
            }
        }
        /// <summary>
        /// Indicates the condition of the worker running or stopped
        /// </summary>
        public bool Running
        {
            get { return m_bRunning; }
        }

        void WorkerLoop(object sender, DoWorkEventArgs e)
        {
            m_bRunning = true;
            while (true)
            {
                // The flag is checked only between iterations, so Stop takes effect after the
                // current IpcObserver call returns.
                if (m_bStopRequest)
                {
                    break;
                }
                IpcObserver();
            }
        }
        void WorkerLoopStop(object sender, RunWorkerCompletedEventArgs e)
        {
            m_bRunning = false;
        }
        #endregion
    }
}
