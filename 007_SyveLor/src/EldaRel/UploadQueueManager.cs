/*
 * Moves finished print packages into an upload folder, registers them with the coordinator and
 * drives their uploads one at a time on a single background worker. PutPackagesInQueue adds items
 * to the coordinator's list. ProcessUploadItemsList then settles completed items and, if nothing
 * is in progress, marks the first pending item InProgress and starts the worker. The worker runs
 * SubmitEventToUpload, which writes its outcome back to the coordinator so the next
 * ProcessUploadItemsList call sees it. All shared item state lives in the coordinator.
 */
namespace EldaRel
{
    using System.ComponentModel;
    using System.IO;
    using System.Threading;

    using SyveLor;
    using FenroNor;

    using ObvaTo;

    /// <summary>
    /// Handles the queue used to upload and print the jobs
    /// </summary>
    public class UploadQueueManager
    {
        #region Constants

        /// <summary>
        /// Cap on stored packages: once 10 or more items are Stored with Success, finishing another
        /// upload deletes one Stored item instead of notifying completion.
        /// </summary>
        private const int MaxStoredPackages = 10;

        #endregion

        #region Variables

        private readonly ICoordinator m_coordinator;
        /// <summary>
        /// Single worker for all uploads; it runs DoUpload off the calling thread, and
        /// RunWorkerAsync throws if it is still busy.
        /// </summary>
        private readonly BackgroundWorker m_doUpload;

        private readonly string m_remotePrinterQueueFolder = Definitions.HPrintPackagesFolder() + "\\RemotePrintInBox";
        private readonly string m_uploadPrinterQueue = Definitions.HPrintPackagesFolder() + "\\UploadQueue";

        #endregion

        #region Public Methods

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="coordinator">The coordinator object</param>
        public UploadQueueManager(ICoordinator coordinator)
        {
            m_coordinator = coordinator;
            m_doUpload = new BackgroundWorker();
            m_doUpload.DoWork += DoUpload;
        }


        /// <summary>
        /// Puts a set of packages into the upload Queue
        /// </summary>
        /// <param name="packages">the set of packages that come from the printer queue</param>
        /// <param name="isRemotePrinting">Remote Printing Information (Test or Production)</param>
        public void PutPackagesInQueue(string[] packages, bool isRemotePrinting)
        {
            if (!Directory.Exists(m_uploadPrinterQueue))
                Directory.CreateDirectory(m_uploadPrinterQueue);
            foreach (var package in packages)
            {
                // Returns after the file opens or after all tries fail, so a package still being
                // written is moved anyway.
                WaitForPackageReady(package);

                // Clears only the read-only bit and keeps the other attributes.
                File.SetAttributes(package, File.GetAttributes(package) & ~FileAttributes.ReadOnly);

                var file = new FileInfo(package);

                // Only the text before the first dot of the file name is kept, so "job.v2.pkg"
                // becomes "job". The move source is rebuilt from that name in the remote inbox or
                // the packages folder, and the target is UploadQueue with .pkg appended. File.Move
                // throws if a package of the same name is already queued.
                var sourceFileName = isRemotePrinting
                                         ? m_remotePrinterQueueFolder + "\\" + file.Name.Split('.')[0]
                                         : Definitions.HPrintPackagesFolder() + "\\" + file.Name.Split('.')[0];
                var targetFileName = Definitions.HPrintPackagesFolder() + "\\" + "UploadQueue" + "\\" + file.Name.Split('.')[0];
                
                File.Move(sourceFileName + ".pkg", targetFileName + ".pkg");

                var ant = new Announce(".", targetFileName + ".pkg");

                // An empty package name from Announce is treated as a failed announce: it is
                // logged and the item is not registered.
                if (ant.GetPackageName().Length > 0)
                    m_coordinator.AddNewUploadItem(ant.GetPackageFriendlyName(), ant.GetPackageName(), targetFileName + ".pkg", isRemotePrinting);
                else
                    ProxyLogs.LogMessage(targetFileName + "pkg", "Announce Package could not be created");
            }
        }

