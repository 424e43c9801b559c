/*
 * Base class that calls a subclass's IPC_observer over and over on a BackgroundWorker thread until
 * a stop is requested. Run starts the loop, and Stop sets a flag that is checked between calls.
 * Running becomes true inside the loop and false when the worker completes. Each IPC_observer call
 * must return for the stop flag to be seen.
 */
namespace SyveLor
{
    public abstract class InterfaceWorker
    {
        //  worker hearbeat
        private System.ComponentModel.BackgroundWorker m_IPCObserver;
        private bool m_bRunning;
        private bool m_bStopRequest;

        // conclude to child class
        protected abstract void IPC_observer();

        public InterfaceWorker()
        {
            m_bRunning = false;
            m_bStopRequest = false;
            m_IPCObserver = new System.ComponentModel.BackgroundWorker();
            m_IPCObserver.DoWork += new System.ComponentModel.DoWorkEventHandler(WorkerLoop);
            m_IPCObserver.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(WorkerLoop_Stop);
        }
        /// <summary>
        /// m_bRunning becomes true only once WorkerLoop starts. A second Run before that reaches
        /// RunWorkerAsync on a busy worker, and the InvalidOperationException it throws is logged.
        /// </summary>
        public void Run()
        {
            if (m_bRunning == false)
            {
                m_bStopRequest = false;
                try
                {
                    m_IPCObserver.RunWorkerAsync();
                }
                catch (System.InvalidOperationException e)
                {
                    GalriRix.ProxyLogs.LogMessage("Interface worker", "Trying to run an already running background task " + e.Message);
                }
            }
        }
        public void Stop()
        {
            // A Stop issued before the loop has set m_bRunning is ignored.
            if (m_bRunning == true)
			{
				m_bStopRequest = true;
			}
        }

        public bool Running
        {
            get { return m_bRunning; }
        }

        private void WorkerLoop(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            m_bRunning = true;

            while (true)
            {
                // The stop takes effect only after the current IPC_observer call returns.
                if (m_bStopRequest)
                {
					break;
                }

                IPC_observer();
            }
        }
        /// <summary>
        /// Raised when DoWork ends, including when IPC_observer throws, so Running drops back to
        /// false in either case.
        /// </summary>
        private void WorkerLoop_Stop(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            m_bRunning = false;
        }
    }
}
