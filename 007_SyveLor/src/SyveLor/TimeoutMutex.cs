/*
 * Holds a Mutex for the scope of a using block: the constructor waits up to 20 seconds for
 * ownership and logs a timeout, and Dispose releases the mutex only when ownership was obtained.
 */
using System;
using System.Threading;

namespace SyveLor
{
    internal class TimeoutMutex : IDisposable
    {
        private const int MaxWaitingTime = 20000;

        public bool Acquired { get; private set; }

        private readonly Mutex m_srcMutex;

        public TimeoutMutex(Mutex mutex)
        {
            m_srcMutex = mutex;
            try
            {
                Acquired = mutex.WaitOne(MaxWaitingTime, false);
            }
            catch (AbandonedMutexException)
            {
                // The wait completed and this thread now owns the mutex.
                Acquired = true;
            }

            if (!Acquired)
            {
                EldaRel.ProxyLogs.LogMessage("TimeoutMutex", "WaitOne time out expired: " + mutex.ToString());
            }
        }

        public void Dispose()
        {
            // ReleaseMutex throws when the calling thread does not own the mutex, so a failed wait
            // must skip it.
            if (Acquired)
            {
                m_srcMutex.ReleaseMutex();
            }
        }
    }
}
