using System;
using System.Windows.Input;

using System.Diagnostics;
using System.Windows;
using SolvoDex.Model;
using SolvoDex.Services;
using TorleTec.Utils;
using Constants = SolvoDex.Constants;
using ConfigMgr = SolvoDex.Utils.ConfigMgr;
using SolvoDexMessageBox = SolvoDex.Utils.SolvoDexMessageBox;
using System.ComponentModel;

namespace SolvoDex.ViewModel
{

    /// <summary>
    /// The main ViewModel of the Login dialog
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private ServerConnection m_serverConnection;
        private IUserAgent m_userAgent;

        private bool m_bFailedLogin;
        private bool m_userNotVerified;
        private bool m_bConnectionError;
        private bool m_isSigningIn;
        private bool m_calledFromRemotePrint;
        private String m_password = String.Empty;

        private BackgroundWorker loginWorker;
        private IWindowController m_windowController;

        /// <summary>
        /// Login dialog constructor
        /// </summary>
        /// <param name="serverConnection"></param>
        public LoginViewModel(ServerConnection serverConnection, IUserAgent userAgent, IWindowController windowController)
        {
            m_serverConnection = serverConnection;
            m_userAgent = userAgent;

            // NOTE: We want to listen for changes in ServerConnection so that if
            // we are logged out by IPS, etc, we can show the login screen
            m_serverConnection.ConnectionChanged += new EventHandler(m_serverConnection_ConnectionChanged);

            // We start with a clean slate
            FailedLogin = false;
            ConnectionError = false;
            UserNotVerified = false;
            // Remember-me starts checked, so Login is passed true unless the user unchecks it.
            IsRememberMe = true;

            // Initialize worker to process user logins on a separate thread
            loginWorker = new BackgroundWorker();
            // One worker is built here and reused for every attempt. RunWorkerAsync throws if it
            // is still busy, which is why CanLoginAsync checks IsBusy.
            loginWorker.WorkerSupportsCancellation = false;
            loginWorker.WorkerReportsProgress = false;
            loginWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(loginWorker_RunWorkerCompleted);
            loginWorker.DoWork +=new DoWorkEventHandler(loginWorker_DoWork);

            m_windowController = windowController;
        }

        // Handles the case when we are already logged in at launch. We need to update our
        // bindings and close the dialog
        private void m_serverConnection_ConnectionChanged(object sender, EventArgs e)
        {
            // Check for already logged in
            if ( IsLogged && CanCloseLoginDialog != null )
                CanCloseLoginDialog(this,null);      // can close dialog

            // Raised whether or not we are logged in, so a logout also refreshes the bindings.
            OnPropertyChanged("IsLogged");   // Update binding
            OnPropertyChanged("Username");   // Update Username display
        }

        /// <summary>
        /// This event tells owner that the login dialog can be closed and control can
        /// pass back to the caller
        /// </summary>
        public event EventHandler CanCloseLoginDialog;

        /// <summary>
        /// Triggers this event when login process completed
        /// </summary>
        public event EventHandler<LoginCompletedEventArgs> LoginCompleted;

        /// <summary>
        /// Should the user be remembered and logged in on next startup?
        /// </summary>
        public bool IsRememberMe { get; set; }

        #region Public Properties

        /// <summary>
        /// Is there a valid login / token
        /// </summary>
        public bool IsLogged
        {
            // Read from ServerConnection on every get with no cached copy. Bindings only learn of
            // changes through the notifications raised in m_serverConnection_ConnectionChanged.
            get { return m_serverConnection.IsLogged; }
        }

        /// <summary>
        /// Indicates whether to show the doNotUploadButton in Login Window.
        /// </summary>
        public bool DoNotUpload
        {
            get { return m_serverConnection.DoNotUpload; }
        }

