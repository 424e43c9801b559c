/*
 * Holds the state that several threads share: a pending proxy request, the user's name and
 * password, the session ID and token, the sign-in status, the upload status and progress, and
 * whether the queue dialog is open. Each group of fields has its own Mutex, which each accessor
 * takes through a TimeoutMutex in a using block, so it waits at most 20 seconds and releases only
 * if it got ownership. The WebAPI commander reference is guarded by an Interlocked busy flag
 * instead. GetWebAPI takes that flag and keeps it until ReleaseWebAPI is called, while SetWebAPI
 * takes the flag and frees it within one call.
 */
using System;
using System.Threading;

namespace SyveLor
{
  /// <summary>
  /// Wraps one wait on a Mutex for use as "using (new TimeoutMutex(m))". Because the release then
  /// runs on the same thread that waited, it meets the Mutex rule that only the owning thread may
  /// release it.
  /// </summary>
  class TimeoutMutex : IDisposable
  {
    private const int MaxWaitingTime = 20000;
    private Mutex srcMutex;

    public bool Acquired { get; private set; }
    public TimeoutMutex(System.Threading.Mutex mutex)
    {
      srcMutex = mutex;
      try
      {
        // WaitOne returns false after 20000 ms without ownership. A thread that already owns this
        // mutex gets it again at once, because Mutex is reentrant, and each such acquire is
        // matched by one release in Dispose.
        Acquired = srcMutex.WaitOne(MaxWaitingTime, false);
      }
      catch (AbandonedMutexException)
      {
        // The wait completed and this thread now owns the mutex.
        Acquired = true;
      }
      // A timeout is only logged. The constructor returns normally with Acquired false, and the
      // using block still runs.
      if (!Acquired)
      {
        GalriRix.ProxyLogs.LogMessage("TimeoutMutex", "WaitOne time out expired: " + mutex.ToString());
      }
    }

    public void Dispose()
    {
      // ReleaseMutex throws ApplicationException when the calling thread does not own the mutex,
      // so the release is skipped when the wait failed.
      if (Acquired)
        srcMutex.ReleaseMutex();
    }
  }


  public class Coordinator
  {
    public enum ProxyRequests
    {
      None,
      ShowStatus
    };

    public enum UploadStatus
    {
      Idle,
      GettingPackageName,
      AnnounceProgress,
      AnnounceFailure,
      ExecuteProgress,
      ExecuteFailure,
      CompleteProgress,
      CompleteFailure,
      CompleteSuccess,
      CancelProgress,
      CancelFailure,
      CancelSuccess
    };

    public enum UploadTaskCompletion
    {
      InProgress,
      Success,
      Failure,
      TimeOut,
      WrongServerAnswer,
      ShellCommandError,
      EmptyAnswer,
      InternalError
    };

    public enum UserSessionStatus
    {
      NotSigned,
      RequestedUserData,
      RequestUserDataInProgress,
      RequestUserDataCancelled,
      RequestedSignIn,
      RequestedSignOut,
      RequestCloseSession,
      RequestedContactsUpdate,
      RequestContactsUpdateCompleted,
      SignInProgress,
      SignInSucess,
      SignInWrongCredentials,
      SignInTimeOut,
      SignInInternalError,
      SignOutProgress,
      SignOutSucess,
      SignOutWrongUserID,
      SignOutTimeOut,
      SignOutInternalError,
      CloseSessionCompleted
    };

    /// <summary>
    /// There is one mutex per group of fields, so unrelated groups do not block each other. No call
    /// reads across groups under one lock: the user name from GetUserInfo and the token from
    /// GetUserSessionInfo come from two separate locks.
    /// </summary>
    private Mutex m_AccessProxyRequestsMutex;
    private Mutex m_AccessUserInfoMutex;
    private Mutex m_AccessUserSessionStatusMutex;
    private Mutex m_AccessUserSessionMutex;
    private Mutex m_AccessUploadStatusMutex;
    private Mutex m_AccessQueueDialogMutex;

    /// <summary>
    /// WebAPI Synchronization
    /// </summary>
    private int m_bWebAPIBusy;

    /// <summary>
    /// Data Membrs Synchronized.
    /// </summary>
    // Proxy-UI Exchange
    private ProxyRequests m_PendingProxyRequest;

    // Login 
    private string m_UserName;
    private string m_Password;
    private UserSessionStatus m_UserSesionStatus;

    private bool m_bIsUserLogged;
    private bool m_bLoginFromProxy;
    private string m_UserID;
    private string m_SessionToken;

    //Upload status:
    private UploadStatus m_UploadStatus;
    private bool m_bUploadCancelRequested;
    private string m_UploadProgress;
    private UploadTaskCompletion m_UploadTaskCompletion;
    private string m_LastUploadedFile;
    private DateTime m_lastOperationDate;

