/*
 * Uploads print-job packages from an outbox folder under the user's Personal folder, one package
 * per call of the worker's observer method. When a package is pending and the user is signed in,
 * an Announce object is built (with retries) to get a package name, and UploadPackage takes the
 * shared Web API commander from the coordinator. Upload then runs announce, execute, a progress
 * wait, result, and either complete or cancel. Each stage reports its status to the coordinator,
 * and the package is deleted once the upload succeeds. On success a line is appended to the sent
 * log; on failure the worker calls Stop.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;

using GalriRix;
using GalriRix.Utils;

namespace FenroNor
{
    /// <summary>
    /// Runs as a worker; the base class decides when IPC_observer is called.
    /// </summary>
    public class UploaderProcess : SyveLor.InterfaceWorker
    {
        /// <summary>
        /// The outbox path is fixed in the constructor, and every lookup of pending packages reads
        /// this folder.
        /// </summary>
        private string m_OutBoxFolder;
        /// <summary>
        /// The sent log sits in the Uploaded subfolder of the outbox and gets one line per
        /// successful upload.
        /// </summary>
        private string m_SentLog;
        /// <summary>
        /// Starts empty and is written only through the ref argument of Upload_Announce. The value
        /// kept is sent on the execute, cancel and complete calls and on the next announce.
        /// </summary>
        private string m_AuthorizationToken;
        /// <summary>
        /// Shared coordinator used for sign-in state, user and session info, status and progress
        /// reports, cancel requests and the Web API lock.
        /// </summary>
        private SyveLor.Coordinator m_ProxyCoordinator;
     
        /// <summary>
        /// Upload stages; Upload stores the latest stage reached in lastTask, and UploadPackage
        /// uses it to choose the success or failure status.
        /// </summary>
        public enum ExecutedTask
        {
            Announce,
            Execute,
            Complete,
            Cancel
        };

        /// <summary>
        /// The ref argument is only read: the field keeps the reference it has now, so a later
        /// change to the caller's variable has no effect here.
        /// </summary>
        public UploaderProcess(ref SyveLor.Coordinator proxyCoordinator)
        {
            // Joined with a literal backslash, so the path assumes Windows separators.
            m_OutBoxFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\HPrintJobsStorage";//UploadManager folder
            m_SentLog = m_OutBoxFolder + @"\Uploaded\" + @"uploaded.txt";
            m_ProxyCoordinator = proxyCoordinator;
            m_AuthorizationToken = "";            
        }

 
        /// <summary>
        /// Deletes only the first entry of the sorted pending list. It returns true when nothing is
        /// pending, and it logs and returns false on any exception.
        /// </summary>
        public bool DeleteCurrentFileToUpload()
        {
            try
            {
                string[] PendingTxtFiles = PendingPackages.GetSorted(m_OutBoxFolder);
                if (PendingTxtFiles.Length > 0)
                {
                    FileInfo TargetFile = new FileInfo(PendingTxtFiles[0]);
                    TargetFile.Delete();
                }
                
                // Reached both after a delete and when the folder holds no packages.
                return true;
            }
            catch (IOException IOexception)
            {
                ProxyLogs.LogMessage("DeleteCurrentFileToUpload", "Error deleting package. Exception IOException:  " + IOexception.Message);
                return false;
            }
            catch (UnauthorizedAccessException Exception)
            {
                ProxyLogs.LogMessage("DeleteCurrentFileToUpload", "Error deleting package. Exception UnauthorizedAccessException: " + Exception.Message);
                return false;
            }
            catch (Exception e)
            {
                ProxyLogs.LogMessage("DeleteCurrentFileToUpload", "Error deleting package. Generic exception: " + e.Message);
                return false;
            }
        } //end DeleteCurrentFileToUpload
        
        /// <summary>
        /// Deletes every pending package in sorted order. The first failing delete ends the loop,
        /// and packages already removed stay removed. IOException and UnauthorizedAccessException
        /// are logged and give false; other exceptions propagate to the caller.
        /// </summary>
        public bool DeleteAllFilesToUpload()
        {
            try
            {
                string[] PendingTxtFiles = PendingPackages.GetSorted(m_OutBoxFolder);
                foreach (string Filename in PendingTxtFiles)
                {
                    FileInfo TargetFile = new FileInfo(Filename);
                    TargetFile.Delete();
                }
                return true;
            }
            catch (IOException IOexception)
            {
                ProxyLogs.LogMessage("DeleteAllFilesToUpload", "Error deleting package " + IOexception.Message);
                return false;
            }
            catch (UnauthorizedAccessException Exception)
            {
                ProxyLogs.LogMessage("DeleteCurrentFileToUpload", "Error deleting package. Exception UnauthorizedAccessException: " + Exception.Message);
                return false;
            }
        } //end DeleteAllFilesToUpload

        /// <summary>
        /// Handles at most one package per call, always the first sorted entry. If the user is not
        /// signed in, sign-in is requested and the package stays for a later call. The sleeps pace
        /// the calls: 3 s when idle, 5 s after a sign-in request, 0.5 s after an attempt.
        /// </summary>
        protected override void IPC_observer()
        {
            string[] PendingTxtFiles = PendingPackages.GetSorted(m_OutBoxFolder);
            if (PendingTxtFiles.Length > 0)
            {
                if (m_ProxyCoordinator.IsUserLogged() == true)
                {
                    string email = "";
                    string sessionInfo = "";
                    // If user info cannot be read, nothing is attempted and only the 0.5 s pause
                    // follows.
                    if (m_ProxyCoordinator.GetUserInfo(ref email, ref sessionInfo) == true)
                    {
                        m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.GettingPackageName, SyveLor.Coordinator.UploadTaskCompletion.InProgress, String.Empty);
                        string packageFullPathFile = PendingTxtFiles[0]; //full path
                        // Clears only the read-only bit and keeps the other attributes, so
                        // deleting the file after a successful upload is not refused.
                        File.SetAttributes(packageFullPathFile, File.GetAttributes(packageFullPathFile) & ~FileAttributes.ReadOnly); //remove read only

                        // One first attempt plus up to 15 retries, 2000 ms apart: a worst case of
                        // 16 attempts and about 30 s of sleeping.
                        int nAnnounceAttempts = 15; //use this as a countdown of attempts to get the AnnouncePackage info
                        WebAPIClient.Announce AnnouncePackage = new WebAPIClient.Announce(Path.GetTempPath(), packageFullPathFile, email);
                        while ((AnnouncePackage.GetPackageName().Length == 0) && (nAnnounceAttempts > 0))
                        {
                            // Clean is called on each Announce object before it is replaced, and
                            // on the final object further down.
                            AnnouncePackage.Clean(); 
                            Thread.Sleep(2000);
                            nAnnounceAttempts = nAnnounceAttempts - 1;
                            AnnouncePackage = new WebAPIClient.Announce(Path.GetTempPath(), packageFullPathFile, email);
                        }

                        string announcePackageName = AnnouncePackage.GetPackageName();
                        // Read even when no name came back, so the failure status can still carry
                        // the friendly name.
                        string packageFriendlyName = AnnouncePackage.GetPackageFriendlyName();
                        bool bUploadSuccess = false;
                        if (announcePackageName.Length > 0)
                        {
                            bUploadSuccess = UploadPackage(packageFullPathFile, announcePackageName, packageFriendlyName);
                            if (bUploadSuccess == true)
                            {
                                //Log for "sent" printouts
                                string stLog = packageFriendlyName + ";" +   email + ";" + System.DateTime.Now.ToLocalTime().ToString();
                                // File.AppendText creates the log file if it is missing, but the
                                // Uploaded folder must already exist. Each line is the friendly
                                // name, the email and the local time, separated by semicolons.
                                using (StreamWriter sw = File.AppendText(m_SentLog)) { sw.WriteLine(stLog); }                            
                            }
                            else
                            {
                                // UploadPackage has already stored the failure details; this only
                                // asks the coordinator to show them.
                                m_ProxyCoordinator.SetProxyRequest(SyveLor.Coordinator.ProxyRequests.ShowStatus);
                            }

                        }
                        else
                        {
                            //Could not retrieve packageName from Announce server response
                            m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.AnnounceFailure, SyveLor.Coordinator.UploadTaskCompletion.InternalError, packageFriendlyName);
                            ProxyLogs.LogMessage("Announce Upload Generation", "Fail to create announce package");
                            m_ProxyCoordinator.SetProxyRequest(SyveLor.Coordinator.ProxyRequests.ShowStatus);
                        }
                        AnnouncePackage.Clean();
                        // Covers both a failed announce and a failed upload. Stop comes from the
                        // base worker, so what it stops is decided there.
                        if (bUploadSuccess == false)
                        {
                            ProxyLogs.LogMessage("Uploader Process", "Stopping thread because of previous error");
                            Stop(); //after any error, this thread should stop and the entire app be restarted
                        }
                      
                    } //if user session and info is available
                    Thread.Sleep(500);
                }
                else
                {
                    //request sign in
                    m_ProxyCoordinator.RequestSignIn();
                    Thread.Sleep(5000); //let some time for the sign in window to get visible
                }
            }
            else
            {
                Thread.Sleep(3000);
            }
        } //end IPC_observer
        
        /// <summary>
        /// Maps Web API completion codes to the coordinator's codes; any value not listed becomes
        /// InternalError.
        /// </summary>
        SyveLor.Coordinator.UploadTaskCompletion TraslateCompletionCode(WebAPIClient.WebAPICommander.TaskCompletion completionCode)
        {
            switch (completionCode)
            {
                case WebAPIClient.WebAPICommander.TaskCompletion.Success: return SyveLor.Coordinator.UploadTaskCompletion.Success;
                case WebAPIClient.WebAPICommander.TaskCompletion.Failure: return SyveLor.Coordinator.UploadTaskCompletion.Failure;
                case WebAPIClient.WebAPICommander.TaskCompletion.TimeOut: return SyveLor.Coordinator.UploadTaskCompletion.TimeOut;
                case WebAPIClient.WebAPICommander.TaskCompletion.WrongXML: return SyveLor.Coordinator.UploadTaskCompletion.WrongServerAnswer;
                case WebAPIClient.WebAPICommander.TaskCompletion.ShellCommandError: return SyveLor.Coordinator.UploadTaskCompletion.ShellCommandError;
                case WebAPIClient.WebAPICommander.TaskCompletion.EmptyAnswer: return SyveLor.Coordinator.UploadTaskCompletion.EmptyAnswer;
                default: return SyveLor.Coordinator.UploadTaskCompletion.InternalError;
            }
        }

        /// <summary>
        /// Turns the last stage reached into its failure status; the default only applies to values
        /// outside the four members.
        /// </summary>
        SyveLor.Coordinator.UploadStatus GetFailedTask(ExecutedTask task)
        {
            switch (task)
            {
                case ExecutedTask.Announce: return SyveLor.Coordinator.UploadStatus.AnnounceFailure;
                case ExecutedTask.Complete: return SyveLor.Coordinator.UploadStatus.CompleteFailure;
                case ExecutedTask.Execute: return SyveLor.Coordinator.UploadStatus.ExecuteFailure;
                case ExecutedTask.Cancel: return SyveLor.Coordinator.UploadStatus.CancelFailure;
                default: return SyveLor.Coordinator.UploadStatus.AnnounceFailure;
            }
        }

        /// <summary>
        /// Requires session info and the Web API commander, runs Upload, and releases the commander
        /// only when it was obtained. On success it deletes the package and reports CompleteSuccess
        /// or CancelSuccess. On failure it reports the failed stage with a translated code. A
        /// contacts update is requested on every path.
        /// </summary>
        bool UploadPackage(string packageFile, string announcePackageFile, string packageFriendlyName)
        {
            bool bSuccess = false;
            string userID = "", sessionToken = "";
            if (m_ProxyCoordinator.GetUserSessionInfo(ref userID, ref sessionToken) == true)
            {
                WebAPIClient.WebAPICommander commander = null; //has the API methods
                int nTrials = 0;
                // Each failed GetWebAPI raises nTrials; the 20th failure breaks before sleeping,
                // so the wait is at most 19 sleeps of 1 s.
                while (m_ProxyCoordinator.GetWebAPI(ref commander) == false)
                {
                    nTrials = nTrials + 1;
                    if (nTrials == 20)
                    {
                        break; //getting out of the while cycle
                    }
                    Thread.Sleep(1000); //wait if the Web API interface is busy
                }
                
                // Relies on commander still being null when every GetWebAPI attempt failed.
                if(commander != null) //have the web interface
                {
                    WebAPIClient.WebAPICommander.TaskCompletion completionCode = WebAPIClient.WebAPICommander.TaskCompletion.Success;
                    ExecutedTask lastTask = ExecutedTask.Announce;
                    // Progress and any earlier cancel request are reset before this upload starts,
                    // so a stale cancel cannot end it at once.
                    m_ProxyCoordinator.SetUploadProgress("0");
                    m_ProxyCoordinator.ResetUploadCancelRequest();
                    bSuccess = Upload(userID, sessionToken, packageFriendlyName, announcePackageFile, packageFile, ref completionCode, ref lastTask, ref commander);
                    // Released right after Upload, before any file or status work, whatever Upload
                    // returned.
                    m_ProxyCoordinator.ReleaseWebAPI();

                    if (bSuccess == true)
                    {
                        // A cancelled upload also counts as success, so its package is deleted as
                        // well.
                        FileInfo MyFileInfo = new FileInfo(packageFile);
                        MyFileInfo.Delete();
                        // Upload returns true only after a complete or a cancel, so any other
                        // stage here means the cancel path.
                        if (lastTask == ExecutedTask.Complete)
                        {
                            m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.CompleteSuccess, SyveLor.Coordinator.UploadTaskCompletion.Success, packageFriendlyName);
                        }
                        else
                        {
                            m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.CancelSuccess, SyveLor.Coordinator.UploadTaskCompletion.Success, packageFriendlyName);
                        }
                    }
                    else
                    {
                        // Example: a failure during Execute_Result leaves lastTask as Execute,
                        // which gives ExecuteFailure plus the translated completionCode.
                        m_ProxyCoordinator.SetUploadInfo(GetFailedTask(lastTask), TraslateCompletionCode(completionCode), packageFriendlyName);
                        ProxyLogs.LogMessage(packageFriendlyName, "Failed to upload" + completionCode.ToString());
                    }
                }
                else
                {
                    m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.AnnounceFailure, SyveLor.Coordinator.UploadTaskCompletion.InternalError, packageFriendlyName);
                    ProxyLogs.LogMessage(packageFriendlyName, "Web Interface not available");
                }
            }
            else //the session info or email are empty
            {
                m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.AnnounceFailure, SyveLor.Coordinator.UploadTaskCompletion.InternalError, packageFriendlyName);
                ProxyLogs.LogMessage(packageFriendlyName, "No session info available");
            }
                
            // Runs whether the upload succeeded, failed, or never started.
            m_ProxyCoordinator.RequestContactsUpdate();

            return bSuccess;
        }

        /// <summary>
        /// Returns true only for a finished upload or a cancel whose call returned true.
        /// completionCode and lastTask are left at the last call made and stage reached, and
        /// UploadPackage reads them.
        /// </summary>
        bool Upload(string userID, string sessionToken, string packageFriendlyName, string announcementPackageFileName, string carrierPackageFileName, ref WebAPIClient.WebAPICommander.TaskCompletion completionCode, ref ExecutedTask lastTask, ref WebAPIClient.WebAPICommander commander)
        {
            string strPrintServerID = "";
            bool bSuccess = false;
            m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.AnnounceProgress, SyveLor.Coordinator.UploadTaskCompletion.InProgress, packageFriendlyName);
            bool bAnnounceSuccess = false;
            // The token held before the call is passed separately, because the field itself goes
            // by ref and the call may replace it.
            string authTokenParam = m_AuthorizationToken;
            if (commander.Upload_Announce(userID, sessionToken, authTokenParam, announcementPackageFileName, ref m_AuthorizationToken, ref strPrintServerID, ref completionCode, ref bAnnounceSuccess))
            {
                if (bAnnounceSuccess == true)
                {
                    m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.ExecuteProgress, SyveLor.Coordinator.UploadTaskCompletion.InProgress, packageFriendlyName);
                    // Set before Execute starts, so any failure from here on is reported as an
                    // execute failure rather than an announce failure.
                    lastTask = ExecutedTask.Execute;
                    if (commander.Upload_Execute_Start(userID, sessionToken, m_AuthorizationToken, carrierPackageFileName, strPrintServerID, ref completionCode))
                    {
                        // True means a cancel was requested. False also covers a progress call
                        // that failed or returned non-numeric text, and in that case the result
                        // query below still runs.
                        bool cancelFlag = WaitForUploadToComplete(ref completionCode, commander);
                        if (cancelFlag == true)
                        {
                            m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.CancelProgress, SyveLor.Coordinator.UploadTaskCompletion.InProgress, packageFriendlyName);
                            lastTask = ExecutedTask.Cancel;
                            bool cancelSuccessful = false;
                            if (commander.Upload_Execute_Cancel(userID, sessionToken, m_AuthorizationToken, strPrintServerID, ref completionCode, ref cancelSuccessful))
                            {
                                // Success follows the return value of Upload_Execute_Cancel alone.
                                bSuccess = true; //successfully cancelled, this is successfully UI cancelled
                            }
                        }
                        else
                        {
                            FileInfo MyCarrierPackageFileInfo = new FileInfo(carrierPackageFileName);
                            bool bDataTransferIsCompleted = false;
                            // The file's size in bytes is passed to the result and complete calls.
                            if (commander.Upload_Execute_Result(ref completionCode, ref bDataTransferIsCompleted, MyCarrierPackageFileInfo.Length))
                            {
                                if (bDataTransferIsCompleted == true)
                                {
                                    m_ProxyCoordinator.SetUploadInfo(SyveLor.Coordinator.UploadStatus.CompleteProgress, SyveLor.Coordinator.UploadTaskCompletion.InProgress, packageFriendlyName);
                                    // Only reached when the server reports the transfer as
                                    // complete; success then needs the call to return true and
                                    // bCompleteSuccessful to be true.
                                    lastTask = ExecutedTask.Complete;
                                    bool bCompleteSuccessful = false;
                                    if (commander.Upload_Complete(userID, sessionToken, m_AuthorizationToken, strPrintServerID, MyCarrierPackageFileInfo.Length, ref completionCode, ref bCompleteSuccessful))
                                    {
                                        if (bCompleteSuccessful == true)
                                        {
                                            bSuccess = true; //this is a successfully UI upload.
                                        }
                                        else
                                        {
                                            ProxyLogs.LogMessage("Upload", "Upload_Complete returned false in bCompleteSuccessful");
                                        }
                                    }
                                    else
                                    {
                                        ProxyLogs.LogMessage("Upload", "Upload_Complete failed");
                                    }
                                }
                                else
                                {
                                    ProxyLogs.LogMessage("Upload", "Upload_Execute_Result failed");
                                }
                            }
                        }
                    }
                    else
                    {
                        ProxyLogs.LogMessage("Upload", "Upload_Execute_Start failed");
                    }//execute start (upload)                                                
                }
                else
                {
                    ProxyLogs.LogMessage("Upload", "Upload_Announce failed");
                }
            }
            // Stays false for every path that ends in a log message or for a failed announce call.
            return bSuccess; //this is a successfully UI upload.
        }

        /// <summary>
        /// Polls progress once a second until a cancel is requested, progress reaches 100, the
        /// progress call fails or its text is not a number. Returns true only when the loop ended because of a cancel
        /// request.
        /// </summary>
        bool WaitForUploadToComplete(ref WebAPIClient.WebAPICommander.TaskCompletion completionCode, WebAPIClient.WebAPICommander commander)
        {
            bool bUploadIsCanceled = false;
            while (true)
            {
                // The cancel request is checked before each progress query, so with the 1 s sleep
                // it is seen within about a second.
                bUploadIsCanceled = m_ProxyCoordinator.IsUploadCancelRequested();
                if (bUploadIsCanceled == true)
                {
                    break; //nothing to check if the upload was canceled
                }
                else
                {
                    string progress = "";
                    if (commander.Upload_Execute_Progress(ref progress, ref completionCode) == false)
                    {
                        ProxyLogs.LogMessage("Upload", "Cannot get upload progress. Stopping...");
                        break; //abort because an error on the progress                       
                    }
                    // Parsing uses the invariant culture, and text that is not a number stops polling.
                    // Progress at or above 100 ends the wait.
                    double dProgress;
                    if (double.TryParse(progress, NumberStyles.Float, CultureInfo.InvariantCulture, out dProgress) == false)
                    {
                        ProxyLogs.LogMessage("Upload", "Cannot read upload progress. Stopping...");
                        break; //abort because the progress is not a number
                    }
                    if(dProgress >= 100d)
                    {
                        break; //End if 100% was reached
                    }
                    
		            //else still in progress, sleep and perform new inquiry about job progress
                    m_ProxyCoordinator.SetUploadProgress(progress);
                    // The progress shown is the text from the server exactly as returned, sent
                    // before each wait.
                    Thread.Sleep(1000);
                }
            }
            return bUploadIsCanceled;
        }

    }//end UploaderProcess

  
}
