/*
 * Serves account commands that arrive over a named IPC channel, and drives sign-in, sign-out and
 * contact-list refreshes against the web API. Each worker cycle first checks the channel and, when
 * a command is waiting, runs ProcessCommand. For sign-in and sign-out, ProcessCommand mostly
 * records user info and a session status on the Coordinator rather than doing the web work. The
 * same cycle then reads that status and calls SignIn, SignOut or UpdateContacts. Every web call
 * runs only after GetWebAPIAccess has taken the Coordinator's WebAPI lock, which is released
 * afterwards. The contact list is cached as an XML file, and the age of that file decides whether
 * QueryForContacts fetches it again.
 */
using SyveLor;
using WebAPIClient;

namespace AlviVo
{
	class AccountInterface : InterfaceWorker
    {
	    /// <summary>
	    /// Name of the shared IPC channel opened in the constructor.
	    /// </summary>
	    private const string m_IPCKey = "AccountIPC";

	    /// <summary>
	    /// Command names compared exactly against the string read from the channel; any other
	    /// string is answered with the unexpected error code.
	    /// </summary>
	    private const string m_GetCurrentUserCmd = "GetCurrentUserLogged";
	    private const string m_QueryForContactsCmd = "QueryForContacts";
	    private const string m_SignInCmd = "SignIn";
	    private const string m_SingOutCmd = "SignOut";

	    /// <summary>
	    /// Age limit in seconds for the cached contacts. A query 10 s after the last successful
	    /// save returns Ok without a web call; a query 16 s after it triggers a refresh.
	    /// </summary>
	    private const int CONTACTS_VALID_PERIOD = 15;

	    // Codes for global user session status
        private enum IPCErrorCodes
        {
            /// <summary>
            /// When a command fails, these values are sent back as decimal strings in the IPC
            /// result. For example, a sign-out while not logged in sets the result to "1".
            /// </summary>
            ZALLEZA_ACCOUNT_USER_NOT_LOGGED = 1,
            ZALLEZA_ACCOUNT_USER_ALREADY_LOGGED = 3,
            ZALLEZA_ACCOUNT_WRONG_AUTHENTICATION = 4,
            ZALLEZA_ACCOUNT_SERVER_COMMUNICATION_ERROR = 5,
            ZALLEZA_ACCOUNT_UNEXPECTED = 6,
            ZALLEZA_ACCOUNT_SIGNIN_ABORTED = 7

        }
	    
	    /// <summary>
	    /// Channel used both to read commands and parameters and to write results and command
	    /// status.
	    /// </summary>
	    private CIPC m_AccountIPC;
	    /// <summary>
	    /// Time of the last successful contact save. It is updated only on success, so a failed
	    /// refresh leaves the next query eligible to try again.
	    /// </summary>
	    private System.DateTime m_ContactsTimeStamp;

	    /// <summary>
	    /// Shared state machine: session status, user credentials, session info, proxy requests and
	    /// the WebAPI lock all live here.
	    /// </summary>
	    private Coordinator m_ProxyCoordinator = null;

	    public AccountInterface(ref Coordinator proxyCoordinator)
        {
            m_AccountIPC = new CIPC((int)SharedIPC.State.CompatibilityMode, m_IPCKey);
            m_AccountIPC.ClearIPCValues();
            m_ProxyCoordinator = proxyCoordinator;
            // A timestamp far in the past makes the first QueryForContacts see an age well above
            // CONTACTS_VALID_PERIOD, so that query always refreshes.
            m_ContactsTimeStamp = new System.DateTime(2000, 1, 1); ;
        }

