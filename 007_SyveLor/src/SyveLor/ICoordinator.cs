/*
 * Defines the shared hub through which the uploader's parts exchange login data, session state,
 * proxy settings and a queue of upload items. Values are written through Set methods and read
 * through Get methods, many of which return a bool and put the value in an out parameter. The
 * events let other parts react to changes without polling. Upload items are keyed by string ids,
 * the type AddNewUploadItem returns. Each item carries packages, progress, status, event uuids, a
 * printer id and a print ticket.
 */
using System;

namespace SyveLor
{
    public interface ICoordinator
    {
        /// <summary>
        /// Each event passes an args object from this namespace holding the new value. One instance
        /// goes to every handler and its setters are public, so a handler that edits it changes
        /// what later handlers see.
        /// </summary>
        event EventHandler<PendingProxyRequestChangedEventArgs> PendingProxyRequestChanged;
        event EventHandler<UserNameChangedEventArgs> UserNameChanged;
        event EventHandler<PasswordChangedEventArgs> PasswordChanged;
        event EventHandler<SessionExpiresChangedEventArgs> SessionExpiresChanged;
        event EventHandler<UserIdChangedEventArgs> UserIdChanged;
        event EventHandler<SessionTokenChangedEventArgs> SessionTokenChanged;
        event EventHandler<UserIsLoggedChangedEventArgs> UserIsLoggedChanged;
        event EventHandler<UserIsLoggedFromProxyChangedEventArgs> UserIsLoggedFromProxyChanged;
        event EventHandler<UploaderStatusChangedEventArgs> UploaderStatusChanged;
        event EventHandler<UploadStatusChangedEventArgs> UploadStatusChanged;
        event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;
        event EventHandler<UploadCancelRequestedChangedEventArgs> UploadCancelRequestedChanged;
        event EventHandler<UserSessionStatusChangedEventArgs> UserSessionStatusChanged;
        event EventHandler<SavedUserSessionStatusChangedEventArgs> SavedUserSessionStatusChanged;
        event EventHandler<IsQueueDialogOpenChangedEventArgs> IsQueueDialogOpenChanged;
        event EventHandler<NewUploadAddedEventArgs> NewUploadAdded;
        event EventHandler<UploadDeletedEventArgs> UploadDeleted;
        event EventHandler<CipValueChangedEventArgs> CipValueChanged;
        event EventHandler<ChangeWebProxyArgs> NewProxy;
        event EventHandler<EldaRel.RemotePrintJobStatusChangedEventArgs> RemotePrintJobStatusChanged;

        void SetProxyRequest(Coordinator.ProxyRequests request);
        void GetProxyRequest(out Coordinator.ProxyRequests request);
        void SetUserInfo(string userName, string password, bool sessionExpires);
        bool GetLoginInfo(out string userName, out string password, out bool sessionExpires);
        bool GetUsername(out string userName);
        bool DoesSessionExpires();
        void SetUserSessionInfo(string userId, string sessionToken);
        void DeleteUserSessionInfo();
        bool GetUserSessionInfo(out string userId, out string sessionToken);
        bool IsUserLogged();
        void SetLoginFromUploader(bool bLoginFromProxy);
        bool IsLoggedFromUploader();
        void SetUploaderStatus(Coordinator.UploaderStatus newStatus);
        void GetUploaderStatus(out Coordinator.UploaderStatus currentStatus);
        /// <summary>
        /// Takes a display name, two package names and a remote-print flag, and returns a string id
        /// of the type the per-item methods below accept.
        /// </summary>
        string AddNewUploadItem(string displayName, string announcePackage, string carrierPackage, bool isRemotePrint);
        bool DeleteUploadItem(string itemId);
        void NotifyEndUpload(string uploadItem);
        string[] GetUploadItemList();
        bool GetUploadItemDisplayName(string itemId, out string displayName);
        bool GetUploadItemPurpose(string itemId, out bool isRemotePrinting);
        bool SetUploadInfo(string itemId, Coordinator.UploadStatus status, Coordinator.UploadCompletion completion);
        bool GetUploadInfo(string itemId, out Coordinator.UploadStatus status, out Coordinator.UploadCompletion completion);
        bool SetUploadProgress(string itemId, long bytesUploaded);
        /// <summary>
        /// Gives both the bytes sent and the total, so a caller can derive a percentage: 25 of 100
        /// bytes is 25 percent.
        /// </summary>
        bool GetUploadProgress(string itemId, out long bytesUploaded, out long totalBytes);
        bool GetUploadFiles(string itemId, out string announcePackage, out string carrierPackage);
        bool IsUploadCancelRequested();
        void ResetCancelRequest();
        void RequestCancelForCurrentUpload();
        /// <summary>
        /// The web API client is shared through the coordinator. SetWebApi, GetWebApi and
        /// ReleaseWebApi manage it, and only the first two report a bool result.
        /// </summary>
        bool SetWebApi(ObvaTo.IWebApiCommander webApi);
        bool GetWebApi(out ObvaTo.IWebApiCommander webApi);
        void GetWebApiForInfo(out ObvaTo.IWebApiCommander webApi);
        void ReleaseWebApi();
        void SetRemotePrintMonitor(EldaRel.IRemotePrintMonitor remotePrintMonitor);
        EldaRel.IRemotePrintMonitor GetRemotePrintMonitor();
        void RequestSignIn();
        void SetUserSessionStatus(Coordinator.UserSessionStatus newStatus);
        Coordinator.UserSessionStatus GetUserSessionStatus();
        /// <summary>
        /// Save and Restore take no arguments, so the saved session status is held inside the
        /// coordinator; SavedUserSessionStatusChanged carries that stored value.
        /// </summary>
        void SaveUserSessionStatus();
        void RestoreUserSessionStatus();
        bool IsQueueDialogOpen();
        void SetQueueDialogOpenStatus(bool bIsOpen);
        bool GetCipValue();
        void SetCipValue(bool cipValue);
        bool IsAutomaticProxy();
        /// <summary>
        /// The manual proxy is four strings with the port as text, the same shape as
        /// ChangeWebProxyArgs raised through NewProxy.
        /// </summary>
        void SetManualHttpProxy(string url, string port, string username, string password);
        void GetManualHttpProxy(out string url, out string port, out string proxyUserName, out string password);
        bool GetUploadEventUuid(string itemId, out string uploadedEventUuid);
        bool SetUploadEventUuid(string itemId, string uploadEventUuid);
        bool GetRemotePrintEventUuid(string itemId, out string remotePrintEventUuid);
        bool SetRemotePrintEventUuid(string itemId, string remotePrintEventUuid);
        bool GetRemotePrinterId(string itemId, out string printerId);
        bool SetRemotePrinterId(string itemId, string printerId);
        bool GetPrintTicket(string itemId, out string printTicket);
        bool SetPrintTicket(string itemId, string printTicket);
        void PrintUploadedJobRemotely(string itemId);
        string[] GetIndexedUploadQueue();
    }
}
