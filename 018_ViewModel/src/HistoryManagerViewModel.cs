/*
 * Mirrors the coordinator's user session, uploader, upload-list and proxy state as bindable
 * properties, and turns user actions into calls on the coordinator or the window controller. The
 * constructor copies the current values out of the coordinator and then subscribes handlers that
 * keep those copies in step. The add, delete, progress and status events for uploads are moved
 * onto the WPF dispatcher thread before they touch the uploads collection; session and setting
 * events update properties on the raising thread. Commands are built lazily on first access and
 * route to private methods, such as sign-in and sign-out requests sent through
 * SetUserSessionStatus. Three settings read and write applicationSettings directly, with a default
 * for unset values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using EldaRel;
using SyveLor;
using TorleTec.Utils;
using UploadProgressChangedEventArgs = SyveLor.UploadProgressChangedEventArgs;

namespace ViewModel
{
    /// <summary>
    /// Implementation of the IHistoryManagerViewModel interface
    /// </summary>
    public class HistoryManagerViewModel : ViewModelBase, IHistoryManagerViewModel
    {
        /// <summary>
        /// Instance of the working coordinator
        /// </summary>
        private ICoordinator coordinator;

        /// <summary>
        /// Instance of a window controller
        /// </summary>
        private IWindowController controller;

        /// <summary>
        /// Instance of an application settings
        /// </summary>
        private IApplicationSettings applicationSettings;

        /// <summary>
        /// Collection of uploads
        /// </summary>
        private ObservableCollection<IUploadViewModel> uploads;

        /// <summary>
        /// <see cref="UserSessionStatus"/>
        /// </summary>
        private SyveLor.Coordinator.UserSessionStatus userSessionStatus;

        /// <summary>
        /// <see cref="UploaderStatus"/>
        /// </summary>
        private SyveLor.Coordinator.UploaderStatus uploaderStatus;

        /// <summary>
        /// <see cref="UserName"/>
        /// </summary>
        private string userName;

        /// <summary>
        /// <see cref="Password"/>
        /// </summary>
        private string password;

        /// <summary>
        /// <see cref="SessionExpires"/>
        /// </summary>
        private bool sessionExpires;

        /// <summary>
        /// <see cref="IsUserLogged"/>
        /// </summary>
        private bool userIsLogged;

        /// <summary>
        /// Session token of the current user
        /// </summary>
        private string sessionToken;

        /// <summary>
        /// Id of the current user
        /// </summary>
        private string userId;

        /// <summary>
        /// <see cref="IsUserLoggedFromProxy"/>
        /// </summary>
        private bool userIsLoggedFromProxy;

        /// <summary>
        /// <see cref="IsSignInOutError"/>
        /// </summary>
        private bool isSignInOutError;

        /// <summary>
        /// <see cref="IsSigningIn"/>
        /// </summary>
        private bool isSigningIn;

        /// <summary>
        /// <see cref="IsSignInNotVerified"/>
        /// </summary>
        private bool isSignInNotVerified;

        /// <summary>
        /// <see cref="CipValue"/>
        /// </summary>
        private bool cipValue;

        /// <summary>
        /// Application Version
        /// </summary>
        private string galvarexVersion;

        /// <summary>
        /// User-agent string passed to the account reactivation request built in
        /// DoResendActivationEmail.
        /// </summary>
        private string userAgent;

        private IServiceUri serviceUri;

        /// <summary>
        /// True when the proxy is chosen automatically; IsManualProxy returns its negation, and
        /// setting IsAutomaticProxy to true clears the four manual proxy fields.
        /// </summary>
        private bool isAutomaticProxy;

        /// <summary>
        /// Manual proxy host as loaded, received from the coordinator or entered by the user; it is
        /// held as text and passed unchanged to SetManualHttpProxy.
        /// </summary>
        private string manualProxyName;

        /// <summary>
        /// Manual proxy port, kept as a string rather than parsed, so no range or format check
        /// happens in this class.
        /// </summary>
        private string manualProxyPort;

        /// <summary>
        /// Manual proxy user name, always sent together with host, port and password in one
        /// SetManualHttpProxy call.
        /// </summary>
        private string manualProxyUser;

        /// <summary>
        /// Manual proxy password, sent along with the other three manual fields whenever the proxy
        /// is applied or cleared.
        /// </summary>
        private string manualProxyPassword;

        #region Commands

        /// <summary>
        /// SignIn command
        /// </summary>
        private RelayCommand signInCommand;

        /// <summary>
        /// SignOut command
        /// </summary>
        private RelayCommand signOutCommand;

        /// <summary>
        /// CancelAll command
        /// </summary>
        private RelayCommand cancelAllCommand;

        /// <summary>
        /// Cip commant
        /// </summary>
        private RelayCommand cipCommand;

        /// <summary>
        /// ShowAboutDialog command
        /// </summary>
        private RelayCommand showAboutDialogCommand;

        /// <summary>
        /// ShowSignInDialog command
        /// </summary>
        private RelayCommand showSignInDialogCommand;

        /// <summary>
        /// ShowHistory command
        /// </summary>
        private RelayCommand showHistoryCommand;

        /// <summary>
        /// ShowEpsSupport command
        /// </summary>
        private RelayCommand showEpsSupportCommand;


        /// <summary>
        /// ShowCancelAllUploads command
        /// </summary>
        private RelayCommand showCancelAllUploads;

        /// <summary>
        /// ForgotPassword command
        /// </summary>
        private RelayCommand forgotPasswordCommand;

        /// <summary>
        /// NewToEprint command
        /// </summary>
        private RelayCommand newToEPrintCommand;

        /// <summary>
        /// ResendActivationEmail command
        /// </summary>
        private RelayCommand resendActivationEmail;

        /// <summary>
        /// SetHttpProxy command
        /// </summary>
        private RelayCommand setHttpProxy;

        #endregion

        /// <summary>
        /// Seeds every mirrored field from the coordinator before any handler is attached, so
        /// bindings start from the coordinator's current values. The out arguments write the
        /// backing fields directly, so no PropertyChanged is raised while the object is being
        /// built.
        /// </summary>
        public HistoryManagerViewModel(ICoordinator coordinator, IWindowController controller, IApplicationSettings applicationSettings, string galvarexVersion, string userAgent, IServiceUri serviceUri)
        {
            this.coordinator = coordinator;
            this.controller = controller;
            this.applicationSettings = applicationSettings;
            // Starts empty. Items enter only through NewUploadAdded, which is handled after
            // construction, and leave only through UploadDeleted.
            uploads = new ObservableCollection<IUploadViewModel>();
            // The uploader and session statuses start as fixed defaults rather than values read
            // from the coordinator. They change only when UploaderStatusChanged or
            // UserSessionStatusChanged is raised.
            uploaderStatus = SyveLor.Coordinator.UploaderStatus.Idle;
            userSessionStatus = SyveLor.Coordinator.UserSessionStatus.NotSigned;
            isSignInOutError = false;
            isSigningIn = false;
            isSignInNotVerified = false;
            cipValue = coordinator.GetCipValue();
            this.galvarexVersion = galvarexVersion;
            this.userAgent = userAgent;
            this.serviceUri = serviceUri;
            // User name, password and the session-expires flag come back through out parameters
            // straight into the backing fields.
            coordinator.GetLoginInfo(out userName, out password, out sessionExpires);
            userIsLogged = coordinator.IsUserLogged();
            coordinator.GetUserSessionInfo(out userId, out sessionToken);
            coordinator.GetManualHttpProxy(out manualProxyName, out manualProxyPort, out manualProxyUser, out manualProxyPassword);
            // Assigns the field, not the IsAutomaticProxy property, so reading automatic mode here
            // does not clear the manual values just loaded and does not call SetManualHttpProxy.
            isAutomaticProxy = coordinator.IsAutomaticProxy();
            // From here on, each coordinator event updates one mirrored value. Handlers run on
            // whatever thread the coordinator raises them on, which is why the upload handlers
            // check the dispatcher before touching the collection.
            coordinator.UserIdChanged += new EventHandler<UserIdChangedEventArgs>(coordinator_UserIdChanged);
            coordinator.UserIsLoggedChanged += new EventHandler<UserIsLoggedChangedEventArgs>(coordinator_UserIsLoggedChanged);
            coordinator.UserIsLoggedFromProxyChanged += new EventHandler<UserIsLoggedFromProxyChangedEventArgs>(coordinator_UserIsLoggedFromProxyChanged);
            coordinator.UserSessionStatusChanged += new EventHandler<UserSessionStatusChangedEventArgs>(CoordinatorUserSessionStatusChanged);
            coordinator.UserNameChanged += new EventHandler<UserNameChangedEventArgs>(coordinator_UserNameChanged);
            coordinator.PasswordChanged += new EventHandler<PasswordChangedEventArgs>(coordinator_PasswordChanged);
            coordinator.SessionExpiresChanged += new EventHandler<SessionExpiresChangedEventArgs>(coordinator_SessionExpiresChanged);
            coordinator.SessionTokenChanged += new EventHandler<SessionTokenChangedEventArgs>(coordinator_SessionTokenChanged);
            coordinator.NewUploadAdded += new EventHandler<NewUploadAddedEventArgs>(CoordinatorNewUploadAdded);
            coordinator.UploadProgressChanged += new EventHandler<UploadProgressChangedEventArgs>(CoordinatorUploadProgressChanged);
            coordinator.UploadDeleted += new EventHandler<UploadDeletedEventArgs>(CoordinatorUploadDeleted);
            coordinator.UploadStatusChanged += new EventHandler<UploadStatusChangedEventArgs>(CoordinatorUploadStatusChanged);
            coordinator.UploaderStatusChanged += new EventHandler<UploaderStatusChangedEventArgs>(CoordinatorUploaderStatusChanged);
            coordinator.CipValueChanged += new EventHandler<CipValueChangedEventArgs>(CoordinatorCipValueChanged);
            coordinator.NewProxy += new EventHandler<ChangeWebProxyArgs>(CoordinatorWebProxyChanged);
            coordinator.RemotePrintJobStatusChanged += new EventHandler<RemotePrintJobStatusChangedEventArgs>(coordinator_RemotePrintJobStatusChanged);
        }

        /// <summary>
        /// Finds the upload by id, copies the printer name and translates the remote job status
        /// into the item's print status. An id that matches no upload is ignored, and
        /// SingleOrDefault throws if more than one upload shares the id.
        /// </summary>
        private void coordinator_RemotePrintJobStatusChanged(object sender, RemotePrintJobStatusChangedEventArgs e)
        {
           var item = uploads.SingleOrDefault(upload => upload.UploadId == e.ItemId);
           if (item != null)
           {
              item.RemotePrinterName = e.RemotePrinterName;
              // Example: a Completed job first sets RemotePrinterName on the item, then sets its
              // PrintStatus to SentToPrinter.
              switch (e.Status)
              {
                 case RemotePrintJobStatus.Processing:
                    item.PrintStatus = Coordinator.PrintStatus.SendingToPrinter;
                    break;
                 case RemotePrintJobStatus.Completed:
                    item.PrintStatus = Coordinator.PrintStatus.SentToPrinter;
                    break;
                 case RemotePrintJobStatus.Failed:
                    item.PrintStatus = Coordinator.PrintStatus.FailedToPrint;
                    break;
                 // Any status not listed above maps to None, so new remote statuses still clear
                 // an earlier value.
                 default:
                    item.PrintStatus = Coordinator.PrintStatus.None;
                    break;
              }
           }
        }

        /// <summary>
        /// Copies the proxy pushed by the coordinator into the manual fields. It does not call
        /// SetManualHttpProxy back and does not change isAutomaticProxy.
        /// </summary>
        private void CoordinatorWebProxyChanged(object sender, ChangeWebProxyArgs e)
        {
            ManualProxyName = e.ProxyName;
            ManualProxyPort = e.ProxyPort;
            ManualProxyUser = e.ProxyUserName;
            ManualProxyPassword = e.ProxyPassword;
        }

        /// <summary>
        /// Updates only the local copy and does not call SetCipValue, so a change that comes from
        /// the coordinator is not sent back to it.
        /// </summary>
        private void CoordinatorCipValueChanged(object sender, CipValueChangedEventArgs e)
        {
            CipValue = e.CipValue;
        }

        /// <summary>
        /// Stores the new status first, then sets IsSigningIn, IsSignInOutError and
        /// IsSignInNotVerified so that at most one of the three is true after each event.
        /// </summary>
        private void CoordinatorUserSessionStatusChanged(object sender, UserSessionStatusChangedEventArgs e)
        {
            UserSessionStatus = e.UserSessionStatus;
            // Example: SignInProgress sets IsSigningIn to true and clears the other two flags. Any
            // status not named below clears all three.
            switch (UserSessionStatus)
            {
                case SyveLor.Coordinator.UserSessionStatus.SignInProgress:
                    IsSigningIn = true;
                    IsSignInNotVerified = false;
                    IsSignInOutError = false;
                    break;
                // The time-out and rejected states are treated as errors.
                case SyveLor.Coordinator.UserSessionStatus.SignInWrongCredentials:
                // NotSigned sits in the same group as the failures, so reaching the signed-out
                // state also sets the error flag.
                case SyveLor.Coordinator.UserSessionStatus.NotSigned:
                case SyveLor.Coordinator.UserSessionStatus.SignInInternalError:
                case SyveLor.Coordinator.UserSessionStatus.SignOutInternalError:
                case SyveLor.Coordinator.UserSessionStatus.SignInTimeOut:
                case SyveLor.Coordinator.UserSessionStatus.SignOutTimeOut:
                    IsSignInOutError = true;
                    IsSignInNotVerified = false;
                    IsSigningIn = false;
                    break;
                // A sign-in that reaches the not-verified state gets its own flag and is not
                // counted as an error.
                case SyveLor.Coordinator.UserSessionStatus.SignInNotVerified:
                    IsSignInNotVerified = true;
                    IsSignInOutError = false;
                    IsSigningIn = false;                    
                    break;
                default:
                    IsSignInNotVerified = false;
                    IsSignInOutError = false;
                    IsSigningIn = false;
                    break;
            }
        }

        /// <summary>
        /// Raises the notification on the calling thread; unlike the upload handlers, this one
        /// makes no dispatcher hop.
        /// </summary>
        private void CoordinatorUploaderStatusChanged(object sender, UploaderStatusChangedEventArgs e)
        {
            UploaderStatus = e.UploaderStatus;
        }

        /// <summary>
        /// Event handler for the coordinator UploadStatusChanged event
        /// </summary>
        private void CoordinatorUploadStatusChanged(object sender, UploadStatusChangedEventArgs e)
        {
            // Runs inline when there is no WPF application or when the caller is already on the UI
            // thread. Otherwise BeginInvoke queues the work, so the handler returns before the
            // change is applied and the captured e is read later.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                ChangeUploadStatus(e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ChangeUploadStatus(e);

                }));
            }
        }


        /// <summary>
        /// Changed Upload status
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void ChangeUploadStatus(UploadStatusChangedEventArgs e)
        {            
            // FirstOrDefault means that when ids are duplicated, only the first match changes. An
            // unknown id does nothing, including no balloon.
            var item = uploads.FirstOrDefault(p => p.UploadId == e.UploadId);
            if (item != null)
            {
               // Completion is assigned before status, so the item already holds both values when
               // the balloon below is given it.
               item.UploadCompletion = e.UploadCompletion;
               item.UploadStatus = e.UploadStatus;
               // DisableAlerts is read from application settings on every call, so toggling it
               // affects the very next status change.
               if (!this.DisableAlerts)
               {
               // Only Completed and Failed show a balloon. Other statuses, such as Pending or
               // InProgress, update the item without any alert.
               switch (item.UploadStatus)
               {
                    case SyveLor.Coordinator.UploadStatus.Completed:
                        controller.ShowBalloonDialog(BalloonStatus.UploadCompleted, item);
                        break;
                    case SyveLor.Coordinator.UploadStatus.Failed:
                        controller.ShowBalloonDialog(BalloonStatus.UploadFailed, item);
                        break;
               }
               }
            }
        }


        /// <summary>
        /// Event handler for the coordinator UploadDeleted event
        /// </summary>
        private void CoordinatorUploadDeleted(object sender, UploadDeletedEventArgs e)
        {
            // Same thread rule as the status handler: WPF expects a bound collection to be changed
            // on its dispatcher thread, so removal is marshalled there when needed.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                DeleteUpload(e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DeleteUpload(e);
                }));
            }
        }

        /// <summary>
        /// Deletes the upload
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void DeleteUpload(UploadDeletedEventArgs e)
        {
            // An id that was already removed or never added is ignored, so a repeated delete event
            // has no effect.
            var item = uploads.FirstOrDefault(p => p.UploadId == e.UploadId);
            if (item != null)
            {
                uploads.Remove(item);
                // UploaderStatus itself has not changed, but raising its notification makes
                // bindings on it read the value again after the list shrinks.
                OnPropertyChanged("UploaderStatus");
                // Asks WPF's CommandManager to raise RequerySuggested, so commands hooked to it
                // check CanExecute again. CancelAllCommand and ShowCancelAllUploadsCommand depend
                // on uploads.Count.
                CommandManager.InvalidateRequerySuggested();
            }
        }        

        /// <summary>
        /// Event handler for the coordinator UploadProgressChanged event
        /// </summary>
        private void CoordinatorUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Progress events off the UI thread are each queued separately with BeginInvoke and
            // applied in the order they were queued.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                UpdateUploadProgress(e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    UpdateUploadProgress(e);
                }));
            }
        }

        /// <summary>
        /// Updates the upload progress
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void UpdateUploadProgress(UploadProgressChangedEventArgs e)
        {
            // Progress for an id not in the list, such as one already deleted, is ignored; only
            // the byte count is copied onto the item.
            var item = uploads.FirstOrDefault(p => p.UploadId == e.UploadId);
            if (item != null)
            {
                item.BytesUploaded = e.BytesUploaded;
            }
        }

        /// <summary>
        /// Event handler for the coordinator NewUploadAdded event
        /// </summary>
        private void CoordinatorNewUploadAdded(object sender, NewUploadAddedEventArgs e)
        {
            // The new item is created on the dispatcher thread as well, because UploadViewModel is
            // constructed inside AddNewUpload.
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                AddNewUpload(e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    AddNewUpload(e);
                }));
            }
        }
       
        /// <summary>
        /// Adds new upload
        /// </summary>
        /// <param name="e">Event arguments</param>
        private void AddNewUpload(NewUploadAddedEventArgs e)
        {
            // Each item receives the coordinator and controller along with its id and remote-print
            // flag; the display name and size come from the event.
            var upload = new UploadViewModel(coordinator, controller, e.UploadId, e.IsRemotePrint);
            upload.FileName = e.DisplayName;
            upload.FileSize = e.UploadSize;
            // The timestamp is the local time at which this view model handles the event, not a
            // time carried by the event.
            upload.Date = DateTime.Now;
            uploads.Add(upload);
            // Asks for CanExecute to be checked again, so commands that need a non-empty list can
            // become enabled.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Event handler for the coordinator SessionTokenChanged event
        /// </summary>
        private void coordinator_SessionTokenChanged(object sender, SessionTokenChangedEventArgs e)
        {
            // Stored without notification; it is read when ShowHistory passes it to the
            // controller.
            sessionToken = e.SessionToken;
        }

        /// <summary>
        /// Event handler for the coordinator SessionExpiresChanged event
        /// </summary>
        private void coordinator_SessionExpiresChanged(object sender, SessionExpiresChangedEventArgs e)
        {
            SessionExpires = e.SessionExpires;
        }

        /// <summary>
        /// Event handler for the coordinator PasswordChanged event
        /// </summary>
        private void coordinator_PasswordChanged(object sender, PasswordChangedEventArgs e)
        {
            // Goes through the private setter, so bindings on Password are notified.
            Password = e.Password;
        }

        /// <summary>
        /// Event handler for the coordinator UserNameChanged event
        /// </summary>
        private void coordinator_UserNameChanged(object sender, UserNameChangedEventArgs e)
        {
            UserName = e.UserName;
        }

        /// <summary>
        /// Event hanlder for the coordinator UserIsLoggedFromProxyChanged event
        /// </summary>
        private void coordinator_UserIsLoggedFromProxyChanged(object sender, UserIsLoggedFromProxyChangedEventArgs e)
        {
            IsUserLoggedFromProxy = e.UserIsLoggedFromProxy;
        }

        /// <summary>
        /// Event handler for the coordinator UserIsLoggedChanged event
        /// </summary>
        private void coordinator_UserIsLoggedChanged(object sender, UserIsLoggedChangedEventArgs e)
        {
            IsUserLogged = e.UserIsLogged;
        }

        /// <summary>
        /// Event handler for the coordinator UserIdChanged event
        /// </summary>
        private void coordinator_UserIdChanged(object sender, UserIdChangedEventArgs e)
        {
            // Stored in the field directly, without a property change notification.
            userId = e.UserId;
        }

        /// <summary>
        /// SignIn command
        /// </summary>
        public RelayCommand SignInCommand
        {
            get
            {
                // Created once on first access and then reused. CanExecute is CanSignIn, so the
                // command is disabled while a user is logged in. The parameter must be a
                // LoginInformation: any other type fails the cast, and null fails when SignIn
                // reads its fields.
                return signInCommand ?? (signInCommand = new RelayCommand(
                    (object param) =>
                    {
                        SignIn((LoginInformation)param);
                    },
                    (object param) =>
                    {
                        return CanSignIn();
                    }));
            }
        }

        /// <summary>
        /// Checks if an user is currently logged
        /// </summary>
        /// <returns>True if no user is logged, false otherwise</returns>
        private bool CanSignIn()
        {
            return !IsUserLogged;
        }

        /// <summary>
        /// Signs in with the given login information
        /// </summary>
        private void SignIn(LoginInformation loginInformation)
        {
            // The credentials are stored before the sign-in request so the coordinator has them
            // when it acts on RequestedSignIn.
            coordinator.SetUserInfo(loginInformation.UserName, loginInformation.Password, loginInformation.SessionExpires);
            // Only requests the sign-in. Progress and the outcome come back through
            // UserSessionStatusChanged, which drives the three sign-in flags.
            coordinator.SetUserSessionStatus(SyveLor.Coordinator.UserSessionStatus.RequestedSignIn);
        }

        /// <summary>
        /// SignOut command
        /// </summary>
        public RelayCommand SignOutCommand
        {
            get
            {
                return signOutCommand ?? (signOutCommand = new RelayCommand(
                    (object param) =>
                    {
                        SignOut();
                    },
                    (object param) =>
                    {
                        return CanSignOut();
                    }));
            }
        }

        /// <summary>
        /// Checks if an user is currently logged
        /// </summary>
        /// <returns>True if a user is logged, false otherwise</returns>
        private bool CanSignOut()
        {
            return IsUserLogged;
        }

        /// <summary>
        /// Signs out the current user
        /// </summary>
        private void SignOut()
        {
            // Like sign-in, this only requests the change; the resulting status arrives later
            // through UserSessionStatusChanged.
            coordinator.SetUserSessionStatus(SyveLor.Coordinator.UserSessionStatus.RequestedSignOut);
        }

        /// <summary>
        /// CancelAll command
        /// </summary>
        public RelayCommand CancelAllCommand
        {
            get
            {
                return cancelAllCommand ?? (cancelAllCommand = new RelayCommand(
                    (object result) =>
                    {
                        CancelAll();
                    },
                    (object result) =>
                    {
                        return CanCancelAll();
                    }));
            }
        }

        /// <summary>
        /// Checks if at least one upload is running
        /// </summary>
        /// <returns>True if the list is not empty, false otherwise</returns>
        private bool CanCancelAll()
        {
            // Any upload in the list counts, finished or failed ones included, even though
            // CancelAll acts only on pending and running items.
            if (uploads.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancels all uploads
        /// </summary>
        private void CancelAll()
        {
            // Works on a copy, so removals from uploads that happen while items are being
            // cancelled do not disturb the enumeration.
            var queuedItems = new ObservableCollection<IUploadViewModel>(uploads);
            foreach (IUploadViewModel upload in queuedItems)
            {
                // Completed and Failed items are skipped. Each remaining item is cancelled only if
                // its own command allows it at that moment.
                if (upload.UploadStatus == Coordinator.UploadStatus.Pending ||                
                    upload.UploadStatus == Coordinator.UploadStatus.InProgress)
                {
                    if (upload.CancelUploadCommand.CanExecute(null))
                    {
                        upload.CancelUploadCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Cip command
        /// </summary>
        public RelayCommand CipCommand
        {
            get
            {
                return cipCommand ?? (cipCommand = new RelayCommand(
                     (object param) =>
                     {
                         ChangeCip();
                     }
                    ));
            }
        }

        /// <summary>
        /// Change cip
        /// </summary>
        private void ChangeCip()
        {
            // Sends the value CipValue holds right now, as set through its setter or by
            // CoordinatorCipValueChanged; the command parameter is ignored.
            coordinator.SetCipValue(CipValue);
        }

        /// <summary>
        /// SetProxy command
        /// </summary>
        public RelayCommand SetHttpProxy
        {
            get
            {
                return setHttpProxy ?? (setHttpProxy = new RelayCommand(
                     (object param) =>
                     {
                         ApplyProxyChanges();
                     }
                    ));
            }
        }

        /// <summary>
        /// Change Proxy Settings
        /// </summary>
        private void ApplyProxyChanges()
        {            
            // Sends all four manual fields as they stand, including empty strings left behind
            // after automatic proxy was turned on.
            coordinator.SetManualHttpProxy(ManualProxyName, ManualProxyPort, ManualProxyUser, ManualProxyPassword);
        }


        /// <summary>
        /// ShowAboutDialog command
        /// </summary>
        public RelayCommand ShowAboutDialogCommand
        {
            get
            {
                return showAboutDialogCommand ?? (showAboutDialogCommand = new RelayCommand(
                    (object tmp) =>
                    {
                        ShowAboutDialog();
                    }));
            }
        }

        /// <summary>
        /// Show the About dialog
        /// </summary>
        private void ShowAboutDialog()
        {
            controller.ShowAbout();
        }

        /// <summary>
        /// ShowSignInDialog command
        /// </summary>
        public RelayCommand ShowSignInDialogCommand
        {
            get
            {
                return showSignInDialogCommand ?? (showSignInDialogCommand = new RelayCommand(
                    (object result) =>
                    {
                        ShowSignInDialog();
                    },
                    (object result) =>
                    {
                        return CanShowSignInDialog();
                    }));
            }
        }

        /// <summary>
        /// Checks if a user is currently logged or not
        /// </summary>
        /// <returns>True if no user is currently logged, false otherwise</returns>
        private bool CanShowSignInDialog()
        {
            return !IsUserLogged;
        }

        /// <summary>
        /// Show the SignIn dialog if the user is not currently logged
        /// </summary>
        private void ShowSignInDialog()
        {
            // The controller receives this instance; its SignInCommand expects a LoginInformation
            // parameter.
            controller.ShowSignIn(this);
        }

        /// <summary>
        /// ShowHistory command
        /// </summary>
        public RelayCommand ShowHistoryCommand
        {
            get
            {
                return showHistoryCommand ?? (showHistoryCommand = new RelayCommand(
                    (object param) =>
                    {
                        ShowHistory();
                    }));
            }
        }

        /// <summary>
        /// Show history
        /// </summary>
        private void ShowHistory()
        {
            // Uses the user name and session token held at the time of the call, as last updated
            // by the coordinator's events.
            controller.ShowHistory(userName, sessionToken);
        }

        /// <summary>
        /// ShowEpsSupport command
        /// </summary>
        public RelayCommand ShowEpsSupportCommand
        {
            get
            {
                return showEpsSupportCommand ?? (showEpsSupportCommand = new RelayCommand(
                    (object param) =>
                    {
                        ShowEpsSupport();
                    }));
            }
        }

        /// <summary>
        /// Show eps support link
        /// </summary>
        private void ShowEpsSupport()
        {
            // Opens the support page through the system's default handler for the address.
            Process.Start("http://www.vendor.example/go/eprintandshare/support");
        }

       /// <summary>
       /// ShowCancelAllUploads command
       /// </summary>
        public RelayCommand ShowCancelAllUploadsCommand
        {
            get
            {
                return showCancelAllUploads ?? (showCancelAllUploads = new RelayCommand(
                    (object result) =>
                    {
                        ShowCancelAllUploads();
                    },
                    (object result) =>
                    {
                        return CanShowCancelAllUploads();
                    }));
            }
        }

        /// <summary>
        /// Checks if at least one upload is running
        /// </summary>
        /// <returns>True if the list is not empty, false otherwise</returns>
        private bool CanShowCancelAllUploads()
        {
            // Same rule as CanCancelAll: enabled whenever the list holds any upload, whatever its
            // status.
            if (uploads.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ForgotPassword command
        /// </summary>
        public RelayCommand ForgotPasswordCommand
        {
            get
            {
                return forgotPasswordCommand ?? (forgotPasswordCommand = new RelayCommand(
                    (object param) =>
                    {
                        ForgotPassword();
                    }
                ));
            }
        }

        /// <summary>
        /// Forgot password, show the forgot password dialog
        /// </summary>
        private void ForgotPassword()
        {
            controller.ShowForgotPassword();
        }

        /// <summary>
        /// NewToEPrint command
        /// </summary>
        public RelayCommand NewToEPrintCommand
        {
            get
            {
                return newToEPrintCommand ?? (newToEPrintCommand = new RelayCommand(
                   (object param) =>
                   {
                       NewToEPrint();
                   }));
            }
        }

        /// <summary>
        /// Show the page for new to eprint
        /// </summary>
        private void NewToEPrint()
        {
            controller.ShowNewToEPrint();
        }

        /// <summary>
        /// Show cancel all uploads confirmation dialo
        /// </summary>
        private void ShowCancelAllUploads()
        {
            // Only opens the confirmation dialog; nothing is cancelled here.
            controller.ShowCancelAllUploadsDialog();
        }

        /// <summary>
        /// Resends activation email
        /// </summary>
        public RelayCommand ResendActivationEmail
        {
            get
            {
                return resendActivationEmail ?? (resendActivationEmail = new RelayCommand(
                    (object param) =>
                    {
                        DoResendActivationEmail();
                    }
                ));
            }
        }

        /// <summary>
        /// Requests a new activation email for the current user
        /// </summary>
        public void DoResendActivationEmail()
        {
            ePSAccountReactivator reactivator = new ePSAccountReactivator(this.UserName, "https://" + serviceUri.ServiceUri, userAgent);
            // A new reactivator and a new subscription are made on each call, and the result is
            // reported only through ResponseReceived.
            reactivator.ResponseReceived += new EventHandler<ePSAccountReactivatorReponseEventArgs>(reactivator_ResponseReceived);
            // Returns at once; the outcome is handled later in reactivator_ResponseReceived.
            reactivator.SendRequestAsync();
        }

        /// <summary>
        /// Chooses the success or failure dialog from Response.Success alone; no other part of the
        /// response is read.
        /// </summary>
        private void reactivator_ResponseReceived(object sender, ePSAccountReactivatorReponseEventArgs e)
        {
            if (e.Response.Success)
            {
                controller.ShowEmailActivationSucess();
            }
            else
            {
                controller.ShowEmailActivationFailed();
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.Uploads"/>
        /// </summary>
        public IList<IUploadViewModel> Uploads
        {
            // Returns the live collection, not a copy, so the same instance the handlers add to
            // and remove from is what callers see.
            get { return uploads; }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.UserSessionStatus"/>
        /// </summary>
        public SyveLor.Coordinator.UserSessionStatus UserSessionStatus
        {
            get
            {
                return userSessionStatus;
            }
            // Private setter: only the UserSessionStatusChanged handler changes this value.
            private set
            {
                userSessionStatus = value;
                OnPropertyChanged("UserSessionStatus");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.UploaderStatus"/>
        /// </summary>
        public SyveLor.Coordinator.UploaderStatus UploaderStatus
        {
            get
            {
                return uploaderStatus;
            }
            private set
            {
                uploaderStatus = value;
                OnPropertyChanged("UploaderStatus");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.UserName"/>
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.Password"/>
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            private set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.SessionExpires"/>
        /// </summary>
        public bool SessionExpires
        {
            get
            {
                return sessionExpires;
            }
            private set
            {
                sessionExpires = value;
                OnPropertyChanged("SessionExpires");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.IsUserLogged"/>
        /// </summary>
        public bool IsUserLogged
        {
            get
            {
                return userIsLogged;
            }
            private set
            {
                userIsLogged = value;
                OnPropertyChanged("IsUserLogged");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.IsUserLoggedFromProxy"/>
        /// </summary>
        public bool IsUserLoggedFromProxy
        {
            get
            {
                return userIsLoggedFromProxy;
            }
            private set
            {
                userIsLoggedFromProxy = value;
                OnPropertyChanged("IsUserLoggedFromProxy");
            }
        }


        /// <summary>
        /// <see cref="IHistoryManagerViewModel.CheckForUpdates"/>
        /// </summary>
        public bool CheckForUpdates
        {
            get
            {
                // An unset setting reads as true, so update checks stay on until they are turned
                // off.
                return applicationSettings.CheckForUpdates.GetValueOrDefault(true);
            }
            set
            {
                // Stores a non-null value, so once set, the default in the getter no longer
                // applies.
                applicationSettings.CheckForUpdates = value;
                OnPropertyChanged("CheckForUpdates");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.DoNotUpload"/>
        /// </summary>
        public bool DoNotUpload
        {
            get
            {
                // An unset setting reads as false.
                return applicationSettings.DoNotUpload.GetValueOrDefault(false);
            }
            set
            {
                applicationSettings.DoNotUpload = value;
                OnPropertyChanged("DoNotUpload");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.DisableAlerts"/>
        /// </summary>
        public bool DisableAlerts
        {
            get
            {
                // An unset setting reads as false, so balloons show until alerts are disabled;
                // ChangeUploadStatus reads this on every status change.
                return applicationSettings.DisableAlerts.GetValueOrDefault(false);
            }
            set
            {
                applicationSettings.DisableAlerts = value;
                OnPropertyChanged("DisableAlerts");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.AppName"/>
        /// </summary>
        public string AppName
        {
            get
            {
                // Fixed display name, not read from settings.
                return "IXVEVO ePrint & Share";
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.IsSignInOutError"/>
        /// </summary>
        public bool IsSignInOutError
        {
            get
            {
                return isSignInOutError;
            }
            // Public setter, unlike IsSigningIn, so callers can clear the error flag. The next
            // session status event sets it again.
            set
            {
                isSignInOutError = value;
                OnPropertyChanged("IsSignInOutError");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.IsSigningIn"/>
        /// </summary>
        public bool IsSigningIn
        {
            get
            {
                return isSigningIn;
            }
            private set
            {
                isSigningIn = value;
                OnPropertyChanged("IsSigningIn");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.IsSignInNotVerified"/>
        /// </summary>
        public bool IsSignInNotVerified
        {
            get
            {
                return isSignInNotVerified;
            }
            set
            {
                isSignInNotVerified = value;
                OnPropertyChanged("IsSignInNotVerified");
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.AppVersion"/>
        /// </summary>
        public string AppVersion
        {
            get
            {
                // Version string given to the constructor; nothing in this class changes it.
                return galvarexVersion;
            }
        }

        /// <summary>
        /// <see cref="IHistoryManagerViewModel.CipValue"/>
        /// </summary>
        public bool CipValue
        {
            get
            {
                return cipValue;
            }
            // Changes only the local value and notifies bindings; the coordinator learns of it
            // only when CipCommand runs.
            set
            {
                cipValue = value;
                OnPropertyChanged("CipValue");
            }
        }

        /// <summary>
        /// The manual proxy setters store text without raising PropertyChanged and without
        /// contacting the coordinator; SetHttpProxy or IsAutomaticProxy sends them.
        /// </summary>
        public string ManualProxyName
        {
            get
            {
                return manualProxyName;
            }
            set
            {
                manualProxyName = value;
            }
        }

        public string ManualProxyPort
        {
            get
            {
                return manualProxyPort;
            }
            set
            {
                manualProxyPort = value;
            }
        }

        public string ManualProxyUser
        {
            get
            {
                return manualProxyUser;
            }
            set
            {
                manualProxyUser = value;
            }
        }

        public string ManualProxyPassword
        {
            get
            {
                return manualProxyPassword;
            }
            set
            {
                manualProxyPassword = value;
            }
        }

        public bool IsAutomaticProxy
        {
            get
            {
                return isAutomaticProxy;
            }
            // Turning automatic on clears the four manual fields and at once sends the empty
            // values to the coordinator. Turning it off changes only the flag; the fields reach
            // the coordinator when SetHttpProxy runs.
            set
            {
                isAutomaticProxy = value;
                if (isAutomaticProxy)
                {
                    ManualProxyName = String.Empty;
                    ManualProxyPort = String.Empty;
                    ManualProxyUser = String.Empty;
                    ManualProxyPassword = String.Empty;
                    coordinator.SetManualHttpProxy(ManualProxyName, ManualProxyPort, ManualProxyUser, ManualProxyPassword);
                }
            }
        }

        /// <summary>
        /// Derived from isAutomaticProxy on each read and has no backing field of its own.
        /// </summary>
        public bool IsManualProxy
        {
            get
            {
                return !isAutomaticProxy;
            }
        }      
    }
}