	    /// <summary>
	    /// One worker cycle. The pending command is handled before the status switch, so a SignIn
	    /// command that sets RequestedSignIn is acted on in the same cycle. The cycle ends with a
	    /// 200 ms pause.
	    /// </summary>
	    protected override void IPC_observer() 
        {
            int status = (int)SharedIPC.State.IPCFail;
            if (m_AccountIPC.GetCommandStatus(ref status))
            {
                // Only the Break status means a command is waiting. Its outcome is written back
                // with SetCommandStatus.
                if (status == (int)SharedIPC.State.Break)
                {
                    m_AccountIPC.SetCommandStatus(ProcessCommand());
                }
            }

            // SignIn and SignOut overwrite the status with their own progress and result values,
            // so they are not repeated on the next cycle. If UpdateContacts cannot get the lock,
            // RequestedContactsUpdate stays set and is retried on the next cycle. Any other status
            // is left alone.
            switch (m_ProxyCoordinator.GetUserSessionStatus())
            {
                case Coordinator.UserSessionStatus.RequestedSignIn:
                    SignIn();
                    break;

                case Coordinator.UserSessionStatus.RequestedSignOut:
                    SignOut();
                    break;

                case Coordinator.UserSessionStatus.RequestCloseSession:
                    SignOut();
                    // Reported only after SignOut has returned, so whoever asked for the close
                    // sees completion after the local session data and contacts file are gone.
                    m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.CloseSessionCompleted);
                    break;

                case Coordinator.UserSessionStatus.RequestedContactsUpdate:
                    UpdateContacts();
                    break;
            }

            // A cycle can last much longer than 200 ms, because each web operation may first wait
            // up to about 4 s for the lock.
            System.Threading.Thread.Sleep(200);
	    }


