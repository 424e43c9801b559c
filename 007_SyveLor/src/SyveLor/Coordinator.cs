/*
 * Holds the shared state that the upload service's parts read and change: the typed-in login, the
 * signed-in session, the session and uploader states, a queue of package files to upload, the web
 * API handle, manual HTTP proxy settings and a CIP flag. It also sends remote print requests for
 * uploaded jobs. Each group of fields has its own Mutex, and each setter updates its fields and
 * raises the matching change event while still holding that lock, so handlers run on the caller's
 * thread inside it. Changes of the logged-in flag and of the CIP flag are also pulsed on named
 * system events for waiters outside this object. Logging out cancels the current upload and drops
 * pending items, going offline stops unfinished items instead, and restoring a saved session
 * status puts stopped items back to pending.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AlviVo;

using EldaRel;

namespace SyveLor
{
    /// <summary>
    /// Implements ICoordinator as one object used by callers on several threads; most state sits
    /// behind a per-group Mutex, while the web API handle is claimed through an Interlocked flag.
    /// </summary>
    public class Coordinator : ICoordinator
    {
        /// <summary>
        /// Proxy: Request that can be done to the proxy, or will be done.
        /// </summary>
        public enum ProxyRequests
        {
            /// <summary>
            /// No pending request.
            /// </summary>
            None,

            /// <summary>
            /// Show status bar icon.
            /// </summary>
            ShowStatus
        }

        /// <summary>
        /// Uploader: Current state of the uploader.
        /// </summary>
        public enum UploaderStatus
        {
            /// <summary>
            /// No pending uploads.
            /// </summary>
            Idle,

            /// <summary>
            /// Uploading a file or checking the results.
            /// </summary>
            Working,

            /// <summary>
            /// Pending uploads awake when sign-in succeeds.
            /// </summary>
            WaitingToAwakeOnSignIn,

            /// <summary>
            /// Pending uploads awake when offlline mode is disabled.
            /// </summary>
            Offline
        }

        /// <summary>
        /// Upload status for each item in the queue.
        /// </summary>
        public enum UploadStatus
        {
            /// <summary>
            /// Upload in progress.
            /// </summary>
            InProgress, 

            /// <summary>
            /// Upload failed (aggregated) .Detailed info in UploadCompletion.
            /// </summary>
            Failed,

            /// <summary>
            /// Upload stopped by offline or crash conditions.
            /// </summary>
            Stopped,

            /// <summary>
            /// Pending for upload.
            /// </summary>
            Pending, 

            /// <summary>
            /// Upload cancelled by the end user.
            /// </summary>
            Cancelled, 

            /// <summary>
            /// Upload completed. At this point the file is sent for past.
            /// </summary>
            Completed, 

            /// <summary>
            /// Upload stored in Carrier-side.
            /// </summary>
            Stored
        };

        /// <summary>
        /// Completion code for each upload item.
        /// </summary>
        public enum UploadCompletion
        {
            /// <summary>
            /// Upload not finished yet.
            /// </summary>
            NotCompleted,

            /// <summary>
            /// Finished well, upload success.
            /// </summary>
            Success,

            /// <summary>
            /// Upload failed when starting (not server side error)
            /// </summary>
            FailedToStart,

            /// <summary>
            /// Very slow network or upload failed by client-side communication problem.
            /// </summary>
            TimeOut, 

            /// <summary>
            /// Upload failed with Server error code 412.
            /// </summary>
            QuotaExceeded,

            /// <summary>
            /// WebApi features cannot be executed by invalid session.
            /// </summary>
            SessionExpired,

            /// <summary>
            /// Any other type of error. 
            /// </summary>
            InternalError
        }

        /// <summary>
        /// Current status of the user interface.
        /// </summary>
        public enum UserSessionStatus
        {
            /// <summary>
            /// User not signed.
            /// </summary>
            NotSigned,

            /// <summary>
            /// Offline mode: no Internet connection, uploads will be disabled.
            /// </summary>
            OffLine,

            /// <summary>
            /// RequestedUserData is the state RequestSignIn moves to from NotSigned or
            /// SignOutSucess.
            /// </summary>
            RequestedUserData,
            RequestUserDataInProgress,
            RequestUserDataCancelled,

            /// <summary>
            /// Sing-in process in progress.
            /// </summary>
            RequestedSignIn,

            /// <summary>
            /// Sign-out process in progress.
            /// </summary>
            RequestedSignOut,
            RequestCloseSession,
            RequestCloseExpiredSession,

            /// <summary>
            /// Login process ongoing.
            /// </summary>
            SignInProgress,

            /// <summary>
            /// Login succeeded.
            /// </summary>
            SignInSucess,

            /// <summary>
            /// Login failed.
            /// </summary>
            SignInWrongCredentials,

            /// <summary>
            /// Login failed due network error or timeout.
            /// </summary>
            SignInTimeOut,

            /// <summary>
            /// Login failed due server error.
            /// </summary>
            SignInInternalError,

            /// <summary>
            /// Sign-in process cancelled by the end user.
            /// </summary>
            SignInNotVerified,

            /// <summary>
            /// Logout ongoing.
            /// </summary>
            SignOutProgress,

            /// <summary>
            /// Logout succeeded.
            /// </summary>
            SignOutSucess,

            /// <summary>
            /// Logout failed due an invalid session token or user id.
            /// </summary>
            SignOutWrongUserId,

            /// <summary>
            /// Logout failed due network error or timeout.
            /// </summary>
            SignOutTimeOut,

            /// <summary>
            /// Logout failed due server error.
            /// </summary>
            SignOutInternalError, 

            /// <summary>
            /// Login failed with error code 403 on other WebApi features.
            /// </summary>
            ExpiredSession, 

            /// <summary>
            /// Sign-in process has been cancelled and logout completed.
            /// </summary>
            CloseSessionCompleted,
        }

        public enum PrintStatus
        {
            None,

            SendingToPrinter,

            SentToPrinter,

            PrintingViaCloudCancelled,

            FailedToPrint
        }

        /// <summary>
        /// Record of one queued upload: its two package files, display name, whether it is a remote
        /// print job, its progress, and the identifiers and print settings gathered while it is
        /// uploaded and printed. It has no locking of its own; the coordinator's per-item accessors
        /// reach it through m_uploadQueue while holding m_accessUploadStatusMutex.
        /// </summary>
        public class UploadItemStatus
        {
            /// <summary>
            /// New items start Pending and NotCompleted with zero progress and empty ids. The total
            /// size is read once here from the carrier package, so a carrier file that is missing
            /// at this point leaves UploadSizeinBytes at 0 for the item's whole life.
            /// </summary>
            public UploadItemStatus(string displayName, string announcePackage, string carrierPackage, bool isRemotePrint)
            {
                IsRemotePrint = isRemotePrint;
                CarrierPackage = carrierPackage;
                AnnouncePackage = announcePackage;

                DisplayName = displayName;
                Status = UploadStatus.Pending;
                Completion = UploadCompletion.NotCompleted;
                BytesUploaded = 0;
                UploadSizeinBytes = 0;

                if (File.Exists(carrierPackage))
                {
                    // Opens the file only to read its length and closes it at once; the announce
                    // package is not measured, so the reported total covers the carrier file
                    // alone.
                    FileStream fileInfo = File.Open(carrierPackage, FileMode.Open);
                    UploadSizeinBytes = fileInfo.Length;
                    fileInfo.Close();
                }

                UploadedEventUuid = string.Empty;
                RemotePrintEventUuid = string.Empty;
                RemotePrinterId = string.Empty;
                PrintTicket = string.Empty;
            }

            public string DisplayName
            {
                get;
                private set;
            }

            public UploadStatus Status
            {
                get;
                set;
            }

            public UploadCompletion Completion
            {
                get;
                set;
            }

            /// <summary>
            /// Written by SetUploadProgress; RestoreUserSessionStatus resets it to 0 when a stopped
            /// item goes back to Pending.
            /// </summary>
            public long BytesUploaded
            {
                get;
                set;
            }

            /// <summary>
            /// Fixed at construction. GetUploadProgress pairs it with BytesUploaded, so 2,500,000
            /// uploaded of 10,000,000 means a quarter is done.
            /// </summary>
            public long UploadSizeinBytes
            {
                get;
                private set;
            }

            public string AnnouncePackage
            {
                get;
                private set;
            }

            public string CarrierPackage
            {
                get;
                private set;
            }

            public bool IsRemotePrint
            {
                get;
                private set;
            }

            /// <summary>
            /// Empty until SetUploadEventUuid is called; PrintUploadedJobRemotely uses it as the
            /// event id when no remote print event uuid has been stored yet.
            /// </summary>
            public string UploadedEventUuid
            {
                get;
                set;
            }

            /// <summary>
            /// Holds the operation id returned by a successful remote print; once it is set, it
            /// replaces UploadedEventUuid as the event id in later print requests for the item.
            /// </summary>
            public string RemotePrintEventUuid
            {
                get;
                set;
            }

            /// <summary>
            /// Cached printer id. PrintUploadedJobRemotely fills it from the .dat side file on
            /// first use and reuses it afterwards, because that file is deleted after it is read.
            /// </summary>
            public string RemotePrinterId
            {
                get;
                set;
            }

            /// <summary>
            /// Cached XML print ticket, filled from the .xml side file on first use for the same
            /// reason.
            /// </summary>
            public string PrintTicket
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Names of the system-wide named events pulsed by OnUserIsLoggedChanged and
        /// OnCipValueChanged; because the events are named, every process that opens an event with
        /// the same name shares it.
        /// </summary>
        private const string SessionChangeEventName = "HPServiceDriverSessionStatusChange";
        private const string CipValueChangeEventName = "HPServiceDriverCipValueChange";

        /// <summary>
        /// Creates one Mutex per group of state and loads the user name, CIP flag, proxy address
        /// and proxy credentials from ConfigRegistry. It starts signed out with an idle uploader
        /// and an empty queue. The password is not loaded, so GetLoginInfo returns false until
        /// SetUserInfo supplies one.
        /// </summary>
        public Coordinator()
        {
            m_accessProxyRequestsMutex = new Mutex();
            m_accessUserInfoMutex = new Mutex();
            m_accessUserSessionStatusMutex = new Mutex();
            m_accessUserSessionMutex = new Mutex();
            m_accessUploadStatusMutex = new Mutex();
            m_accessUploaderStatusMutex = new Mutex();
            m_accessQueueDialogMutex = new Mutex();
            m_accessCipValueMutex = new Mutex();
            m_accessManualHttpProxySettingsMutex = new Mutex();
            m_bWebApiBusy = 0;

            m_pendingProxyRequest = ProxyRequests.None;
            m_userName = ConfigRegistry.GetUserName();
            m_password = "";
            m_sessionExpires = true;
            m_userSessionStatus = m_savedUserSessionStatus = UserSessionStatus.NotSigned;
            m_bIsUserLogged = false;
            m_bLoginFromProxy = false;
            m_userID = "";
            m_sessionToken = "";
            m_uploaderStatus = UploaderStatus.Idle;
            m_uploadQueue = new Dictionary<string, UploadItemStatus>();
            m_indexedUploadQueue = new List<string>();
            m_isCancelRequested = false;
            m_bIsQueueDialogOpen = false;
            m_cipValue = ConfigRegistry.GetCipValue();
            m_webApi = null;

            // Both events start non-signalled and reset manually, so a Set releases every waiter
            // until the matching Reset.
            m_changeUserSessionSignal = new EventWaitHandle(false, EventResetMode.ManualReset, SessionChangeEventName);
            m_changeCipValueSignal = new EventWaitHandle(false, EventResetMode.ManualReset, CipValueChangeEventName);

            ConfigRegistry.GetHttpProxyCredentials(out m_manualProxyUsername, out m_manualProxyPassword);
            ConfigRegistry.GetManualProxy(out m_manualProxyName, out m_manualProxyPort);
        }

        // Proxy requests
        public void              SetProxyRequest(ProxyRequests request)
        {
            using (new TimeoutMutex(m_accessProxyRequestsMutex))
            {
                m_pendingProxyRequest = request;
                OnPendingProxyRequestChanged(m_pendingProxyRequest);
            }
        }

        public void              GetProxyRequest(out ProxyRequests request)
        {
            using (new TimeoutMutex(m_accessProxyRequestsMutex))
            {
                request = m_pendingProxyRequest;
            }
        }

        // User input info
        public void              SetUserInfo(string userName, string password, bool sessionExpires)
        {
            using (new TimeoutMutex(m_accessUserInfoMutex))
            {
                m_userName = userName;
                m_password = password;
                m_sessionExpires = sessionExpires;
                OnUserNameChanged(m_userName);
                OnPasswordChanged(m_password);
                OnSessionExpiresChanged(m_sessionExpires);
            }
        }

        /// <summary>
        /// Returns true only when both the user name and the password are non-empty; the out values
        /// are filled either way.
        /// </summary>
        public bool              GetLoginInfo(out string userName, out string password, out bool sessionExpires)
        {
            using (new TimeoutMutex(m_accessUserInfoMutex))
            {
                userName = m_userName;
                password = m_password;
                sessionExpires = m_sessionExpires;

            }
            return ((userName.Length > 0) && (password.Length > 0));
        }

        /// <summary>
        /// True only for a non-empty stored name; the password is not checked here.
        /// </summary>
        public bool              GetUsername(out string userName)
        {
            using (new TimeoutMutex(m_accessUserInfoMutex))
            {
                userName = m_userName;
            }
            return (userName.Length > 0);
        }

        public bool              DoesSessionExpires()
        {
            bool doesIt;

            using (new TimeoutMutex(m_accessUserInfoMutex))
            {
                doesIt = m_sessionExpires;
            }

            return doesIt;
        }


        /// <summary>
        /// Storing a session always marks the user as logged in, whatever the values.
        /// OnUserIsLoggedChanged then pulses the session signal and clears the cancel flag. It
        /// calls IsUserLogged back on this thread while m_accessUserSessionMutex is held, which
        /// relies on Mutex being reentrant for its owning thread.
        /// </summary>
        public void              SetUserSessionInfo(string userID, string sessionToken)
        {
            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                m_userID = userID;
                m_sessionToken = sessionToken;
                m_bIsUserLogged = true;
                OnUserIdChanged(m_userID);
                OnSessionTokenChanged(m_sessionToken);
                OnUserIsLoggedChanged(m_bIsUserLogged);
            }
        }

        /// <summary>
        /// Clearing the session marks the user as logged out. OnUserIsLoggedChanged then sets the
        /// cancel flag and deletes every Pending item, both from the queue and from disk.
        /// </summary>
        public void              DeleteUserSessionInfo()
        {
            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                m_userID = "";
                m_sessionToken = "";
                m_bIsUserLogged = false;
                OnUserIdChanged(m_userID);
                OnSessionTokenChanged(m_sessionToken);
                OnUserIsLoggedChanged(m_bIsUserLogged);
            }
        }

        /// <summary>
        /// True only when both the user id and the session token are non-empty, so it is never true
        /// right after DeleteUserSessionInfo.
        /// </summary>
        public bool              GetUserSessionInfo(out string userId, out string sessionToken)
        {
            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                userId = m_userID;
                sessionToken = m_sessionToken;
            }
            return ((userId.Length > 0) && (sessionToken.Length > 0));
        }

        public bool              IsUserLogged()
        {
            bool logged;

            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                logged = m_bIsUserLogged;
            }

            return logged;
        }

        /// <summary>
        /// Sets the flag read by IsLoggedFromUploader and raises UserIsLoggedFromProxyChanged under
        /// the same mutex as the session fields.
        /// </summary>
        public void              SetLoginFromUploader(bool bLoginFromProxy)
        {
            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                m_bLoginFromProxy = bLoginFromProxy;
                OnUserIsLoggedFromProxyChanged(m_bLoginFromProxy);
            }
        }

        public bool              IsLoggedFromUploader()
        {
            bool active;

            using (new TimeoutMutex(m_accessUserSessionMutex))
            {
                active = m_bLoginFromProxy;
            }
            return active;
        }

        /// <summary>
        /// After construction only this setter changes m_uploaderStatus; NotifyEndUpload raises an
        /// Idle event without changing the field.
        /// </summary>
        public void              SetUploaderStatus(UploaderStatus newStatus)
        {
            using (new TimeoutMutex(m_accessUploaderStatusMutex))
            {
                m_uploaderStatus = newStatus;
                OnUploaderStatusChanged(m_uploaderStatus);
            }
        }

        public void              GetUploaderStatus(out UploaderStatus currentStatus)
        {
            using (new TimeoutMutex(m_accessUploaderStatusMutex))
            {
                currentStatus = m_uploaderStatus;
            }
        }

        /// <summary>
        /// Registers a new item under a fresh GUID string. The id is appended to
        /// m_indexedUploadQueue to keep arrival order, and the record goes into m_uploadQueue. Both
        /// events fire before the lock is released, so handlers already see the item present. The
        /// returned id is the key every other per-item method takes.
        /// </summary>
        public string            AddNewUploadItem(string displayName, string announcePackage, string carrierPackage, bool isRemotePrint)
        {
            string newItemID = null;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                newItemID = Guid.NewGuid().ToString();
                m_indexedUploadQueue.Add(newItemID);
                m_uploadQueue[newItemID] = new UploadItemStatus(displayName, announcePackage, carrierPackage, isRemotePrint);
                OnNewUploadAdded(newItemID, displayName, announcePackage, carrierPackage, isRemotePrint, m_uploadQueue[newItemID].UploadSizeinBytes);
                OnUploadStatusChanged(newItemID, m_uploadQueue[newItemID].Status, m_uploadQueue[newItemID].Completion);
            }
            return newItemID;
        }

        /// <summary>
        /// Returns false when the id is unknown or the item is InProgress. Otherwise it deletes
        /// both package files from disk and removes the id from both the ordered list and the
        /// dictionary, keeping the two collections in step.
        /// </summary>
        public bool              DeleteUploadItem(string itemId)
        {
            bool done = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    if (m_uploadQueue[itemId].Status == UploadStatus.InProgress)
                        return false;

                    File.Delete(m_uploadQueue[itemId].AnnouncePackage);
                    File.Delete(m_uploadQueue[itemId].CarrierPackage);

                    m_indexedUploadQueue.Remove(itemId);
                    m_uploadQueue.Remove(itemId);
                    done = true;
                    OnUploadDeleted(itemId);
                }
            }

            return done;
        }

        /// <summary>
        /// Marks an item Stored and raises its status event plus an uploader Idle event, while
        /// m_uploaderStatus itself keeps its value. The item must exist, because the dictionary
        /// indexer throws KeyNotFoundException for an unknown id.
        /// </summary>
        public void              NotifyEndUpload(string uploadItem)
        {
            m_uploadQueue[uploadItem].Status = UploadStatus.Stored;
            OnUploadStatusChanged(uploadItem, m_uploadQueue[uploadItem].Status, m_uploadQueue[uploadItem].Completion);
            OnUploaderStatusChanged(UploaderStatus.Idle);
        }

        /// <summary>
        /// Returns a snapshot copy of the ids in dictionary enumeration order, which need not match
        /// arrival order. Callers loop over the copy, so they can delete or change items while
        /// iterating; for arrival order use GetIndexedUploadQueue.
        /// </summary>
        public string[]          GetUploadItemList()
        {
            string[] uploads;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                uploads = new string[m_uploadQueue.Count];
                int i = 0;
                foreach (KeyValuePair<string, UploadItemStatus> keyValue in m_uploadQueue)
                {
                    uploads[i++] = keyValue.Key;
                }
            }
            return uploads;
        }

        /// <summary>
        /// Copies the ids in the order AddNewUploadItem appended them: items added as A, B, C, with
        /// B later deleted, come back as A, C.
        /// </summary>
        public string[]          GetIndexedUploadQueue()
        {
            string[] uploads;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                uploads = new string[m_indexedUploadQueue.Count];
                int i = 0;
                foreach (string id in m_indexedUploadQueue)
                {
                    uploads[i++] = id;
                }
            }
            return uploads;
        }

        /// <summary>
        /// Like the other per-item accessors below, returns false for an unknown id and then leaves
        /// the output at its empty default.
        /// </summary>
        public bool              GetUploadItemDisplayName(string itemId, out string displayName)
        {
            bool retVal = false;

            displayName = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    displayName = m_uploadQueue[itemId].DisplayName;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reports the remote-print purpose fixed when the item was added; it is false both for
        /// plain uploads and for unknown ids, so the return value tells these two apart.
        /// </summary>
        public bool              GetUploadItemPurpose(string itemId, out bool isRemotePrinting)
        {
            bool retVal = false;

            isRemotePrinting = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    isRemotePrinting = m_uploadQueue[itemId].IsRemotePrint;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Replaces status and completion together and raises UploadStatusChanged only when the id
        /// exists. No transition is checked, so any status may follow any other.
        /// </summary>
        public bool              SetUploadInfo(string itemId, UploadStatus status, UploadCompletion completion)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].Status = status;
                    m_uploadQueue[itemId].Completion = completion;
                    retVal = true;
                    OnUploadStatusChanged(itemId, status, completion);
                }
            }
            return retVal;
        }

        /// <summary>
        /// For an unknown id the outputs are Failed and NotCompleted and the result is false.
        /// Callers that ignore the result, such as RestoreUserSessionStatus, therefore treat an
        /// item that has vanished as Failed rather than Stopped.
        /// </summary>
        public bool              GetUploadInfo(string itemId, out UploadStatus status, out UploadCompletion completion)
        {
            bool retVal = false;

            status = UploadStatus.Failed;               // Init output
            completion = UploadCompletion.NotCompleted;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    status = m_uploadQueue[itemId].Status;
                    completion = m_uploadQueue[itemId].Completion;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The per-item id and print-setting setters from here store the value without raising any
        /// event, unlike the status and progress setters.
        /// </summary>
        public bool              SetUploadEventUuid(string itemId, string uploadEventUuid)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].UploadedEventUuid = uploadEventUuid;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              GetUploadEventUuid(string itemId, out string uploadEventUuid)
        {
            bool retVal = false;

            uploadEventUuid = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    uploadEventUuid = m_uploadQueue[itemId].UploadedEventUuid;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              GetRemotePrintEventUuid(string itemId, out string remotePrintEventUuid)
        {
            bool retVal = false;

            remotePrintEventUuid = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    remotePrintEventUuid = m_uploadQueue[itemId].RemotePrintEventUuid;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              SetRemotePrintEventUuid(string itemId, string remotePrintEventUuid)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].RemotePrintEventUuid = remotePrintEventUuid;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              GetRemotePrinterId(string itemId, out string printerId)
        {
            bool retVal = false;

            printerId = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    printerId = m_uploadQueue[itemId].RemotePrinterId;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              SetRemotePrinterId(string itemId, string printerId)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].RemotePrinterId = printerId;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              GetPrintTicket(string itemId, out string printTicket)
        {
            bool retVal = false;

            printTicket = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    printTicket = m_uploadQueue[itemId].PrintTicket;
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool              SetPrintTicket(string itemId, string printTicket)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].PrintTicket = printTicket;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Stores the byte count as given, without comparing it to UploadSizeinBytes, and raises
        /// UploadProgressChanged.
        /// </summary>
        public bool              SetUploadProgress(string itemId, long bytesUploaded)
        {
            bool retVal = false;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    m_uploadQueue[itemId].BytesUploaded = bytesUploaded;
                    retVal = true;
                    OnUploadProgressChanged(itemId, bytesUploaded);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Both counts are 0 for an unknown id. The total is also 0 when the carrier file was
        /// missing at creation, so a caller dividing uploaded bytes by the total has to handle a
        /// zero.
        /// </summary>
        public bool              GetUploadProgress(string itemId, out long bytesUploaded, out long totalBytes)
        {
            bool retVal = false;

            bytesUploaded = 0;
            totalBytes = 0;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    bytesUploaded = m_uploadQueue[itemId].BytesUploaded;
                    totalBytes = m_uploadQueue[itemId].UploadSizeinBytes;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the two package paths given to AddNewUploadItem; these are the files
        /// DeleteUploadItem removes from disk.
        /// </summary>
        public bool              GetUploadFiles(string itemId, out string announcePackage, out string carrierPackage)
        {
            bool retVal = false;

            announcePackage = string.Empty;
            carrierPackage = string.Empty;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                if (m_uploadQueue.ContainsKey(itemId))
                {
                    announcePackage = m_uploadQueue[itemId].AnnouncePackage;
                    carrierPackage = m_uploadQueue[itemId].CarrierPackage;
                    retVal = true;

                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads a single flag for the whole queue, not one per item. RequestCancelForCurrentUpload
        /// and a logout set it; ResetCancelRequest and a login clear it.
        /// </summary>
        public bool              IsUploadCancelRequested()
        {
            bool requested;

            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                requested = m_isCancelRequested;
            }
            return requested;
        }

        public void              ResetCancelRequest()
        {
            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                m_isCancelRequested = false;
            }
        }

        /// <summary>
        /// Only sets the flag; it neither raises UploadCancelRequestedChanged nor changes any
        /// item's status.
        /// </summary>
        public void              RequestCancelForCurrentUpload()
        {
            using (new TimeoutMutex(m_accessUploadStatusMutex))
            {
                m_isCancelRequested = true;
            }
        }

        // Application Server comunication Web API.
        public bool              SetWebApi(ObvaTo.IWebApiCommander webApi)
        {
            // Swaps the handle only when no caller holds it: the Interlocked.Exchange claims the
            // flag, the handle is stored and the flag is freed again. While a GetWebApi caller has
            // not yet called ReleaseWebApi, it returns false and stores nothing.
            bool bFree = false;

            if (0 == Interlocked.Exchange(ref m_bWebApiBusy, 1))
            {
                m_webApi = webApi;
                Interlocked.Exchange(ref m_bWebApiBusy, 0);
                bFree = true;
            }
            return bFree;
        }

        /// <summary>
        /// Hands out the handle as a try-lock. On success the flag stays at 1, so the caller owns
        /// the handle and must call ReleaseWebApi. On false the handle is busy and webApi is null.
        /// Two calls in a row with no release between them return true, then false.
        /// </summary>
        public bool              GetWebApi(out ObvaTo.IWebApiCommander webApi)
        {
            bool bFree = false;
            webApi = null;

            if (0 == Interlocked.Exchange(ref m_bWebApiBusy, 1))
            {
                webApi = m_webApi;
                bFree = true;
            }
            return bFree;
        }

        /// <summary>
        /// Reads the handle without claiming the flag, so it works even while another caller owns
        /// it.
        /// </summary>
        public void              GetWebApiForInfo(out ObvaTo.IWebApiCommander webApi)
        {
            webApi = m_webApi;
        }

        /// <summary>
        /// Sets the flag back to 0 unconditionally, whether or not this caller was the one that
        /// claimed it.
        /// </summary>
        public void              ReleaseWebApi()
        {
            Interlocked.Exchange(ref m_bWebApiBusy, 0);
        }

        // Http Proxy settings
        public bool              IsAutomaticProxy()
        {
            // An empty manual proxy name means the automatic proxy is in use; the port and
            // credentials are not consulted.
            bool automatic;

            using (new TimeoutMutex(m_accessManualHttpProxySettingsMutex))
            {
                automatic = (m_manualProxyName.Length == 0);
            }

            return automatic;
        }

        /// <summary>
        /// Stores all four values. OnWebProxyChanged then persists them to ConfigRegistry and
        /// replaces the web API handle, all while the proxy settings mutex is held.
        /// </summary>
        public void              SetManualHttpProxy(string url, string port, string username, string password)
        {
            using (new TimeoutMutex(m_accessManualHttpProxySettingsMutex))
            {
                m_manualProxyName = url;
                m_manualProxyPort = port;
                m_manualProxyUsername = username;
                m_manualProxyPassword = password;

                OnWebProxyChanged(m_manualProxyName, m_manualProxyPort, m_manualProxyUsername, m_manualProxyPassword);
            }
        }

        public void              GetManualHttpProxy(out string url, out string port, out string proxyUserName, out string password)
        {
            using (new TimeoutMutex(m_accessManualHttpProxySettingsMutex))
            {
                url = m_manualProxyName;
                port = m_manualProxyPort;
                proxyUserName = m_manualProxyUsername;
                password = m_manualProxyPassword;
            }
        }

        // User status in upload service.
        public void              RequestSignIn()
        {
            // Starts a sign-in only from NotSigned or SignOutSucess, by moving to
            // RequestedUserData. From any other state, including a sign-in already under way, it
            // does nothing and raises no event.
            using (new TimeoutMutex(m_accessUserSessionStatusMutex))
            {
                if ((UserSessionStatus.NotSigned == m_userSessionStatus) || (UserSessionStatus.SignOutSucess == m_userSessionStatus))
                {
                    m_userSessionStatus = UserSessionStatus.RequestedUserData;
                    OnUserSessionStatusChanged(m_userSessionStatus);
                }
            }
        }

        public void              SetUserSessionStatus(UserSessionStatus newStatus)
        {
            // Accepts any status, with no transition check. It holds
            // m_accessUserSessionStatusMutex while GetUploadItemList, GetUploadInfo and
            // SetUploadInfo take m_accessUploadStatusMutex inside it.
            using (new TimeoutMutex(m_accessUserSessionStatusMutex))
            {
                m_userSessionStatus = newStatus;

                // Going offline stops every item except those already Stored, Failed, Completed or
                // Cancelled. RestoreUserSessionStatus then puts the stopped items back to Pending.
                if (newStatus == UserSessionStatus.OffLine)
                {
                    string[] uploads = GetUploadItemList();

                    // When is not possible to communicate with Server, all current uploads are stopped.
                    foreach (string uploadId in uploads)
                    {
                        UploadStatus status;
                        UploadCompletion completion;

                        bool bRetVal = GetUploadInfo(uploadId, out status, out completion);
                        // An InProgress or Pending item becomes Stopped and NotCompleted here. An
                        // item that is already Stopped also passes the test, so it is rewritten
                        // and raises one more status event.
                        if (bRetVal && (status != UploadStatus.Stored) && (status != UploadStatus.Failed) &&
                            (status != UploadStatus.Completed) && (status != UploadStatus.Cancelled))
                        {
                            this.SetUploadInfo(uploadId, UploadStatus.Stopped, UploadCompletion.NotCompleted);
                        }
                    }
                }

                switch (newStatus)
                {
                    // Going offline also clears the logged-in flag, and OnUserIsLoggedChanged then
                    // sets the cancel flag. Its sweep of Pending items finds none, because the
                    // loop above has already turned them into Stopped, so offline items are kept
                    // rather than deleted.
                    case UserSessionStatus.OffLine:      m_bIsUserLogged = false;
                                                         OnUserIsLoggedChanged(m_bIsUserLogged);
                                                         break;
                }
                // The status event is raised last, after the item and logged-in events, so its
                // handlers already see the stopped items and the cleared flag.
                OnUserSessionStatusChanged(m_userSessionStatus);
            }
        }

        public UserSessionStatus GetUserSessionStatus()
        {
            UserSessionStatus current;

            using (new TimeoutMutex(m_accessUserSessionStatusMutex))
            {
                current = m_userSessionStatus;
            }
            return current;
        }

        /// <summary>
        /// Copies the current status into m_savedUserSessionStatus so that RestoreUserSessionStatus
        /// can return to it; for example, save while SignInSucess, go OffLine, then restore.
        /// </summary>
        public void              SaveUserSessionStatus()
        {
            using (new TimeoutMutex(m_accessUserSessionStatusMutex))
            {
                m_savedUserSessionStatus = m_userSessionStatus;
                OnSavedUserSessionStatusChanged(m_savedUserSessionStatus);
            }
        }

        public void              RestoreUserSessionStatus()
        {
            using (new TimeoutMutex(m_accessUserSessionStatusMutex))
            {
                // Each Stopped item has its progress reset to 0 and goes back to Pending and
                // NotCompleted, so progress reported for it counts from zero again.
                string[] uploads = GetUploadItemList();

                foreach (string uploadId in uploads)
                {
                    UploadStatus status;
                    UploadCompletion completion;

                    GetUploadInfo(uploadId, out status, out completion);
                    if (status == UploadStatus.Stopped)
                    {
                        this.SetUploadProgress(uploadId, 0);
                        this.SetUploadInfo(uploadId, UploadStatus.Pending, UploadCompletion.NotCompleted);
                    }
                }

                // Only a saved SignInSucess sets the logged-in flag again, and its event clears
                // the cancel flag; any other saved status leaves the flag as it is. Trace: save at
                // SignInSucess, go OffLine (flag false, items Stopped), then restore (items
                // Pending, flag true, cancel cleared, status SignInSucess).
                switch (m_savedUserSessionStatus)
                {
                    case UserSessionStatus.SignInSucess: m_bIsUserLogged = true;
                                                         OnUserIsLoggedChanged(m_bIsUserLogged);
                                                         break;
                }
                m_userSessionStatus = m_savedUserSessionStatus;
                OnUserSessionStatusChanged(m_userSessionStatus);
            }
        }

        // Status of upload queue dialog
        public bool              IsQueueDialogOpen()
        {
            bool bIsOpen;

            using (new TimeoutMutex(m_accessQueueDialogMutex))
            {
                bIsOpen = m_bIsQueueDialogOpen;
            }
            return bIsOpen;
        }

        /// <summary>
        /// Records whether the queue dialog is open and raises IsQueueDialogOpenChanged, even when
        /// the value is unchanged.
        /// </summary>
        public void              SetQueueDialogOpenStatus(bool bIsOpen)
        {
            using (new TimeoutMutex(m_accessQueueDialogMutex))
            {
                m_bIsQueueDialogOpen = bIsOpen;
                OnQueueDialogOpenChanged(m_bIsQueueDialogOpen);
            }
        }

        // CIP value
        public bool              GetCipValue()
        {
            bool value;

            using (new TimeoutMutex(m_accessCipValueMutex))
            {
                value = m_cipValue;
            }
            return value;
        }

        /// <summary>
        /// Persists the value to ConfigRegistry before raising the event and pulsing the named CIP
        /// event, so the stored value is already updated when the event and the pulse go out.
        /// </summary>
        public void              SetCipValue(bool cipValue)
        {
            using (new TimeoutMutex(m_accessCipValueMutex))
            {
                m_cipValue = cipValue;
                ConfigRegistry.SetCipValue(cipValue);
                OnCipValueChanged(m_cipValue);
            }
        }

        /// <summary>
        /// Holds the monitor given to SetRemotePrintMonitor. PrintUploadedJobRemotely calls it
        /// without a null check, so a monitor must be set before a print is started.
        /// </summary>
        private EldaRel.IRemotePrintMonitor m_remotePrintMonitor = null;

        /// <summary>
        /// Returns null until SetRemotePrintMonitor has been given a monitor.
        /// </summary>
        public EldaRel.IRemotePrintMonitor GetRemotePrintMonitor()
        {
            return m_remotePrintMonitor;
        }

        /// <summary>
        /// Stores the monitor and subscribes to its job status event, which is forwarded through
        /// RemotePrintJobStatusChanged. Each call with a non-null monitor adds one more
        /// subscription, so setting the same monitor twice forwards every job change twice.
        /// </summary>
        public void SetRemotePrintMonitor(EldaRel.IRemotePrintMonitor remotePrintMonitor)
        {
            m_remotePrintMonitor = remotePrintMonitor;

            if (null != remotePrintMonitor)
            {
                remotePrintMonitor.RemotePrintJobStatusChanged += new EventHandler<EldaRel.RemotePrintJobStatusChangedEventArgs>(remotePrintMonitor_RemotePrintJobStatusChanged);
            }
        }

        /// <summary>
        /// Re-raises the monitor's event with this coordinator as the sender and the same
        /// arguments.
        /// </summary>
        void remotePrintMonitor_RemotePrintJobStatusChanged(object sender, RemotePrintJobStatusChangedEventArgs e)
        {
            OnRemotePrintJobStatusChanged(e);
        }

        /// <summary>
        /// Builds and sends a remote print request for an uploaded item on the calling thread. The
        /// thread is blocked for at least five seconds and up to about 55 seconds plus the time of
        /// each Print call. On success the returned operation id is recorded and registered with
        /// the monitor; when every attempt fails, the monitor is told instead.
        /// </summary>
        public void PrintUploadedJobRemotely(string itemId)
        {
            string carrierPackage, announcePackage;
            GetUploadFiles(itemId, out announcePackage, out carrierPackage);
            // Takes the carrier file name up to its first dot: a carrier package
            // C:\q\job42.pkg.tmp gives job42, which names the side files job42.dat and job42.xml
            // in RemotePrintInBox.
            string folderPath = (new FileInfo(carrierPackage)).Name.Split(new char[] {'.'})[0];

            string eventUuid;
            GetUploadEventUuid(itemId, out eventUuid);

            string remotePrintEventUuid;
            GetRemotePrintEventUuid(itemId, out remotePrintEventUuid);

            string eventId = string.Empty;
            // Prefers the remote print event uuid stored by an earlier successful print over the
            // upload event uuid, so a second print of the item refers to the last print operation.
            if (string.IsNullOrEmpty(remotePrintEventUuid))
            {
                eventId = eventUuid;
            }
            else
            {
                eventId = remotePrintEventUuid;
            }

            string printerId;
            GetRemotePrinterId(itemId, out printerId);
            // The .dat file is deleted once it is read, so the id is cached on the item. An empty
            // result is cached too, which leaves this check true on the next call, and that call
            // tries the file again.
            if (string.IsNullOrEmpty(printerId))
            {
                string printerIdFile = Definitions.HPrintPackagesFolder() + "\\RemotePrintInBox\\" + folderPath + ".dat";
                printerId = GetPrinterId(printerIdFile);
                SetRemotePrinterId(itemId, printerId);
            }

            string printTicket;
            GetPrintTicket(itemId, out printTicket);
            // The same caching applies to the print ticket and its .xml side file.
            if (string.IsNullOrEmpty(printTicket))
            {
                string printParamsFile = Definitions.HPrintPackagesFolder() + "\\RemotePrintInBox\\" + folderPath + ".xml";
                GetPrintParams(printParamsFile, out printTicket);
                SetPrintTicket(itemId, printTicket);
            }

            string printQuery = GeneratePrintQuery(printerId, printTicket, eventId);

            // RemotePrintEvent receives the query and this coordinator; the first Print attempt
            // comes five seconds after it is created.
            AlviVo.RemotePrintEvent remotePrint = new RemotePrintEvent(printQuery, this);
            Thread.Sleep(5000);

            // Print is tried up to 10 times, with 5 seconds between tries, and a value above 0
            // after the loop means a try succeeded. Success on the third try leaves attempts at 8;
            // ten failures leave it at 0.
            int attempts = 10;
            string operationId = string.Empty;
            while (0 < attempts)
            {
                if (remotePrint.Print(out operationId))
                {
                    break;
                }
                Thread.Sleep(5000);
                attempts--;
            }

            if (0 < attempts)
            {
                remotePrintEventUuid = operationId;
                SetRemotePrintEventUuid(itemId, remotePrintEventUuid);
                // The operation id becomes the item's remote print event uuid, and the monitor
                // starts tracking it under the item id.
                this.GetRemotePrintMonitor().AddRemotePrint(operationId, itemId);
            }
            else
            {
                // Here operationId holds whatever the last failed Print call put in it.
                this.GetRemotePrintMonitor().RemotePrintFailed(operationId, itemId);
            }
        }

        /// <summary>
        /// Returns the first line of the file and then deletes the file. An empty file gives "" and
        /// is still deleted. A missing file gives "" through the caught FileNotFoundException,
        /// while other IO exceptions propagate to the caller.
        /// </summary>
        private string GetPrinterId(string printerIdFile)
        {
            string printerId = "";

            try
            {
                string[] idElements = System.IO.File.ReadAllLines(printerIdFile);
                if (0 < idElements.Length)
                {
                    printerId = idElements[0];
                }
                System.IO.File.Delete(printerIdFile);
            }
            catch (FileNotFoundException)
            {
            }

            return printerId;
        }

        /// <summary>
        /// Loads the file as XML with XmlResolver null, so no external resource is fetched. It
        /// returns the serialized document in printTicket and then deletes the file. A missing or
        /// malformed file leaves printTicket empty and returns false, and in that case the file is
        /// not deleted. PrintUploadedJobRemotely ignores the return value and works with the empty
        /// ticket.
        /// </summary>
        private bool GetPrintParams(string printTicketFile, out string printTicket)
        {
            bool retVal = false;
            printTicket = "";

            XmlDocument printTicketDocument = new XmlDocument();
            printTicketDocument.XmlResolver = null;
            try
            {
                printTicketDocument.Load(printTicketFile);
                printTicket = printTicketDocument.InnerXml;
                System.IO.File.Delete(printTicketFile);
                retVal = true;
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (XmlException)
            {
            }
            catch (XPathException)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Builds a request element of type GET. Its uri holds an empty userUUID and command
        /// elements for printer, the printer id, eventId and the event id, in that order; its
        /// fields hold an empty sessionToken and the ticket. The XML text comes back through an
        /// XmlDocument round trip, and if parsing fails the empty document yields "".
        /// </summary>
        private string GeneratePrintQuery(string printerId, string plainPrintTicket, string eventId)
        {
            // The ticket is URL-encoded before it becomes element text, so "<a b>" becomes
            // "%3ca+b%3e" and carries no markup of its own into the request.
            string escapedPrintTicket = System.Web.HttpUtility.UrlEncode(plainPrintTicket);

            XDocument printRequest = new XDocument(
                new XElement("request",
                    new XAttribute("type", "GET"),
                    new XElement("uri",
                        new XElement("userUUID"),
                        new XElement("command", "printer"),
                        new XElement("command", printerId),
                        new XElement("command", "eventId"),
                        new XElement("command", eventId)
                    ),
                    new XElement("fields",
                        new XElement("sessionToken"),
                        new XElement("xmlParam",
                            new XAttribute("key", "autodeskPayload"),
                            escapedPrintTicket
                            )
                        )
                    )
                );

            XmlDocument printRequestDocument = new XmlDocument();
            try
            {
                printRequestDocument.LoadXml(printRequest.ToString());
            }
            catch (XmlException)
            {
            }

            return printRequestDocument.InnerXml;
        }

        // Events
        public event EventHandler<PendingProxyRequestChangedEventArgs> PendingProxyRequestChanged;
        public event EventHandler<UserNameChangedEventArgs> UserNameChanged;
        public event EventHandler<PasswordChangedEventArgs> PasswordChanged;
        public event EventHandler<SessionExpiresChangedEventArgs> SessionExpiresChanged;
        public event EventHandler<UserIdChangedEventArgs> UserIdChanged;
        public event EventHandler<SessionTokenChangedEventArgs> SessionTokenChanged;
        public event EventHandler<UserIsLoggedChangedEventArgs> UserIsLoggedChanged;
        public event EventHandler<UserIsLoggedFromProxyChangedEventArgs> UserIsLoggedFromProxyChanged;
        public event EventHandler<UploaderStatusChangedEventArgs> UploaderStatusChanged;
        public event EventHandler<UploadStatusChangedEventArgs> UploadStatusChanged;
        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;
        public event EventHandler<UploadCancelRequestedChangedEventArgs> UploadCancelRequestedChanged;
        public event EventHandler<UserSessionStatusChangedEventArgs> UserSessionStatusChanged;
        public event EventHandler<SavedUserSessionStatusChangedEventArgs> SavedUserSessionStatusChanged;
        public event EventHandler<IsQueueDialogOpenChangedEventArgs> IsQueueDialogOpenChanged;
        public event EventHandler<NewUploadAddedEventArgs> NewUploadAdded;
        public event EventHandler<UploadDeletedEventArgs> UploadDeleted;
        public event EventHandler<CipValueChangedEventArgs> CipValueChanged;
        /// <summary>
        /// NewProxy is raised by OnWebProxyChanged; each other event is raised by the On method
        /// named after it, synchronously on the thread that changed the value.
        /// </summary>
        public event EventHandler<ChangeWebProxyArgs> NewProxy;
        public event EventHandler<EldaRel.RemotePrintJobStatusChangedEventArgs> RemotePrintJobStatusChanged;


        /// <summary>
        /// Each On method copies the delegate to a local before the null check, so a handler
        /// removed on another thread between the check and the call causes no
        /// NullReferenceException; with no subscribers nothing is raised.
        /// </summary>
        public void OnPendingProxyRequestChanged(ProxyRequests proxyRequests)
        {
            EventHandler<PendingProxyRequestChangedEventArgs> handler = PendingProxyRequestChanged;
            if (null != handler)
            {
                PendingProxyRequestChangedEventArgs args = new PendingProxyRequestChangedEventArgs(proxyRequests);
                handler(this, args);
            }
        }

        public void OnUserNameChanged(string userName)
        {
            EventHandler<UserNameChangedEventArgs> handler = UserNameChanged;
            if (null != handler)
            {
                UserNameChangedEventArgs args = new UserNameChangedEventArgs(userName);
                handler(this, args);
            }
        }

        public void OnPasswordChanged(string password)
        {
            EventHandler<PasswordChangedEventArgs> handler = PasswordChanged;
            if (null != handler)
            {
                PasswordChangedEventArgs args = new PasswordChangedEventArgs(password);
                handler(this, args);
            }
        }

        public void OnSessionExpiresChanged(bool sessionExpires)
        {
            EventHandler<SessionExpiresChangedEventArgs> handler = SessionExpiresChanged;
            if (null != handler)
            {
                SessionExpiresChangedEventArgs args = new SessionExpiresChangedEventArgs(sessionExpires);
                handler(this, args);
            }
        }

        public void OnUserIdChanged(string userId)
        {
            EventHandler<UserIdChangedEventArgs> handler = UserIdChanged;
            if (null != handler)
            {
                UserIdChangedEventArgs args = new UserIdChangedEventArgs(userId);
                handler(this, args);
            }
        }

        public void OnSessionTokenChanged(string sessionToken)
        {
            EventHandler<SessionTokenChangedEventArgs> handler = SessionTokenChanged;
            if (null != handler)
            {
                SessionTokenChangedEventArgs args = new SessionTokenChangedEventArgs(sessionToken);
                handler(this, args);
            }
        }

        /// <summary>
        /// Besides raising the event, pulses the named session event and then re-reads the flag
        /// under its mutex rather than trusting the argument. When logged out, it sets the cancel
        /// flag and deletes every Pending item together with its files; InProgress, Stopped and
        /// finished items stay. When logged in, it clears the cancel flag.
        /// </summary>
        public void OnUserIsLoggedChanged(bool userIsLogged)
        {
            EventHandler<UserIsLoggedChangedEventArgs> handler = UserIsLoggedChanged;
            if (null != handler)
            {
                UserIsLoggedChangedEventArgs args = new UserIsLoggedChangedEventArgs(userIsLogged);
                handler(this, args);
            }

            // Holds the manual-reset event set for 200 ms, so every waiter blocked on it is
            // released; a process that starts waiting only after the Reset misses this pulse. The
            // sleep also keeps the caller's locks held for those 200 ms.
            m_changeUserSessionSignal.Set();
            Thread.Sleep(200);
            m_changeUserSessionSignal.Reset();

            if (! this.IsUserLogged())
            {
                this.RequestCancelForCurrentUpload();

                string[] uploads = this.GetUploadItemList();

                foreach (string uploadId in uploads)
                {
                    UploadStatus status;
                    UploadCompletion completion;

                    this.GetUploadInfo(uploadId, out status, out completion);

                    // With A InProgress, B Pending and C Stored, a logout removes only B; A keeps
                    // running with the cancel flag set.
                    if (status == UploadStatus.Pending)
                    {
                        this.DeleteUploadItem(uploadId);
                    }
                }
            }
            else
            {
                // The cancel flag stays set while logged out and is cleared once the user is
                // logged in again.
                this.ResetCancelRequest();
            }
        }

        public void OnUserIsLoggedFromProxyChanged(bool userIsLoggedFromProxy)
        {
            EventHandler<UserIsLoggedFromProxyChangedEventArgs> handler = UserIsLoggedFromProxyChanged;
            if (null != handler)
            {
                UserIsLoggedFromProxyChangedEventArgs args = new UserIsLoggedFromProxyChangedEventArgs(userIsLoggedFromProxy);
                handler(this, args);
            }
        }

        public void OnUploaderStatusChanged(UploaderStatus uploaderStatus)
        {
            EventHandler<UploaderStatusChangedEventArgs> handler = UploaderStatusChanged;
            if (null != handler)
            {
                UploaderStatusChangedEventArgs args = new UploaderStatusChangedEventArgs(uploaderStatus);
                handler(this, args);
            }
        }

        public void OnUploadStatusChanged(string uploadId, UploadStatus uploadStatus, UploadCompletion uploadCompletion)
        {
            EventHandler<UploadStatusChangedEventArgs> handler = UploadStatusChanged;
            if (null != handler)
            {
                UploadStatusChangedEventArgs args = new UploadStatusChangedEventArgs(uploadId, uploadStatus, uploadCompletion);
                handler(this, args);
            }
        }

        public void OnUploadProgressChanged(string uploadId, long bytesUploaded)
        {
            EventHandler<UploadProgressChangedEventArgs> handler = UploadProgressChanged;
            if (null != handler)
            {
                UploadProgressChangedEventArgs args = new UploadProgressChangedEventArgs(uploadId, bytesUploaded);
                handler(this, args);
            }
        }

        public void OnUploadCancelRequestedChanged(string uploadId, bool uploadCancelRequested)
        {
            EventHandler<UploadCancelRequestedChangedEventArgs> handler = UploadCancelRequestedChanged;
            if (null != handler)
            {
                UploadCancelRequestedChangedEventArgs args = new UploadCancelRequestedChangedEventArgs(uploadId, uploadCancelRequested);
                handler(this, args);
            }
        }

        public void OnUserSessionStatusChanged(UserSessionStatus userSessionStatus)
        {
            EventHandler<UserSessionStatusChangedEventArgs> handler = UserSessionStatusChanged;
            if (null != handler)
            {
                UserSessionStatusChangedEventArgs args = new UserSessionStatusChangedEventArgs(userSessionStatus);
                handler(this, args);
            }
        }

        public void OnSavedUserSessionStatusChanged(UserSessionStatus savedUserSessionStatus)
        {
            EventHandler<SavedUserSessionStatusChangedEventArgs> handler = SavedUserSessionStatusChanged;
            if (null != handler)
            {
                SavedUserSessionStatusChangedEventArgs args = new SavedUserSessionStatusChangedEventArgs(savedUserSessionStatus);
                handler(this, args);
            }
        }

        public void OnQueueDialogOpenChanged(bool isQueueDialogOpen)
        {
            EventHandler<IsQueueDialogOpenChangedEventArgs> handler = IsQueueDialogOpenChanged;
            if (null != handler)
            {
                IsQueueDialogOpenChangedEventArgs args = new IsQueueDialogOpenChangedEventArgs(isQueueDialogOpen);
                handler(this, args);
            }
        }

        public void OnNewUploadAdded(string uploadId, string displayName, string announcePackage, string carrierPackage, bool isRemotePrint, long uploadSize)
        {
            EventHandler<NewUploadAddedEventArgs> handler = NewUploadAdded;
            if (null != handler)
            {
                NewUploadAddedEventArgs args = new NewUploadAddedEventArgs(uploadId, displayName, announcePackage, carrierPackage, isRemotePrint, uploadSize);
                handler(this, args);
            }
        }

        public void OnUploadDeleted(string uploadId)
        {
            EventHandler<UploadDeletedEventArgs> handler = UploadDeleted;
            if (null != handler)
            {
                UploadDeletedEventArgs args = new UploadDeletedEventArgs(uploadId);
                handler(this, args);
            }
        }

        /// <summary>
        /// Uses the same 200 ms pulse as the session signal; the sleep runs while SetCipValue holds
        /// m_accessCipValueMutex, so a concurrent GetCipValue waits for it.
        /// </summary>
        public void OnCipValueChanged(bool cipValue)
        {
            EventHandler<CipValueChangedEventArgs> handler = CipValueChanged;
            if (null != handler)
            {
                CipValueChangedEventArgs args = new CipValueChangedEventArgs(cipValue);
                handler(this, args);
            }

            m_changeCipValueSignal.Set();
            Thread.Sleep(200);
            m_changeCipValueSignal.Reset();
        }

        /// <summary>
        /// Raises NewProxy, persists the proxy name, port and credentials to ConfigRegistry, then
        /// assigns a new WebApiCommander to m_webApi directly without touching m_bWebApiBusy. A
        /// caller that got the old handle from GetWebApi keeps using that old object.
        /// </summary>
        public void OnWebProxyChanged(string proxyName, string proxyPort, string proxyUserName, string proxyPassword)
        {
            EventHandler<ChangeWebProxyArgs> handler = NewProxy;
            if (null != handler)
            {
                ChangeWebProxyArgs args = new ChangeWebProxyArgs(proxyName, proxyPort, proxyUserName, proxyPassword);
                handler(this, args);
            }
            ConfigRegistry.SetManualProxy(proxyName, proxyPort);
            ConfigRegistry.SetHttpProxyCredentials(proxyUserName, proxyPassword);
            m_webApi = new ObvaTo.WebApiCommander();
        }

        /// <summary>
        /// Forwards the monitor's arguments unchanged, with this coordinator as the sender.
        /// </summary>
        public void OnRemotePrintJobStatusChanged(EldaRel.RemotePrintJobStatusChangedEventArgs eventArgs)
        {
            EventHandler<EldaRel.RemotePrintJobStatusChangedEventArgs> handler = RemotePrintJobStatusChanged;
            if (null != handler)
            {
                handler(this, eventArgs);
            }
        }

        // Member variables

        Mutex       m_accessProxyRequestsMutex;

        /// <summary>
        /// User info guards name, password and expiry; user session status guards the current and
        /// saved status; user session guards id, token, the logged-in flag and the login-from flag;
        /// upload status guards both queue collections and the cancel flag.
        /// </summary>
        Mutex       m_accessUserInfoMutex;
        Mutex       m_accessUserSessionStatusMutex;
        Mutex       m_accessUserSessionMutex;
        Mutex       m_accessUploadStatusMutex;
        Mutex       m_accessManualHttpProxySettingsMutex;
        Mutex       m_accessUploaderStatusMutex;
        Mutex       m_accessQueueDialogMutex;
        Mutex       m_accessCipValueMutex;

        /// <summary>
        /// 0 means the web API handle is free and 1 that a GetWebApi caller owns it; it is only
        /// changed with Interlocked.Exchange.
        /// </summary>
        int         m_bWebApiBusy;
        EventWaitHandle m_changeUserSessionSignal = null;
        EventWaitHandle m_changeCipValueSignal = null;
        
        ProxyRequests m_pendingProxyRequest;

        string      m_userName;
        string      m_password;
        bool        m_sessionExpires;
        UserSessionStatus m_userSessionStatus;
        /// <summary>
        /// Copy taken by SaveUserSessionStatus and made current again by RestoreUserSessionStatus.
        /// </summary>
        UserSessionStatus m_savedUserSessionStatus;
        /// <summary>
        /// Set by SetUserSessionInfo and a restore to SignInSucess, cleared by
        /// DeleteUserSessionInfo and by going OffLine; every change after construction goes through
        /// OnUserIsLoggedChanged.
        /// </summary>
        bool        m_bIsUserLogged;
        bool        m_bLoginFromProxy;
        string      m_userID;
        string      m_sessionToken;

        UploaderStatus m_uploaderStatus;

        /// <summary>
        /// Both collections hold the same ids: the dictionary gives lookup by id, and the list
        /// keeps arrival order. Only AddNewUploadItem and DeleteUploadItem change membership.
        /// </summary>
        Dictionary<string, UploadItemStatus>     m_uploadQueue;  // Item Id, UploadStatus and filename
        List<string> m_indexedUploadQueue;                       // Item Id queue
        /// <summary>
        /// One flag shared by the whole queue rather than kept per item.
        /// </summary>
        bool        m_isCancelRequested;

        bool        m_bIsQueueDialogOpen;
        bool        m_cipValue;

        /// <summary>
        /// Null until SetWebApi stores a handle or OnWebProxyChanged creates one.
        /// </summary>
        ObvaTo.IWebApiCommander m_webApi;          // Pointer to our interface with Web API in Application Server.

        /// <summary>
        /// An empty name means automatic proxy; these values are loaded from ConfigRegistry at
        /// construction and written back by OnWebProxyChanged.
        /// </summary>
        string      m_manualProxyName;
        string      m_manualProxyPort;
        string      m_manualProxyUsername;
        string      m_manualProxyPassword;
    }
}
