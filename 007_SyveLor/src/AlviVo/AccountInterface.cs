/*
 * Runs account sign-in and sign-out against a web API, driven by a session status shared through a
 * coordinator object. Each IpcObserver pass reads the requested status and dispatches to SignIn or
 * SignOut. Those methods write progress and outcome statuses back to the same coordinator, and
 * raise a ShowStatus request on most failures. Both operations first borrow the web API commander
 * from the coordinator with bounded retries, then hand it back with ReleaseWebApi once they
 * finish. Login data, session identifiers and a stored copy of the current session are read,
 * written or cleared around these calls.
 */
using System.Xml.XPath;
using System.Threading;
using System.Web;
using ObvaTo;
using SyveLor;
using EldaRel;

namespace AlviVo
{
    public class AccountInterface : InterfaceWorker
    {
        /// <summary>
        /// Set once in the constructor. Every status read and write in this class goes through it,
        /// so other code holding the same coordinator sees each transition.
        /// </summary>
        private readonly ICoordinator m_proxyCoordinator;

        /// <summary>
        /// The argument is copied into the field once, so reassigning the caller's variable later
        /// does not change which coordinator this instance uses.
        /// </summary>
        public AccountInterface(ref ICoordinator proxyCoordinator)
        {
            m_proxyCoordinator = proxyCoordinator;
        }

        /// <summary>
        /// Runs a single observer pass on the calling thread, including the 200 ms pause at its
        /// end.
        /// </summary>
        public void ProcessTestCommand()
        {         
            IpcObserver();
        }

        protected override void IpcObserver()
        {  
            // Statuses not listed here match no case and cause no action, so a pass only does work
            // once a request status has been set.
            switch (m_proxyCoordinator.GetUserSessionStatus())
            {
                case Coordinator.UserSessionStatus.RequestedSignIn:
                    SignIn();
                    break;

                case Coordinator.UserSessionStatus.RequestedSignOut:
                    SignOut();
                    break;

                case Coordinator.UserSessionStatus.RequestCloseSession:
					// A close request signs out only when the coordinator reports that the session
					// expires; otherwise the session info is kept.
					if( m_proxyCoordinator.DoesSessionExpires() )
					{
						SignOut();
					}
                    // Set after any sign-out, so it replaces whatever SignOut recorded, such as
                    // SignOutSucess or SignOutTimeOut.
                    m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.CloseSessionCompleted);
                    break;

                case Coordinator.UserSessionStatus.RequestCloseExpiredSession:
                   SignOut();
                   // This also overwrites the sign-out outcome, leaving ExpiredSession as the
                   // final status whatever the server answered.
                   m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.ExpiredSession);
                    break;
            }
            
            // Bounds how often this method can poll when it is called repeatedly.
            Thread.Sleep(200);
        }

        /// <summary>
        /// Asks the coordinator for the commander up to five times, sleeping one second after each
        /// of the first four failures, so it gives up after about four seconds.
        /// </summary>
        private bool GetWebApiAccess(out ObvaTo.IWebApiCommander commander)
        {
            int tries = 0;

            while (!m_proxyCoordinator.GetWebApi(out commander))
            {
                if (++tries == 5)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            // Success is judged by whether the last call left a non-null commander, not by the
            // boolean that GetWebApi returned.
            return commander != null;
        }

        private void SignIn()
        {
            // Setting the progress status first lets the check at the end detect that no outcome
            // was recorded.
            m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInProgress);

            ObvaTo.IWebApiCommander commander;

            if (GetWebApiAccess(out commander))
            {
                string username, password;
                bool sessionSignIn;
                // sessionSignIn is forwarded to Autenticate and also decides below whether the
                // session is stored through ConfigRegistry.
                if (m_proxyCoordinator.GetLoginInfo(out username, out password, out sessionSignIn))
                {
                    string sessionId, uuid;
                    ObvaTo.WebApiCommander.TaskCompletion completionCode;

                    if (commander.Autenticate(username, password, sessionSignIn, out sessionId, out uuid, out completionCode))
                    {
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInSucess);
                        m_proxyCoordinator.SetUserSessionInfo(uuid, sessionId);

                        // Only sign-ins made without the session flag store the user name, uuid
                        // and session id.
                        if (!sessionSignIn)
                        {
                            ConfigRegistry.StoreCurrentSession(username, uuid, sessionId);
                        }
                    }
                    else if (completionCode == ObvaTo.WebApiCommander.TaskCompletion.Failure)
                    {
                        // A Failure code is reported as wrong credentials. Each failure branch
                        // logs, records its own status and requests that the status be shown.
                        ProxyLogs.LogMessage("SignIn", "Error authenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInWrongCredentials);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                    else if (completionCode == ObvaTo.WebApiCommander.TaskCompletion.TimeOut)
                    {
                        ProxyLogs.LogMessage("SignIn", "Error authenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInTimeOut);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                    else if (completionCode == ObvaTo.WebApiCommander.TaskCompletion.NotVerified)
                    {
                        ProxyLogs.LogMessage("SignIn", "Error authenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInNotVerified);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                    else {
                        // Any completion code not handled above ends as an internal error.
                        ProxyLogs.LogMessage("SignIn", "Error authenticating. Not dealt completion code: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }      
                }
                
                // Reached whether or not login info was available, so the commander is handed back
                // on every path where it was obtained.
                m_proxyCoordinator.ReleaseWebApi();
            }

            // The status is still in progress only when the web API could not be obtained or
            // GetLoginInfo returned false. Unlike in SignOut, this path raises no ShowStatus
            // request.
            if (m_proxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.SignInProgress)
            {
                ProxyLogs.LogMessage("SignIn", "Error signing-in: Status still in SignInProgress");
                m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignInInternalError);
            }
        }

        private void SignOut()
        {
            // As in SignIn, the progress status lets the final check catch paths that recorded no
            // outcome.
            m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutProgress);
         
            ObvaTo.IWebApiCommander commander;

            if (GetWebApiAccess(out commander))
            {
                string sessionId, uuid;
                // The session values only gate the call; Deautenticate itself takes just the
                // completion code.
                if (m_proxyCoordinator.GetUserSessionInfo(out sessionId, out uuid))
                {
                    ObvaTo.WebApiCommander.TaskCompletion completionCode;

                    if (commander.Deautenticate(out completionCode))
                    {
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutSucess);
                    }
                    else if (completionCode == ObvaTo.WebApiCommander.TaskCompletion.Failure)
                    {
                        ProxyLogs.LogMessage("SignOut", "Error deauthenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutWrongUserId);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                    else if (completionCode == ObvaTo.WebApiCommander.TaskCompletion.TimeOut)
                    {
                        ProxyLogs.LogMessage("SignOut", "Error deauthenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutTimeOut);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                    else
                    {
                        ProxyLogs.LogMessage("SignOut", "Error deauthenticating: " + completionCode.ToString());
                        m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutInternalError);
                        m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    }
                }
                m_proxyCoordinator.ReleaseWebApi();
            }
            // Reached when the commander was unavailable or no session info was found.
            if (m_proxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.SignOutProgress)
            {
                m_proxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.SignOutInternalError);
                m_proxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
            }

            // Runs on every outcome, so local session data is cleared even when the server
            // sign-out failed.
            m_proxyCoordinator.DeleteUserSessionInfo();
            ConfigRegistry.DeleteCurrentSession();
        }
    }
}