        /// <summary>
        /// Current username/email address
        /// </summary>
        public String Username
        {
            get { return m_serverConnection.Username; }
            set
            {
                // Assigning the same username again leaves the error flags untouched.
                if (value != m_serverConnection.Username)
                {
                    // This goes directly into ServerConnection; no need to push it 
                    // into the ViewModel
                    m_serverConnection.Username = value;

                    // When changing user - reset failed login
                    FailedLogin = false;
                    ConnectionError = false;
                    UserNotVerified = false;

                    // Tell the world that it changed
                    OnPropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Password entered by user.
        /// </summary>
        public String Password
        {
            get { return m_password; }
            set
            {
                // No equality check here, so clearing an already empty password still raises the
                // notification.
                m_password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Flag indicating whether there is a failed login (invalid username/password)
        /// </summary>
        public bool FailedLogin 
        {
            get { return m_bFailedLogin; }
            set
            {
                if ( value != m_bFailedLogin )
                {
                    m_bFailedLogin = value;
                    OnPropertyChanged("FailedLogin");
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the account has been verified
        /// </summary>
        public bool UserNotVerified
        {
            get { return m_userNotVerified; }
            set
            {
                if ( value != m_userNotVerified )
                {
                    m_userNotVerified = value;
                    OnPropertyChanged("UserNotVerified");
                }
            }
        }

        /// <summary>
        /// Flag indicating whether there was a fatal server connection error
        /// </summary>
        public bool ConnectionError
        {
            get { return m_bConnectionError; }
            set
            {
                if ( value != m_bConnectionError )
                {
                    m_bConnectionError = value;
                    OnPropertyChanged("ConnectionError");
                }
            }
        }

        /// <summary>
        /// Flag indicating whether a login is currently in process
        /// This is used to know when to display the progress indicator on 
        /// the login form (to notify the user that we are contacting the server, etc)
        /// </summary>
        public bool IsSigningIn
        {
            get { return m_isSigningIn; }
            set
            {
                if ( value != m_isSigningIn )
                {
                    m_isSigningIn = value;
                    OnPropertyChanged("IsSigningIn");
                }
            }
        }

        /// <summary>
        /// Flag indiciating whether the Login Dialog was called
        /// from the RemotePrint application. This is necessary
        /// for RemotePrint to return an error to the remote
        /// client if the Login process does not succeed.
        /// </summary>
        public bool CalledFromRemotePrint 
        {
            get { return m_calledFromRemotePrint; }
            set
            {
                if (value != m_calledFromRemotePrint)
                {
                    m_calledFromRemotePrint = value;
                    OnPropertyChanged("CalledFromRemotePrint");
                }
            }
        }
        #endregion

        #region Commands

        public void SetDefaultUsername()
        {
            string defaultUsername = m_serverConnection.GetDefaultUsername();
            // A null or empty stored default leaves the current username, and its error flags, as
            // they are.
            if (!String.IsNullOrEmpty(defaultUsername))
                Username = defaultUsername;
        }

        private ICommand m_resendActivationEmail;
        public ICommand ResendActivationEmail
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                if (m_resendActivationEmail == null)
                    m_resendActivationEmail = new RelayCommand(param => DoResendActivationEmail());
                return m_resendActivationEmail;
            }
        }

        /// <summary>
        /// Sends an email request for account to be reactivated.
        /// </summary>
        public void DoResendActivationEmail()
        {
            // Uses the username currently typed in and the default server. The outcome arrives
            // later through ResponseReceived.
            ePSAccountReactivator reactivator = new ePSAccountReactivator(Username, ProxyUtils.GetDefaultServer(), m_userAgent.UserAgent);
            reactivator.ResponseReceived += new EventHandler<ePSAccountReactivatorReponseEventArgs>(reactivator_ResponseReceived);
            reactivator.SendRequestAsync();
        }

        void reactivator_ResponseReceived(object sender, ePSAccountReactivatorReponseEventArgs e)
        {
            if (e.Response.Success)
            {
                m_windowController.ShowEmailActivationSucess();
            }
            else
            {
                m_windowController.ShowEmailActivationFailed();
            }
        }

        private ICommand m_accessOnlineLibrary;

        public ICommand AccessOnlineLibrary
        {
            get
            {
                if (m_accessOnlineLibrary == null)
                    m_accessOnlineLibrary = new RelayCommand(param => DoAccessOnlineLibrary());
                return m_accessOnlineLibrary;
            }
        }

        public void DoAccessOnlineLibrary()
        {
            String serverURL = string.Empty;
            try
            {
                serverURL = m_serverConnection.GetLoginURL();
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Trace.WriteLine("COM Error trying to launch Online lib window " + e.ToString());
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error trying to launch Online lib window " + e.ToString());
            }

            // serverURL stays empty when GetLoginURL threw, and in that case the default server is
            // used.
            if (serverURL.Equals(string.Empty))
            {
                serverURL = ServerConnection.GetDefaultServer();
            }

            if (!serverURL.ToLower().StartsWith("http"))
            {
                serverURL = "https://" + serverURL;
            }
            try
            {
                // Starting a URL through the shell opens it in the default browser. Any failure is
                // swallowed, so the user gets no feedback.
                System.Diagnostics.Process.Start(serverURL);
            }
            catch { }
        }


        #region HEBUG-470 - New / Forgot Password commands
        private ICommand m_newToHeleniCommand;

        /// <summary>
        /// Use default web browser set up in user's OS to launch the
        /// Create a free Account webpage
        /// </summary>
        public ICommand NewToHeleniCommand
        {
            get
            {
                // bound to register link 
                if (m_newToHeleniCommand == null)
                    m_newToHeleniCommand = new RelayCommand(param => DoNewToHeleni(), null);
                return m_newToHeleniCommand;
            }
        }

        private bool DoNewToHeleni()
        {
            string CreateAccountURL = ServerConnection.GetDefaultServer();
            if (!CreateAccountURL.StartsWith("http"))
            {
                CreateAccountURL = "https://" + CreateAccountURL;
            }
            CreateAccountURL += "/public/createfreeaccount";

            try
            {
                System.Diagnostics.Process.Start(CreateAccountURL);
            }
            catch { }

            return true;
        }

        private ICommand m_forgotPasswordCommand;

        /// <summary>
        /// Use default web browser set up in user's OS to launch the
        /// Website so user can request that a new password be sent to their email account
        /// </summary>
        public ICommand ForgotPasswordCommand
        {
            get
            {
                // bound to forgot password link
                if (m_forgotPasswordCommand == null)
                    m_forgotPasswordCommand = new RelayCommand(param => DoForgotPassword(), null);
                return m_forgotPasswordCommand;
            }
        }

        private bool DoForgotPassword()
        {
            string ForgotPasswordURL = ServerConnection.GetDefaultServer();
            ForgotPasswordURL += "/forgotpassword";

            try
            {
                System.Diagnostics.Process.Start(ForgotPasswordURL);
            }
            catch { }

            return true;
        }

        #endregion

        /// <summary>
        /// Broadcast event to world that login completed
        /// </summary>
        private void OnLoginCompleted(bool isLogged)
        {
            // Copying to a local keeps the delegate from turning null between the check and the
            // call if the last handler unsubscribes.
            EventHandler<LoginCompletedEventArgs> handler = LoginCompleted;
            if (handler != null)
                handler(this,new LoginCompletedEventArgs(isLogged));
        }


        private ICommand m_loginCommandAsync;

        /// <summary>
        /// Login command that starts an asynchronous worker to handle login
        /// </summary>
        public ICommand LoginCommandAsync
        {
            get
            {
                if (m_loginCommandAsync == null)
                    m_loginCommandAsync = new RelayCommand(
                        param => DoLoginAsync(),
                        param => CanLoginAsync);
                return m_loginCommandAsync;
            }
        }

        /// <summary>
        /// When started through LoginCommandAsync, DoLogin runs on the worker thread, so
        /// CanCloseLoginDialog, the error message box and the property notifications are all raised
        /// from that thread.
        /// </summary>
        private void loginWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Perform login synchronously
            DoLogin();
        }

        private void loginWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker raises this after DoWork returns, even if DoWork threw. e.Error is not
            // read, so the outcome reported is whatever IsLogged says. LoginCompleted fires while
            // IsSigningIn is still true.
            OnLoginCompleted(IsLogged);
            IsSigningIn = false;
        }

        /// <summary>
        /// Starts a worker to process authentication asynchronously
        /// </summary>
        private void DoLoginAsync()
        {
            // Provide user feedback of asynchronous activity
            IsSigningIn = true;            
            loginWorker.RunWorkerAsync();
        }

        private ICommand m_loginCommand;

        /// <summary>
        /// Login command.
        /// Currently checks whether the username/password is valid.
        /// If so, the dialog closes and the window returns execution back to the caller.
        /// Otherwise, it displays a message to notify the user.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                if (m_loginCommand == null)
                    m_loginCommand = new RelayCommand(param => DoLogin(),
                        param => CanLogin);
                return m_loginCommand;
            }
        }

        private bool CanLogin
        {
            get
            {
                // Only null or empty values block the command, so a whitespace-only username or
                // password is still sent.
                return (!string.IsNullOrEmpty(Username) &&
                        !string.IsNullOrEmpty(Password));
            }
        }

        private bool CanLoginAsync
        {
            get
            {
                // Ensure the user can try to login and ensure no one else is logging in
                // If a user were to click login a second time it could result in background
                // worker to throw an exception if a worker is already in process of handling
                // login request for the previous user. If IsBusy is true this means a login
                // request is in progress on background worker
                return CanLogin && !loginWorker.IsBusy;
            }
        }

        private void DoLogin()
        {
            // This starting value is always overwritten by the Login call below.
            ServerConnection.LoginResult loginResult = ServerConnection.LoginResult.GENERIC_ERROR;

            // only store the default username when running as the ePrint and Share application and user selected the 'remember username' checkbox and username is not already set as default
            if (ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName").Equals("RenviRia")
                    && IsRememberMe
                    && (Username != ProxyUtils.GetDefaultUsername()))
            {
                ProxyUtils.SetDefaultUsername(Username);
            }

            // default, nothing wrong
            FailedLogin = false;
            ConnectionError = false;
            UserNotVerified = false;

            // Ask server to authenticate the username and password
            loginResult = m_serverConnection.Login(Username, Password, IsRememberMe);

            // Make response to login result
            switch (loginResult)
            {
                case ServerConnection.LoginResult.OK:
                    // If login has successfully, close the dialog
                    // Otherwise, it should remain open with a message
                    if (CanCloseLoginDialog != null)
                        CanCloseLoginDialog(this, null);      // can close dialog

                    break;
                case ServerConnection.LoginResult.INVALID_CREDENTIALS:
                    break;
                case ServerConnection.LoginResult.NOT_VERIFIED:
                    break;
                // A login already in progress gets no message and no error flag.
                case ServerConnection.LoginResult.SIGNINGIN:
                    break;
                // GENERIC_ERROR also lands here, so a connection error both shows the
                // unknown-error message box and sets ConnectionError below. Any other unlisted
                // result gets the message box with no flag set.
                default:
                    String message = Constants.getLiteralString("litUnknownError");

                    ShowErrorMessageBox(message);

                    Trace.WriteLine("At default clause in DoLogin LoginResult check");
                    break;
            }

            // Clean password
            Password = String.Empty;
            // Each flag depends only on loginResult, so at most one ends up true. OK and SIGNINGIN
            // leave all three false. The flags are set after the password is cleared and after
            // CanCloseLoginDialog has already fired for OK.
            FailedLogin = (ServerConnection.LoginResult.INVALID_CREDENTIALS == loginResult);
            ConnectionError = (ServerConnection.LoginResult.GENERIC_ERROR == loginResult);
            UserNotVerified = (ServerConnection.LoginResult.NOT_VERIFIED == loginResult);
        }


        private static void ShowErrorMessageBox(string messageBoxText)
        {
            // The dialog title comes from configuration, not from a literal string.
            string appName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            MessageBoxButton buttons = MessageBoxButton.OK;
            MessageBoxImage image = MessageBoxImage.Error;

            SolvoDexMessageBox.Show(messageBoxText, appName, buttons, image);
        }
        #endregion
    }
}