        /// <summary>
        /// Processes the upload queue and starts the next pending upload
        /// </summary>
        /// <param name="uploaderProcess">The process performing the upload</param>
        public void ProcessUploadItemsList(IUploaderProcess uploaderProcess)
        {
            // First pass settles Completed items: remote ones are printed, then either one Stored
            // item is deleted to keep the cap or completion is notified, never both for the same
            // item.
            var itemsList = m_coordinator.GetUploadItemList();

            foreach (var item in itemsList)
            {
                Coordinator.UploadStatus status;
                Coordinator.UploadCompletion completionCode;

                m_coordinator.GetUploadInfo(item, out status, out completionCode);

                if (status == Coordinator.UploadStatus.Completed)
                {
                    bool remotePrinting;
                    m_coordinator.GetUploadItemPurpose(item, out remotePrinting);

                    if (remotePrinting)
                    {
                        m_coordinator.PrintUploadedJobRemotely(item);
                    }

                    // Max number of stored packages reached
                    if (NumOfStoredPackages() > MaxStoredPackages - 1)
                    {
                        // With MaxStoredPackages at 10 this runs at 10 or more stored successes.
                        // The first Stored item of the indexed queue is deleted whatever its
                        // completion code, one per completed item.
                        foreach (var itemContentin in m_coordinator.GetIndexedUploadQueue())
                        {
                            Coordinator.UploadStatus itemStatus;
                            Coordinator.UploadCompletion itemCompletionCode;

                            m_coordinator.GetUploadInfo(itemContentin, out itemStatus, out itemCompletionCode);
                            if (itemStatus == Coordinator.UploadStatus.Stored)
                            {
                                m_coordinator.DeleteUploadItem(itemContentin);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // notify completion to front-end process through coordinator
                        m_coordinator.NotifyEndUpload(item);
                    }
                }
            }
            // Re-read because the first pass may have deleted items.
            itemsList = m_coordinator.GetUploadItemList();

            foreach (var item in itemsList)
            {
                Coordinator.UploadStatus status;
                Coordinator.UploadCompletion completionCode;

                m_coordinator.GetUploadInfo(item, out status, out completionCode);
                // An InProgress item means the worker is still busy, so nothing new is started.
                if (status == Coordinator.UploadStatus.InProgress)
                {
                    // Only one print of a time
                    return;
                }
            }
            foreach (var itemContent in itemsList)
            {
                Coordinator.UploadStatus itemStatus;
                Coordinator.UploadCompletion itemCompletionCode;

                m_coordinator.GetUploadInfo(itemContent, out itemStatus, out itemCompletionCode);
                if (itemStatus == Coordinator.UploadStatus.Pending)
                {
                    // no uploading at this moment - start a new one
                    m_coordinator.SetUploadInfo(itemContent, Coordinator.UploadStatus.InProgress, Coordinator.UploadCompletion.NotCompleted);

                    // The item was marked InProgress just above, so a call made while this upload
                    // runs returns early at the InProgress check.
                    var args = new UploadArguments(m_coordinator, uploaderProcess, itemContent);
                    m_doUpload.RunWorkerAsync(args);
                    return;
                }
            }
        }

        /// <summary>
        /// Carries the coordinator, uploader and item id to the worker through
        /// DoWorkEventArgs.Argument.
        /// </summary>
        public class UploadArguments
        {
            public UploadArguments(ICoordinator coordinator, IUploaderProcess uploaderProcess, string itemId)
            {
                ItemId = itemId;
                Coordinator = coordinator;
                UploaderProcess = uploaderProcess;
            }   

            public string ItemId { get; private set; }
            
            public ICoordinator Coordinator { get; private set; }

            public IUploaderProcess UploaderProcess { get; private set; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Counts only items that are Stored with Success; Stored items with another completion
        /// code are not counted but can still be deleted by the cap.
        /// </summary>
        private int NumOfStoredPackages()
        {
            var itemsList = m_coordinator.GetUploadItemList();
            var count = 0;
            foreach (var itemContent in itemsList)
            {
                Coordinator.UploadStatus itemStatus;
                Coordinator.UploadCompletion itemCompletionCode;

                m_coordinator.GetUploadInfo(itemContent, out itemStatus, out itemCompletionCode);
                if (itemStatus == Coordinator.UploadStatus.Stored && itemCompletionCode == Coordinator.UploadCompletion.Success)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A missing file counts the same as a locked one. When all 15 tries fail, the method
        /// returns without error and the caller carries on.
        /// </summary>
        private static void WaitForPackageReady(string packageFile)
        {
            //Wait until the printers have finish saving their package on file system Tryouts to open the file every 2 seconds in a maximum of
            // 30 secconds timeout to ensure that printer has effectively released it. If no, it will be uploaded anyway
            for (var tryouts = 15; tryouts > 0; tryouts--)
            {
                var opened = false;

                try
                {
                    var fileStream = File.OpenRead(packageFile);
                    fileStream.Close();
                    opened = true;
                }
                catch (FileNotFoundException)
                {
                }
                catch (IOException)
                {
                }

                if (opened) break;

                Thread.Sleep(2000);
            }
        }

        private static void SubmitEventToUpload(string eventId, ICoordinator coordinator, IUploaderProcess uploaderProcess)
        {
            // Upload em base event
            bool cancelRequested;
            // A non-empty uuid means success: the item becomes Completed with Success and keeps
            // the uuid. An empty uuid with a cancel request makes it Cancelled. Any other failure
            // only asks the proxy to show status and leaves the item status unchanged.
            var eventUuid = uploaderProcess.UploadPackage(eventId, out cancelRequested);

            // Check cancel
            if (eventUuid.Length > 0)
            {
                coordinator.SetUploadInfo(eventId, Coordinator.UploadStatus.Completed, Coordinator.UploadCompletion.Success);
                coordinator.SetUploadEventUuid(eventId, eventUuid);
            }
            else
            {
                if (cancelRequested)
                {
                    coordinator.SetUploadInfo(eventId, Coordinator.UploadStatus.Cancelled, Coordinator.UploadCompletion.NotCompleted);
                }
                else
                {
                    coordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                }
            }
        }

        /// <summary>
        /// Calls the zip generation and uploading of the package file
        /// tied to a printed event
        /// </summary>
        private static void DoUpload(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; an argument of any other type is ignored.
            var args = e.Argument as UploadArguments;
            if (args != null) 
                SubmitEventToUpload(args.ItemId, args.Coordinator, args.UploaderProcess);
        }

        #endregion
    }
}