	    /// <summary>
	    /// Returns the status that IPC_observer writes back. It starts as ProcessFailed, and on
	    /// most failures a numeric IPCErrorCodes value is placed in the result.
	    /// </summary>
	    private int ProcessCommand()
        {
            string strCommand = "";
            int processStatus = (int)SharedIPC.State.ProcessFailed;

            if (m_AccountIPC.GetCommandStr(ref strCommand))
            {
                // GetCurrentUserLogged returns the user ID on success. When no user is logged in,
                // it reports why the last sign-in attempt ended; this is how a client learns the
                // outcome of an earlier SignIn command.
                if (strCommand.CompareTo(m_GetCurrentUserCmd) == 0)
                {
                    processStatus = (int)SharedIPC.State.ProcessFailed;
                    if (m_ProxyCoordinator.IsUserLogged())
                    {
                        string strUserID = "";
                        string strUserPwd = "";
                        if (m_ProxyCoordinator.GetUserInfo(ref strUserID, ref strUserPwd))
                        {
                            m_AccountIPC.SetResult(strUserID);
                            processStatus = (int)SharedIPC.State.Ok;
                        }
                        else
                        {
                            int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_UNEXPECTED;
                            m_AccountIPC.SetResult(nRetError.ToString());
                        }
                    }
                    else
                    {
                        // The default is "not logged". A sign-in that ended in SignInTimeOut, for
                        // example, is reported as code 5 (server communication error).
                        int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_USER_NOT_LOGGED;
                        switch (m_ProxyCoordinator.GetUserSessionStatus())
                        {
                            case Coordinator.UserSessionStatus.RequestUserDataCancelled:
                                nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_SIGNIN_ABORTED;
                                break;

                            case Coordinator.UserSessionStatus.SignInTimeOut:
                                nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_SERVER_COMMUNICATION_ERROR;
                                break;

                            case Coordinator.UserSessionStatus.SignInInternalError:
                                nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_UNEXPECTED;
                                break;

                            case Coordinator.UserSessionStatus.SignInWrongCredentials:
                                nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_WRONG_AUTHENTICATION;
                                break;
                        }
                        m_AccountIPC.SetResult(nRetError.ToString());
                    }
                }

                else if (strCommand.CompareTo(m_SignInCmd) == 0)
                {
                    // Parameter rules: none means prompt for everything; one means an ID without a
                    // password; two or more means ID and password, with any extra parameters
                    // ignored.
                    if (!m_ProxyCoordinator.IsUserLogged())
                    {
                        string userID = "";
                        string userPwd = "";

                        string[] parameters = null;
                        m_AccountIPC.GetParams(ref parameters);

                        if (parameters != null && parameters.Length > 0)
                        {
                            if (parameters.Length > 1)
                            {
                                userID = parameters[0];
                                userPwd = parameters[1];
                            }
                            else
                            {
                                userID = parameters[0];
                            }
                        }

                        // An empty first parameter also lands here, and any password given with it
                        // is dropped.
                        if (userID.Length == 0)
                        {
                            // REQUESTED_USER_DATA al proxy (el proxy se encargara de pedirle la info al usuario)
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedUserData);
                        }
                        else if (userPwd.Length == 0)
                        {
                            // ID + REQUESTED_USER_DATA (el proxy lo encargaede rellenar la pwd que falta y rellenarsela al usuario para que pueda confirmarla
                            m_ProxyCoordinator.SetUserInfo(userID, "");
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedUserData);
                        }
                        else
                        {
                            // ID+PWD+requested_signin
							m_ProxyCoordinator.SetUserInfo(userID, userPwd);
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignIn);
                        }
                        // Ok means the request was queued, not that sign-in succeeded. The real
                        // outcome is known only after SignIn has run.
                        processStatus = (int)SharedIPC.State.Ok;
                    }
                    else
                    {
                        processStatus = (int)SharedIPC.State.ProcessFailed;
                        int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_USER_ALREADY_LOGGED;
                        m_AccountIPC.SetResult(nRetError.ToString());
                    }
                }

                else if (strCommand.CompareTo(m_SingOutCmd) == 0)
                {
                    // Only queues RequestedSignOut; the observer then performs SignOut.
                    if (m_ProxyCoordinator.IsUserLogged())
                    {
                        m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignOut);
                        processStatus = (int)SharedIPC.State.Ok;
                    }
                    else
                    {
                        processStatus = (int)SharedIPC.State.ProcessFailed;
                        int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_USER_NOT_LOGGED;
                        m_AccountIPC.SetResult(nRetError.ToString());
                    }
                }

                else if (strCommand.CompareTo(m_QueryForContactsCmd) == 0)
                {
                    // Unlike sign-in, the contacts refresh runs synchronously inside the command,
                    // so the caller gets the web result directly.
                    if (m_ProxyCoordinator.IsUserLogged())
                    {
                        System.DateTime TimeNow = System.DateTime.Now;
                        // Age in seconds since the last save. Right after construction this is
                        // decades, which forces a refresh.
                        System.TimeSpan ContactsTTL = new System.TimeSpan(TimeNow.Ticks - m_ContactsTimeStamp.Ticks);
                        if (ContactsTTL.TotalSeconds > CONTACTS_VALID_PERIOD)
                        {
                            WebAPIClient.WebAPICommander thisCommander = null;
                            if (GetWebAPIAccess(ref thisCommander))
                            {
                              if (UpdateContacts(ref thisCommander))
                              {
                                  processStatus = (int)SharedIPC.State.Ok;
                              }
                              else
                              {
                                  processStatus = (int)SharedIPC.State.ProcessFailed;
                                  int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_SERVER_COMMUNICATION_ERROR;
                                  m_AccountIPC.SetResult(nRetError.ToString());
                              }
                              m_ProxyCoordinator.ReleaseWebAPI();
                            }
                            else 
                            {
                                // If the lock could not be taken, the query still answers Ok with
                                // no error code, and the cached file is left as it was.
                                processStatus = (int)SharedIPC.State.Ok;
                            }
                        }
                        else
                        {
                            processStatus = (int)SharedIPC.State.Ok;
                        }
                    }
                    else
                    {
                        processStatus = (int)SharedIPC.State.ProcessFailed;
                        int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_USER_NOT_LOGGED;
                        m_AccountIPC.SetResult(nRetError.ToString());
                    }
                }
                else
                {
                    processStatus = (int)SharedIPC.State.ProcessFailed;
                    int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_UNEXPECTED;
                    m_AccountIPC.SetResult(nRetError.ToString());
                }
            }
            else
            {
                int nRetError = (int)IPCErrorCodes.ZALLEZA_ACCOUNT_UNEXPECTED;
                m_AccountIPC.SetResult(nRetError.ToString());
            }
            
            return processStatus;
	    }

	    /// <summary>
	    /// Tries to take the WebAPI lock up to 5 times, sleeping 1 s after each of the first 4
	    /// failures, so it gives up after about 4 s. Success is judged by whether commander was
	    /// filled, and callers release the lock only on that path.
	    /// </summary>
	    private bool GetWebAPIAccess(ref WebAPIClient.WebAPICommander commander)
        {
            int nRetries = 0;
            while (m_ProxyCoordinator.GetWebAPI(ref commander) == false)
            {
                // Webapi is locked, wait until freed. That can never be longer than web communication timeout, so be it.
                if (++nRetries == 5) break;
                System.Threading.Thread.Sleep(1000);
            }

            return commander != null;
        }

        /// <summary>
        /// Runs a sign-in with the credentials stored on the Coordinator. SignInProgress is set
        /// first. Every web outcome replaces it with a success or error status, and failures also
        /// raise ShowStatus.
        /// </summary>
        private void SignIn()
        {
            // We need to lock webapi, because the sign in operation entails several web server requests.
            WebAPIClient.WebAPICommander webApiCommander = null;

            bool process = false;
            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInProgress);
            if (GetWebAPIAccess(ref webApiCommander))
            {
                string userID = "";
                string userPwd = "";
                if (m_ProxyCoordinator.GetUserInfo(ref userID, ref userPwd))
                {
                    string token = "";
                    string sessionID = "";
                    WebAPIClient.WebAPICommander.TaskCompletion thisCompletionReason = WebAPIClient.WebAPICommander.TaskCompletion.Success;
                    // A true return means the request completed; process then tells whether the
                    // credentials were accepted. A false return means the request itself failed,
                    // and the completion reason says how.
                    if (webApiCommander.Autenticate(userID, userPwd, ref process, ref token, ref sessionID, ref thisCompletionReason))
                    {
                        if (process)
                        {
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInSucess);
                            m_ProxyCoordinator.SetUserSessionInfo(sessionID, token);
                            // Fetches contacts immediately while the lock is still held. The
                            // result is ignored, so a failed fetch does not undo the sign-in.
                            UpdateContacts(ref webApiCommander);
                        }
                        else
                        {
                            // A request that completed but was rejected with Failure is treated as
                            // wrong credentials; any other rejection reason becomes an internal
                            // error.
                            if (thisCompletionReason == WebAPIClient.WebAPICommander.TaskCompletion.Failure)
                            {
                                GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error authenticating: " + thisCompletionReason.ToString());
                                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInWrongCredentials);
                                m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                            }
                            else
                            {
                                GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error authenticating: " + thisCompletionReason.ToString());
                                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
                                m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                            }
                        }
                    }
                    else
                    {
                        // A timeout becomes SignInTimeOut, which GetCurrentUserLogged later
                        // reports as a server communication error.
                        if (thisCompletionReason == WebAPIClient.WebAPICommander.TaskCompletion.TimeOut)
                        {
                            GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error authenticating: " + thisCompletionReason.ToString());
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInTimeOut);
                            m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                        }
                        else if (thisCompletionReason == WebAPIClient.WebAPICommander.TaskCompletion.EmptyAnswer)
                        {
                            GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error authenticating: " + thisCompletionReason.ToString());
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
                            m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                        }
                        else
                        {
                            GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error authenticating. Not dealt completion code: " + thisCompletionReason.ToString());
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
                            m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                        }
                    }
                }
                m_ProxyCoordinator.ReleaseWebAPI();
            }

            // Catches paths that set no result: the lock could not be taken, or GetUserInfo
            // failed. These become SignInInternalError, without a ShowStatus request.
            if (m_ProxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.SignInProgress)
            {
                GalriRix.ProxyLogs.LogMessage(m_SignInCmd, "Error signing-in: Status still in SignInProgress");
                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
            }
        }

        /// <summary>
        /// Runs a sign-out using the stored session ID and token. Whatever the server outcome, the
        /// local session info and the contacts file are deleted at the end, so the local side is
        /// always signed out.
        /// </summary>
        private void SignOut()
        {
            // We need to lock webapi, because the sign in operation entails several web server requests.
            WebAPIClient.WebAPICommander webApiCommander = null;

            bool process = false;
            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutProgress);
            if (GetWebAPIAccess(ref webApiCommander))
            {
                string strSessionID = "";
                string strToken = "";

                if (m_ProxyCoordinator.GetUserSessionInfo(ref strSessionID, ref strToken))
                {
                    // Starts as Failure, so a Deautenticate call that returns without setting the
                    // reason falls into the Failure branches.
                    WebAPIClient.WebAPICommander.TaskCompletion thisCompletionReason = WebAPIClient.WebAPICommander.TaskCompletion.Failure;
                    if (webApiCommander.Deautenticate(strSessionID, strToken, ref thisCompletionReason, ref process))
                    {
                        if (process)
                        {
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutSucess);
                        }
                        else
                        {
                            if (thisCompletionReason == WebAPIClient.WebAPICommander.TaskCompletion.Failure)
                            {
                                GalriRix.ProxyLogs.LogMessage(m_SingOutCmd, "Error deauthenticating: " + thisCompletionReason.ToString());
                                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutWrongUserID);
                                m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                            }
                            else
                            {
                                GalriRix.ProxyLogs.LogMessage(m_SingOutCmd, "Error deauthenticating: " + thisCompletionReason.ToString());
                                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutInternalError);
                                m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                            }
                        }
                    }
                    else
                    {
                        if (thisCompletionReason == WebAPIClient.WebAPICommander.TaskCompletion.TimeOut)
                        {
                            GalriRix.ProxyLogs.LogMessage(m_SingOutCmd, "Error deauthenticating: " + thisCompletionReason.ToString());
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutTimeOut);
                            m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                        }
                        else
                        {
                            GalriRix.ProxyLogs.LogMessage(m_SingOutCmd, "Error deauthenticating: " + thisCompletionReason.ToString());
                            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutInternalError);
                            m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                        }
                    }
                }

                m_ProxyCoordinator.ReleaseWebAPI();
            }

            // Escepcion de estado, no hacemos caso a que el proceso de sign out ha fallado
            if (m_ProxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.SignOutProgress)
            {
                // Unlike SignIn's fallback, this one also raises ShowStatus.
                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutInternalError);
                m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
            }

            // Runs even when the lock was never taken or the server call failed.
            m_ProxyCoordinator.DeleteUserSessionInfo();
            DeleteContacts();
        }

        /// <summary>
        /// Used by the observer for RequestedContactsUpdate. The completed status is set whenever
        /// the lock was taken, even if the fetch failed. The finally block releases the lock even
        /// when writing the file throws.
        /// </summary>
        public bool UpdateContacts()
        {
            bool bSuccess = false;

            // We need to lock webapi, because the sign in operation entails several web server requests.
            WebAPIClient.WebAPICommander webApiCommander = null;
            if (GetWebAPIAccess(ref webApiCommander))
            {
                try
                {
                    bSuccess = UpdateContacts(ref webApiCommander);
                    m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestContactsUpdateCompleted);
                }
                finally
                {
                    m_ProxyCoordinator.ReleaseWebAPI();
                }
            }

            return bSuccess;
        }

	    private bool UpdateContacts(ref WebAPIClient.WebAPICommander commander)
        {
            // Asume there is a valid session established ( is logged !)
            bool bSuccess = false;
            string strSessionID = "";
            string strToken = "";
            if (m_ProxyCoordinator.GetUserSessionInfo(ref strSessionID, ref strToken))
            {
                string strList = "";
                WebAPIClient.WebAPICommander.TaskCompletion thisCompletionReason = WebAPIClient.WebAPICommander.TaskCompletion.Failure;
                if (commander.GetContactList(strSessionID, "@all", ref strList, ref thisCompletionReason))
                {
                    //Save list in folder for contacts
                    string strTempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage";
                    string strContactsFolder = strTempFolder + "\\Contacts";

                    // Creates the Contacts folder, including missing parents, the first time it is
                    // needed.
                    if (System.IO.Directory.Exists(strContactsFolder) == false)
                    {
                        System.IO.Directory.CreateDirectory(strContactsFolder);
                    }
                    string m_strContactsFile = strContactsFolder + "\\contacts.xml";

                    // CreateText overwrites any existing file, so the file always holds only the
                    // latest list.
                    using (System.IO.StreamWriter strm =
                        System.IO.File.CreateText(m_strContactsFile))
                    {
                        strm.Write(strList);
                    }

                    // set local timestamp;
                    m_ContactsTimeStamp = System.DateTime.Now;

                    bSuccess = true;
                }
            }

	        return bSuccess;
	    }

	    /// <summary>
	    /// Builds the same path that UpdateContacts writes, so the two must change together. A
	    /// missing file is a no-op.
	    /// </summary>
	    private void DeleteContacts() 
        {
            string strTempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage";
            string strContactsFile = strTempFolder + "\\Contacts\\contacts.xml";
            if (System.IO.File.Exists(strContactsFile))
            {
                System.IO.File.Delete(strContactsFile);
            }
	    }
    }
}
