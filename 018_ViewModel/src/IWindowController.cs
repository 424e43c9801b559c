using System;
using EldaRel;

namespace ViewModel
{
    /// <summary>
    /// Interface to draw our WPF windows.
    /// </summary>
    public interface IWindowController
    {

        /// <summary>
        /// Starts the window controller with the given history manager view model.
        /// </summary>
        /// <param name="historyManagerViewModel"></param>
        void Start(IHistoryManagerViewModel historyManagerViewModel);

        /// <summary>
        /// Shows the main history manager window; Start takes the view model it binds to.
        /// </summary>
        void ShowHistoryManager();

        /// <summary>
        /// Open the History dialog
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="sessionToken"></param>
        void ShowHistory(string userName, string sessionToken);

        /// <summary>
        /// Opens the "About" dialog for this service.
        /// </summary>
        void ShowAbout();

        /// <param name="historyManagerViewModel"></param>
        void ShowSignIn(IHistoryManagerViewModel historyManagerViewModel);

        /// <summary>
        /// Show a Cancel All dialog, which will ask for confirmation
        /// before cancelling all transfers.
        /// </summary>
        void ShowCancelAllUploadsDialog();

        /// <param name="updateMgr"></param>
        /// <param name="applicationSettings"></param>
        /// <param name="appDataDir"></param>
        /// <param name="userAgent"></param>
        void ShowUpdateDialog(object updateMgr, ApplicationSettings applicationSettings, String appDataDir, String userAgent);

        
        /// <summary>
        /// Show the user a two-button dialog with their two available choices.
        /// </summary>
        /// <param name="stringResourceKey">Resource key of the message to show</param>
        /// <returns>True if yes, False if no</returns>
        bool ShowYesNoDialog(string stringResourceKey);

        #region Balloon Dialogs

        /// <summary>
        /// Shows the forgot password dialog
        /// </summary>
        void ShowForgotPassword();

        /// <summary>
        /// Shows the new to eprint url
        /// </summary>
        void ShowNewToEPrint();
        
        /// <summary>
        /// Shows a balloon dialog, with a changeable message, based on the
        /// specific upload status.
        /// </summary>
        /// <param name="status">balloon type to show</param>
        /// <param name="uploadVM">upload vm to cancel if CancelAndExplain is sent</param>
        void ShowBalloonDialog(BalloonStatus status, IUploadViewModel uploadVM);

        /// <summary>
        /// Balloon shown when the activation email was sent again, following ResendActivationEmail.
        /// </summary>
        void ShowEmailActivationSucess();

        /// <summary>
        /// Balloon shown when sending the activation email again did not succeed.
        /// </summary>
        void ShowEmailActivationFailed();
        #endregion Balloon Dialogs
    }
}