    private bool m_bIsQueueDialogOpen;

    // To be able to wait for a running operation
    private WebAPIClient.WebAPICommander m_WebAPI;



    // Public methods to be used by threads
    public Coordinator() {
      // 1) Create mutex
      m_AccessProxyRequestsMutex = new Mutex();
      m_AccessUserInfoMutex = new Mutex();
      m_AccessUserSessionStatusMutex = new Mutex();
      m_AccessUserSessionMutex = new Mutex();
      m_AccessUploadStatusMutex = new Mutex();
      m_AccessQueueDialogMutex = new Mutex();

      // A value of 0 marks the commander slot as free. GetWebAPI and SetWebAPI switch it to 1
      // while they hold the slot.
      m_bWebAPIBusy = 0;

      //Init values
      m_PendingProxyRequest = ProxyRequests.None;
      m_UserName = GalriRix.ConfigRegistry.geUserName();
      // Because the password starts empty, GetUserInfo returns false until SetUserInfo supplies a
      // non-empty password.
      m_Password = "";
      m_UserSesionStatus = UserSessionStatus.NotSigned;

      m_bIsUserLogged = false;
      m_bLoginFromProxy = false;
      m_UserID = "";
      m_SessionToken = "";

      m_UploadStatus = UploadStatus.Idle;
      m_UploadProgress = "0";
      m_bUploadCancelRequested = false;

      m_UploadTaskCompletion = UploadTaskCompletion.Success;
      m_LastUploadedFile = "";

      m_bIsQueueDialogOpen = false;

      m_WebAPI = null;
    }

    // lock-safe data members access
    public void SetProxyRequest(ProxyRequests request)
    {
      using (new TimeoutMutex(m_AccessProxyRequestsMutex))
      {
        m_PendingProxyRequest = request; 
      }
    }
    public void GetProxyRequest(ref ProxyRequests request)
    {
      using (new TimeoutMutex(m_AccessProxyRequestsMutex))
      {
        request = m_PendingProxyRequest;
      }
    }
    
