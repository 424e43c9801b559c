/*
 * Stands in for the history manager with fixed sample data. The constructor fills an upload list
 * with entries in a range of upload, print and completion states, and sets the sign-in state to
 * fixed values. Only three commands do anything (sign-in, cancel-all and about), and each hands
 * off to the window controller given to the constructor. The other commands return null. The
 * setters that store anything are the three settings flags and CipValue, and each raises a change
 * notification so bound views update.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using EldaRel;
using SyveLor;
using SyveLor.Coordinator;
using TorleTec.Utils;

namespace ViewModel
{
    public class FakeHistoryManagerViewModel : ViewModelBase, IHistoryManagerViewModel
    {
        #region Members
        private IList<IUploadViewModel> m_uploads;
        private UserSessionStatus m_userSessionStatus;
        private UploaderStatus m_uploaderStatus;
        private string m_username;
        private string m_password;

        private bool m_isUserLogged;
        private bool m_isUserLoggedFromProxy;
        private bool m_sessionExpires;

        private bool m_checkForUpdates;
        private bool m_doNotUpload;
        private bool m_disableAlerts;

        private bool m_cipValue;

        /// <summary>
        /// Receives the dialog requests from the three working commands. Only the constructor that
        /// takes it as a parameter assigns it.
        /// </summary>
        private IWindowController windowController;

        #endregion

        #region Constructor
        /// <summary>
        /// Sets nothing, so every field keeps its type's default value.
        /// </summary>
        public FakeHistoryManagerViewModel() { }
        public FakeHistoryManagerViewModel(IWindowController windowController)
        {
            // The entries cover the display cases in order. First come remote-print uploads in
            // printing, completed, canceled and error print states. Then come local uploads in
            // progress, completed and removed. Last is a failed upload repeated with each of seven
            // completion states.
            m_uploads = new List<IUploadViewModel>();
            m_uploads.Add(new FakeUploadViewModel("id1", true, "Document1.pdf", 
                System.DateTime.Now, UploadStatus.UploadCompletedActive, 15320, 
                37420, PrintStatus.Printing, "IXVEVO Designjet T520 24in Remote",
                UploadCompletion.Uploaded));
            m_uploads.Add(new FakeUploadViewModel("id2", true, "Document3.pdf", 
                System.DateTime.Now, UploadStatus.UploadCompletedActive, 2130109, 
                3459087, PrintStatus.PrintJobCompleted, "IXVEVO Designjet T120 Remote",
                UploadCompletion.Uploaded));
            m_uploads.Add(new FakeUploadViewModel("id3", true, "Document1.pdf", 
                System.DateTime.Now, UploadStatus.UploadCompletedActive, 15320, 
                37420, PrintStatus.PrintCanceled, "IXVEVO Designjet T520 24in Remote",
                UploadCompletion.Uploaded));
            m_uploads.Add(new FakeUploadViewModel("id4", true, "Document3.pdf", 
                System.DateTime.Now, UploadStatus.UploadCompletedActive, 2130109, 
                3459087, PrintStatus.PrintError, "IXVEVO Designjet T120 Remote",
                UploadCompletion.Uploaded));
            // At 15320 of 37420 bytes sent, this entry shows an upload about 41 percent done.
            m_uploads.Add(new FakeUploadViewModel("id5", false, "Document1.pdf", 
                System.DateTime.Now, UploadStatus.Uploading, 15320, 
                37420, PrintStatus.NotPrinted, string.Empty, UploadCompletion.Uploaded));
            // Here the bytes sent equal the file size, 3459087 of 3459087, so progress reads as
            // full.
            m_uploads.Add(new FakeUploadViewModel("id7", false, "Document4.pdf", System.DateTime.Now, 
                UploadStatus.UploadCompletedActive, 3459087, 3459087, PrintStatus.NotPrinted, 
                string.Empty, UploadCompletion.Uploaded));
            m_uploads.Add(new FakeUploadViewModel("id7", false, "Document4.pdf", System.DateTime.Now, 
                UploadStatus.UploadRemovedActive, 3459087, 3459087, PrintStatus.NotPrinted, 
                string.Empty, UploadCompletion.Pending));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", System.DateTime.Now, 
                UploadStatus.UploadFailedActive, 12004, 54620, PrintStatus.NotPrinted, 
                string.Empty, UploadCompletion.Pending));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                PrintStatus.NotPrinted, string.Empty, UploadCompletion.Uploaded));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                    System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                    PrintStatus.NotPrinted, string.Empty, UploadCompletion.UploadFailed));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                    System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                    PrintStatus.NotPrinted, string.Empty, UploadCompletion.UploadRemoved));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                    System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                    PrintStatus.NotPrinted, string.Empty, UploadCompletion.UploadCanceled));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                    System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                    PrintStatus.NotPrinted, string.Empty, UploadCompletion.PrintError));
            m_uploads.Add(new FakeUploadViewModel("id8", false, "Document5.pdf", 
                    System.DateTime.Now, UploadStatus.UploadFailedActive, 12004, 54620, 
                    PrintStatus.NotPrinted, string.Empty, UploadCompletion.NotSupported));
            // The sign-in state is fixed: not logged in, but logged in from the proxy, with an
            // unknown session status and an uploader status of HeleniXmppDown. None of these
            // change after construction, because their properties have no setters.
            m_username = "demo.user@mail.example";
            m_isUserLogged = false;


            m_userSessionStatus = UserSessionStatus.Unknown;
            m_uploaderStatus = UploaderStatus.HeleniXmppDown;
            m_password = "123";
            m_sessionExpires = false;

            m_isUserLoggedFromProxy = true;

            m_cipValue = false;
            this.windowController = windowController;
        }
        #endregion

        public RelayCommand SignInCommand
        {
            get { return null; }
        }

        /// <summary>
        /// Builds a new RelayCommand on every read instead of caching one. Running it opens the
        /// sign-in dialog, with this view model passed to the controller.
        /// </summary>
        public RelayCommand ShowSignInDialogCommand
        {
            get { return new RelayCommand(param => ShowSignInDialog()); }
        }

        public RelayCommand SignOutCommand
        {
            get { return null; }
        }
                     
        /// <summary>
        /// This also returns a fresh command on each read. It only asks the controller for the
        /// cancel-all dialog and changes no upload itself.
        /// </summary>
        public RelayCommand CancelAllCommand
        {
            get { return new RelayCommand(param => ShowCancelAllUploadsDialog()); }
        }

        public RelayCommand CipCommand
        {
            get { return null; }
        }

        public RelayCommand ShowAboutDialogCommand
        {
            get { return new RelayCommand(param => ShowAboutDialog()); }
        }

        public RelayCommand ResendActivationEmail
        {
            get { return null; }
        }

        void ShowCancelAllUploadsDialog()
        {
            windowController.ShowCancelAllUploadsDialog();
        }

        void ShowAboutDialog()
        {
            windowController.ShowAbout();
        }

        void ShowSignInDialog()
        {
            // Passes this instance to the controller along with the sign-in request.
            windowController.ShowSignIn(this);
        }

        
        public RelayCommand ForgotPasswordCommand
        {
            get
            {
                return null;
            }
        }

        public RelayCommand NewToEPrintCommand
        {
            get { return null; }
        }

        public RelayCommand ShowHistoryCommand
        {
            get 
            {
                return null;
            }
        }

        public RelayCommand ShowEpsSupportCommand
        {
            get
            {
                return null;
            }
        }
    

        public IList<IUploadViewModel> Uploads
        {
            get { return m_uploads; }
        }

        public UserSessionStatus UserSessionStatus
        {
            get { return m_userSessionStatus; }
        }

        public UploaderStatus UploaderStatus
        {
            get { return m_uploaderStatus; }
        }

        public string UserName
        {
            get { return m_username; }
        }

        public string Password
        {
            get { return m_password; }
        }

        public bool SessionExpires
        {
            get { return m_sessionExpires; }
        }

        public bool IsUserLogged
        {
            get { return m_isUserLogged; }
        }

        public bool IsUserLoggedFromProxy
        {
            get { return m_isUserLoggedFromProxy; }
        }

        /// <summary>
        /// Setting raises a CheckForUpdates change notification even when the value is unchanged.
        /// DoNotUpload and DisableAlerts below follow the same pattern.
        /// </summary>
        public bool CheckForUpdates
        {
            get { return m_checkForUpdates; }
            set
            {
                m_checkForUpdates = value;
                OnPropertyChanged("CheckForUpdates");
            }
        }

        public bool DoNotUpload
        {
            get { return m_doNotUpload; }
            set
            {
                m_doNotUpload = value;
                OnPropertyChanged("DoNotUpload");
            }
        }

        public bool DisableAlerts
        {
            get { return m_disableAlerts; }
            set
            {
                m_disableAlerts = value;
                OnPropertyChanged("DisableAlerts");
            }
        }

        public string AppName
        {
            get { return "IXVEVO ePrint & Share"; }
        }

        /// <summary>
        /// The setter discards its value, so this property always reads false. IsSignInNotVerified
        /// behaves the same way.
        /// </summary>
        public bool IsSignInOutError
        {
            get { return false; }
            set{ }
        }

        public bool IsSigningIn
        {
            get { return false; }
        }

        public bool IsSignInNotVerified
        {
            get { return false; }
            set { }
        }

        public string AppVersion
        {
            get { return "Fake 1.0.0.0"; }
        }

        /// <summary>
        /// Starts as false from the constructor and raises a notification on every set, whether or
        /// not the value changes.
        /// </summary>
        public bool CipValue
        {
            get
            {
                return m_cipValue;
            }
            set
            {
                m_cipValue = value;
                OnPropertyChanged("CipValue");
            }
        }


        /// <summary>
        /// Always null, so no balloon view model is exposed through this property.
        /// </summary>
        public IBalloonWindowViewModel BallooBalloonWindowViewModel
        {
            get { return null; }
        }
    }
}
