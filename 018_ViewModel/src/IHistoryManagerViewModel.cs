using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using TorleTec.Utils;
using static SyveLor.Coordinator;

namespace ViewModel
{
    /// <summary>
    /// The Upload History Manager View Model, this serves
    /// as an interface between the Upload History data,
    /// and the UI, as well as commands to act upon the
    /// upload history data.
    /// </summary>
    public interface IHistoryManagerViewModel
    {
        /// <summary>
        /// Current uploads list. This list is shared with the <see cref="UploadCoordinator"/>.
        /// </summary>
        IList<IUploadViewModel> Uploads { get; }

        #region Commands

        /// <summary>
        /// Command to invoke when the Sign In button is selected
        /// </summary>
        RelayCommand SignInCommand { get; }

        /// <summary>
        /// Command to invoke when the Sign Out button is selected
        /// </summary>
        RelayCommand SignOutCommand { get; }

        /// <summary>
        /// Command to invoke when the Cancel All Uploads button is selected
        /// </summary>
        RelayCommand CancelAllCommand { get; }

        /// <summary>
        /// Command to invoke when the Continue in Print Dialog button is selected
        /// </summary>
        RelayCommand CipCommand { get; }       

        /// <summary>
        /// Command to invoke when the About dialog button is selected
        /// </summary>
        RelayCommand ShowAboutDialogCommand { get; }

        /// <summary>
        /// Command to invoke when the Sign In dialog button is selected
        /// </summary>
        RelayCommand ShowSignInDialogCommand { get; }

        /// <summary>
        /// Command to invoke when the History dialog button is selected
        /// </summary>
        RelayCommand ShowHistoryCommand { get; }

        /// <summary>
        /// Command to invoke when the EPS Support dialog button is selected
        /// </summary>
        RelayCommand ShowEpsSupportCommand { get; }

        /// <summary>
        /// Command to invoke when the Forgot password is selected
        /// </summary>
        RelayCommand ForgotPasswordCommand { get; }

        /// <summary>
        /// Command to invoke when the "New to ePrint?" Command is selected
        /// </summary>
        RelayCommand NewToEPrintCommand { get;  }

        /// <summary>
        /// Command to invoke when the ResendActivationEmail is checked
        /// </summary>
        RelayCommand ResendActivationEmail { get; }
        #endregion

        #region Bound Properties

        /// <summary>
        /// The UserSessionStatus indicates the login status.
        /// NONE: we are busy trying to figure out if the user is logged in.
        /// LOGGED_OUT
        /// LOGGED_IN
        /// </summary>
        UserSessionStatus UserSessionStatus { get; }

        /// <summary>
        /// Upload state read by the bindings; get-only here, so the UI shows it but cannot set it
        /// through this contract.
        /// </summary>
        UploaderStatus UploaderStatus { get; }


        /// <summary>
        /// User name, bound to the username textbox
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Whether the sign-in session should expire; read-only here, matching the flag of the same
        /// name stored with the login details.
        /// </summary>
        bool SessionExpires { get; }

        /// <summary>
        /// True if a user is logged in, else false
        /// </summary>
        bool IsUserLogged { get; }

        /// <summary>
        /// True if a user is logged in from the proxy server
        /// </summary>
        bool IsUserLoggedFromProxy { get; }

        /// <summary>
        /// CheckForUpdates, bound to the checkbox
        /// </summary>
        bool CheckForUpdates { get; set; }

        /// <summary>
        /// DoNotUpload, bound to the checkbox
        /// </summary>
        bool DoNotUpload { get; set; }

        /// <summary>
        /// The application name
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Signals that an error has occured during SignIn/SignOut process.
        /// </summary>
        bool IsSignInOutError { get; set; }

        /// <summary>
        /// True while a sign-in is in progress; get-only, so only the implementation can change it,
        /// and bindings can use it to mark the sign-in as busy.
        /// </summary>
        bool IsSigningIn { get; }
        /// <summary>
        /// This flag is en Error Flag for the UI. It triggers a UI error declared in the xaml if SignIn succeeded but user hasn't verified their account.
        /// </summary>
        bool IsSignInNotVerified { get; set; }

        /// <summary>
        /// The application version.
        /// </summary>
        string AppVersion { get; }

        /// <summary>
        /// Bound to the CIP checkbox 
        /// </summary>
        bool CipValue { get; set; }

        /// <summary>
        /// Bound setting with a getter and setter, like the other checkbox values; a binding can
        /// write it straight back into the view model.
        /// </summary>
        bool DisableAlerts { get; set; }

        #endregion

        /// <summary>
        /// Bindings must conform to INotifyPropertyChanged
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        
    }
}
