using System;
using System.Diagnostics;
using System.Threading;

namespace SolvoDex.Model
{
    /// <summary>
    /// The application's connection to the cloud, made through the uploader (IProxy): who is
    /// signed in, signing in, and the watchers that tell when the uploader's session or CIP
    /// setting changes.
    /// </summary>
    public class ServerConnection
    {
        public enum LoginResult
        {
            OK,
            INVALID_CREDENTIALS,
            NOT_VERIFIED,
            SIGNINGIN,
            GENERIC_ERROR
        }

        private readonly IProxy m_proxy;
        private bool m_isLogged;

        public event EventHandler ConnectionChanged;

        public ServerConnection(IProxy proxy)
        {
            m_proxy = proxy;
        }

        public UserSessionWatch UserSessionWatch { get; private set; }
        public CipValueWatch CipValueWatch { get; private set; }
        public string Username { get; set; }

        public bool IsLogged
        {
            get { return m_isLogged; }
        }

        public bool DoNotUpload
        {
            get { return m_proxy.GetDoNotUpload(); }
        }

        public IProxy GetHeleniProxy()
        {
            return m_proxy;
        }

        public static string GetDefaultServer()
        {
            return ProxyUtils.GetDefaultServer();
        }

        public string GetDefaultUsername()
        {
            return ProxyUtils.GetDefaultUsername();
        }

        public string GetLoginURL()
        {
            string url;
            m_proxy.Account_GetLoginURL(out url);
            return url;
        }

        /// <summary>
        /// Reads who is signed in and starts watching for session changes.
        /// </summary>
        public void Init()
        {
            UpdateConnection();
            UserSessionWatch = new UserSessionWatch();
            UserSessionWatch.UserSessionChanged += (sender, e) => UpdateConnection();
            CipValueWatch = new CipValueWatch();
        }

        /// <summary>
        /// Signs in through the uploader and waits for its answer; the user name is kept as the
        /// default when asked to remember it.
        /// </summary>
        public LoginResult Login(string userName, string password, bool rememberMe)
        {
            LoginResult result = LoginResult.GENERIC_ERROR;
            try
            {
                m_proxy.Account_SignIn(userName, password);
                result = LoginResult.SIGNINGIN;
                for (int i = 0; i < 300 && result == LoginResult.SIGNINGIN; i++)
                {
                    Thread.Sleep(100);
                    string user;
                    switch (m_proxy.Account_GetCurrentUserLogged(out user))
                    {
                        case "Logged": result = LoginResult.OK; break;
                        case "WrongCredentials": result = LoginResult.INVALID_CREDENTIALS; break;
                        case "NotVerified": result = LoginResult.NOT_VERIFIED; break;
                        case "Signingin":
                        case "SignedIn": break;
                        default: result = LoginResult.GENERIC_ERROR; break;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Login failed: " + e);
            }
            if (result == LoginResult.OK && rememberMe)
            {
                ProxyUtils.SetDefaultUsername(userName);
            }
            UpdateConnection();
            return result;
        }

        /// <summary>
        /// Adds a contact to the user's contacts on the cloud; true when that fails.
        /// </summary>
        public bool AddContactWithName(string email, string firstName, string lastName)
        {
            return new SetContactAPIRequest(m_proxy, email, firstName, lastName).Run() != ProxyAPIRequest.RequestResult.Success;
        }

        /// <summary>
        /// Gives the user's contact of that address its names; true when that fails.
        /// </summary>
        public bool SetContactName(string email, string firstName, string lastName)
        {
            return new SetContactAPIRequest(m_proxy, email, firstName, lastName).Run() != ProxyAPIRequest.RequestResult.Success;
        }

        private void UpdateConnection()
        {
            string user = string.Empty;
            bool isLogged = false;
            try
            {
                isLogged = m_proxy.Account_GetCurrentUserLogged(out user) == "Logged";
            }
            catch (Exception e)
            {
                Trace.WriteLine("The uploader does not answer: " + e.Message);
            }
            m_isLogged = isLogged;
            if (isLogged)
            {
                Username = user;
            }
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
