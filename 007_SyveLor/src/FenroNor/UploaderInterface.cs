/*
 * A worker whose loop body picks up pending .pkg packages, queues them for upload, and processes
 * the upload queue. The constructor empties the UploadQueue folder and makes the packages folder
 * the process's current directory, which the relative paths in IpcObserver depend on. Each pass
 * prefers RemotePrintInBox and otherwise uses the current folder. It does nothing but wait while
 * the session is offline.
 */
using System.IO;
using System.Threading;
using EldaRel;
using SyveLor;

namespace FenroNor
{
    public class UploaderInterface : InterfaceWorker
    {
        readonly ICoordinator m_proxyCoordinator;
        readonly IUploaderProcess m_uploaderProcess;
        public UploaderInterface(ICoordinator proxyCoordinator)
        {
            var pendingRemovalDirectory = Definitions.HPrintPackagesFolder() + @"\UploadQueue";
            if (Directory.Exists(pendingRemovalDirectory))
            {
                var files = Directory.EnumerateFiles(pendingRemovalDirectory);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }

            m_proxyCoordinator = proxyCoordinator;
            m_uploaderProcess = new UploaderProcess(m_proxyCoordinator, true);
            // Sets the current directory for the whole process. IpcObserver resolves
            // "RemotePrintInBox" and "." against this directory.
            Directory.SetCurrentDirectory(Definitions.HPrintPackagesFolder()); 
		}

        //Constructor only for unit test purposes
        public UploaderInterface(Coordinator proxyCoordinator, IUploaderProcess mockUploaderProcess)
        {
            m_proxyCoordinator = proxyCoordinator;
            
            Directory.SetCurrentDirectory(Definitions.HPrintPackagesFolder());

            m_uploaderProcess = mockUploaderProcess;
            
        }
        #region The client job - send files to the Server

        protected override void IpcObserver()
        {
            var fromRemotePrintInBox = true;
            string[] pendingPackages = null;
            if (Directory.Exists(@"RemotePrintInBox"))
            {
                pendingPackages = PendingPackages.GetSortedPackages(@"RemotePrintInBox");
            }
            // An empty or missing inbox falls back to packages in the current directory.
            // fromRemotePrintInBox tells the queue which folder the packages came from.
            if (pendingPackages == null || pendingPackages.Length == 0)
            {
                fromRemotePrintInBox = false;
                pendingPackages = PendingPackages.GetSortedPackages(@".");
            }
            //if application set the "unplugged state" do not upload a new file, just wait until is disabled
            var userSessionStatus = m_proxyCoordinator.GetUserSessionStatus();
            // When offline, nothing is queued or processed and the pass waits 2 s. Otherwise the
            // queue is processed even without a logged-in user; only queuing new packages needs a
            // login, and the 5 s pause after RequestSignIn spaces out repeated sign-in requests.
            if (userSessionStatus != Coordinator.UserSessionStatus.OffLine)
            {
                var queueManager = new UploadQueueManager(m_proxyCoordinator);
                if (pendingPackages.Length > 0)
                {
                    if (m_proxyCoordinator.IsUserLogged())
                    {
                        queueManager.PutPackagesInQueue(pendingPackages, fromRemotePrintInBox);
                    }
                    else
                    {
                        m_proxyCoordinator.RequestSignIn();
                        Thread.Sleep(5000);
                    }
                }
                queueManager.ProcessUploadItemsList(m_uploaderProcess);

                // The 1 s pause paces the worker loop, which calls this method again as soon as it
                // returns.
                Thread.Sleep(1000);
            }
            else
            {
                Thread.Sleep(2000);
            }
        }

        #endregion
    }
}