    public void SetUserInfo(string userName, string password)
    {
      using (new TimeoutMutex(m_AccessUserInfoMutex))
      {
        m_UserName = userName;
        m_Password = password;
      }
    }
    /// <summary>
    /// Returns true only when both copied strings are non-empty. For example, ("u", "") gives false
    /// and ("u", "p") gives true.
    /// </summary>
    public bool GetUserInfo(ref string userName, ref string password)
    {
      using (new TimeoutMutex(m_AccessUserInfoMutex))
      {
        userName = m_UserName;
        password = m_Password;
      }
      //Help to handler valid userName and password
      return ((userName.Length > 0) && (password.Length > 0));
    }
    /// <summary>
    /// Marks the user as logged in even when given empty strings. In that case IsUserLogged returns
    /// true while GetUserSessionInfo returns false.
    /// </summary>
    public void SetUserSessionInfo(string userID, string sessionToken)
    {
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        m_UserID = userID;
        m_SessionToken = sessionToken;
        m_bIsUserLogged = true;
      }
    }
    /// <summary>
    /// Clearing both strings and the flag makes GetUserSessionInfo and IsUserLogged both return
    /// false. The login-from-proxy flag is left as it was.
    /// </summary>
    public void DeleteUserSessionInfo()
    {
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        m_UserID = "";
        m_SessionToken = "";
        m_bIsUserLogged = false;
      }
    }  
    public bool GetUserSessionInfo(ref string userID, ref string sessionToken)
    {
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        userID = m_UserID;
        sessionToken = m_SessionToken;
      }
      return ((userID.Length > 0) && (sessionToken.Length > 0)); ;
    }
    public bool IsUserLogged()
    {
      bool retValue = false;
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        retValue = m_bIsUserLogged;
      }
      return retValue;
    }
    /// <summary>
    /// This flag shares the session mutex, so it cannot change while another thread is inside
    /// SetUserSessionInfo or DeleteUserSessionInfo.
    /// </summary>
    public void SetLoginFromUploader(bool bLoginFromProxy)
    {
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        m_bLoginFromProxy = bLoginFromProxy;
      }
    }
    public bool IsLoggedFromUploader()
    {
      bool retValue = false;
      using (new TimeoutMutex(m_AccessUserSessionMutex))
      {
        retValue = m_bLoginFromProxy;
      }
      return retValue;
    }

    
    /// <summary>
    /// Status, completion and file are written together under one lock, so GetUploadInfo returns
    /// all three from the same call. The time of the write is also recorded. Progress and the
    /// cancel flag share this mutex but are set by separate calls.
    /// </summary>
    public void SetUploadInfo(UploadStatus status, UploadTaskCompletion completion, string file)
    {
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        m_UploadStatus = status;
        m_UploadTaskCompletion = completion;
        m_LastUploadedFile = file;
        m_lastOperationDate = System.DateTime.Now;
      }
    }
    public void GetUploadInfo(ref UploadStatus status, ref UploadTaskCompletion completion, ref string file)
    {
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        status = m_UploadStatus;
        completion = m_UploadTaskCompletion;
        file = m_LastUploadedFile;
      }
    }
    public void SetUploadProgress(string progress)
    {
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        m_UploadProgress = progress;
      }
    }
    /// <summary>
    /// The flag stays set until ResetUploadCancelRequest is called. Repeated requests have the same
    /// effect as one.
    /// </summary>
    public void SetUploadCancelRequest()
    {
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        m_bUploadCancelRequested = true;
      }
    }
    public void ResetUploadCancelRequest()
    {
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        m_bUploadCancelRequested = false;
      }
    }
    public bool IsUploadCancelRequested()
    {
      bool retValue = true;
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        retValue = m_bUploadCancelRequested;
      }
      return retValue;
    }
    public string GetUploadProgress()
    {
      string progress = string.Empty;
      using (new TimeoutMutex(m_AccessUploadStatusMutex))
      {
        progress = m_UploadProgress;
      }
      return progress;

    }

    /// <summary>
    /// Interlocked.Exchange returns the previous value, so 0 means this call took the flag. The
    /// reference is then stored and the flag freed at once. While the flag is held, for example
    /// between GetWebAPI and ReleaseWebAPI, the call returns false and stores nothing.
    /// </summary>
    public bool SetWebAPI(ref WebAPIClient.WebAPICommander webAPI)
    {
      bool retValue = false;
      if (System.Threading.Interlocked.Exchange(ref m_bWebAPIBusy, 1) == 0)
        {
        m_WebAPI = webAPI;
        System.Threading.Interlocked.Exchange(ref m_bWebAPIBusy, 0);
        retValue = true;
      }
      return retValue;
    }
    
    /// <summary>
    /// On success the flag stays at 1, so later GetWebAPI and SetWebAPI calls fail until
    /// ReleaseWebAPI runs. The call can return true with webAPI null if no commander has been
    /// stored yet. On failure webAPI is set to null.
    /// </summary>
    public bool GetWebAPI(ref WebAPIClient.WebAPICommander webAPI)
    {
      bool  retValue          = false;
      webAPI                  = null;
      if  (System.Threading.Interlocked.Exchange(ref m_bWebAPIBusy, 1) == 0)
      {
        webAPI = m_WebAPI;
        retValue = true;
      }
      return retValue;
    }

    /// <summary>
    /// Clears the flag no matter which caller set it, so call it only after a successful GetWebAPI.
    /// </summary>
    public void ReleaseWebAPI()
    {
      System.Threading.Interlocked.Exchange(ref m_bWebAPIBusy, 0);
    }

    /// <summary>
    /// Moves to RequestedUserData only from NotSigned or SignOutSucess. From any other status, such
    /// as SignInProgress, the call has no effect.
    /// </summary>
    public void RequestSignIn()
    {
      using (new TimeoutMutex(m_AccessUserSessionStatusMutex))
      {
        if ((m_UserSesionStatus == UserSessionStatus.NotSigned) || 
            (m_UserSesionStatus == UserSessionStatus.SignOutSucess))
        {
          m_UserSesionStatus = UserSessionStatus.RequestedUserData;
        }
      }
    }
    public void RequestContactsUpdate()
    {
      using (new TimeoutMutex(m_AccessUserSessionStatusMutex))
      {
        // Unlike RequestSignIn, this call overwrites any current status, including in-progress
        // ones.
        m_UserSesionStatus = UserSessionStatus.RequestedContactsUpdate;
      }
    }
    /// <summary>
    /// Performs no transition check; any status may replace any other.
    /// </summary>
    public void SetUserSessionStatus(UserSessionStatus newStatus)
    {
      using (new TimeoutMutex(m_AccessUserSessionStatusMutex))
      {
        m_UserSesionStatus = newStatus;
      }
    }
    public UserSessionStatus GetUserSessionStatus()
    {
      UserSessionStatus retValue = UserSessionStatus.SignOutInternalError;
      using (new TimeoutMutex(m_AccessUserSessionStatusMutex))
      {
        retValue = m_UserSesionStatus;
      }
      return retValue;
    }

    public bool IsQueueDialogOpen()
    {
      bool retValue = false;
      using (new TimeoutMutex(m_AccessQueueDialogMutex))
      {
        retValue = m_bIsQueueDialogOpen;
      }
      return retValue;
    }
    public void SetQueueDialogOpenStatus(bool bIsOpen)
    {
      using (new TimeoutMutex(m_AccessQueueDialogMutex))
      {
        m_bIsQueueDialogOpen = bIsOpen;
      }
    }
  }
}
