/*
 * Tracks remote print jobs and polls a web API for their status, raising an event for each job on
 * every pass. AddRemotePrint can add jobs while IpcObserver polls, and a mutex guards the shared
 * job list between them. A job that reaches a final or unknown status is reported once more and
 * then dropped.
 */
using System.Collections.Generic;
using System;
using SyveLor;
using System.Threading;
using System.Xml.Serialization;
using ObvaTo;

namespace EldaRel
{
    public class RemotePrintMonitor : InterfaceWorker, IRemotePrintMonitor
    {
        private List<RemotePrintJobInfo> remotePrintJobs;
        private IWebApiCommander commander;
        private ICoordinator coordinator;
        /// <summary>
        /// Collects finished jobs during the loop so they can be removed afterwards; removing from
        /// the list while iterating over it would throw.
        /// </summary>
        private HashSet<RemotePrintJobInfo> jobsToDelete;
        private Mutex addRemoveMutex;

        /// <summary>
        /// Initialised with an empty handler so the event has a subscriber even when no one else
        /// has attached.
        /// </summary>
        public event EventHandler<RemotePrintJobStatusChangedEventArgs> RemotePrintJobStatusChanged = (o, e) => { };

        public RemotePrintMonitor(ICoordinator coordinator)
        {
            this.remotePrintJobs = new List<RemotePrintJobInfo>();
            this.jobsToDelete = new HashSet<RemotePrintJobInfo>();
            this.addRemoveMutex = new Mutex();

            this.coordinator = coordinator;
            int tries = 0;

            // Retries up to twenty times with one-second sleeps. The commander stays in a field
            // after ReleaseWebApi and is reused by every later poll.
            while (!coordinator.GetWebApi(out commander))
            {
                if (++tries == 20)
                {
                    break;
                }

                Thread.Sleep(1000);        
            }

            this.coordinator.ReleaseWebApi();
        }

        protected override void IpcObserver()
        {
            this.addRemoveMutex.WaitOne();
            try
            {
                string userName, passWord;
                // The two session values are passed as the first two arguments of each status
                // request.
                this.coordinator.GetUserSessionInfo(out userName, out passWord);

                foreach (RemotePrintJobInfo job in remotePrintJobs)
                {
                    string remotePrinter, ret = this.commander.GetRemotePrintStatus(userName, passWord,job.EventId, out remotePrinter);
                    RemotePrintJobStatus status = ParseRemotePrintJobStatus(ret);
                    // NA counts as final, so a job whose status text is not recognised is reported
                    // once and then dropped.
                    if (status == RemotePrintJobStatus.Failed || status == RemotePrintJobStatus.Completed || status == RemotePrintJobStatus.NA)
                    {
                        this.jobsToDelete.Add(job);
                    }

                    // Raised for every polled job, including jobs still processing, so subscribers
                    // see repeated events for the same job.
                    OnRemotePrintJobStatusChanged(job.EventId, job.ItemId, status, remotePrinter);
                }

                foreach (RemotePrintJobInfo job in this.jobsToDelete)
                {
                    remotePrintJobs.Remove(job);
                }

                // Skipped when an exception is thrown, so pending deletions carry over to the next
                // pass.
                this.jobsToDelete.Clear();
            }
            catch (Exception e)
            {
                ProxyLogs.LogMessage("RemotePrintMonitor", "Could not get remote print status info: " + e);
            }

            // Released after the catch, so an exception cannot leave AddRemotePrint blocked. The
            // five-second sleep runs outside the lock.
            addRemoveMutex.ReleaseMutex();
            Thread.Sleep(5000);
        }

        public void AddRemotePrint(string eventId, string itemId)
        {
            // A null or empty event id is ignored, because each status request needs one.
            if (!string.IsNullOrEmpty(eventId))
            {
                addRemoveMutex.WaitOne();

                remotePrintJobs.Add(new RemotePrintJobInfo() { EventId = eventId, ItemId = itemId });

                addRemoveMutex.ReleaseMutex();
            }
        }

        public void RemotePrintFailed(string eventId, string itemId)
        {
            // Reports the failure directly without adding the job to the polled list.
            OnRemotePrintJobStatusChanged(eventId, itemId, RemotePrintJobStatus.Failed, string.Empty);
        }

        public void OnRemotePrintJobStatusChanged(string eventId, string itemId, RemotePrintJobStatus status, string remotePrinterName)
        {
            EventHandler<RemotePrintJobStatusChangedEventArgs> handler = RemotePrintJobStatusChanged;
            if (handler != null)
            {
                handler(this, new RemotePrintJobStatusChangedEventArgs(eventId, itemId, status, remotePrinterName));
            }
        }

        private static RemotePrintJobStatus ParseRemotePrintJobStatus(string status)
        {
            RemotePrintJobStatus st = RemotePrintJobStatus.NA;
            // Matching is exact and case-sensitive: "COMPLETED" gives Completed, while "completed"
            // or null gives NA.
            if (status == "COMPLETED")
                st = RemotePrintJobStatus.Completed;
            else if (status == "PROCESSING")
                st = RemotePrintJobStatus.Processing;
            else if(status == "FAILED")
                st = RemotePrintJobStatus.Failed;
            return st;
        }
    }
}
