using System;
using System.Collections.Generic;
using SolvoDex.ViewModel;

namespace SolvoDex.Services
{
    /// <summary>
    /// Abstraction to manipulate the windows
    /// </summary>
    /// <remarks>
    /// This class controls, which window is showing and if there's win in
    /// each one it close it and opens the desired window. All this operation
    /// via public method. It controls one event
    /// <list type="number">
    /// <listheader>List of events</listheader>
    /// <item>Preview cancelled</item>
    /// </list>
    /// </remarks>
    public interface IWindowController
    {
        #region Public methods

        /// <summary>
        /// Shows the zoom-and-pan window with that page selected on top
        /// </summary>
        void ShowZoomAndPanWindow(PageViewModel selectedPage);

        /// <summary>
        /// Shows the login dialog to let the user log in
        /// the tablet classmobile profile
        /// </summary>
        /// <param name="loginViewModel">View model to show</param>
        void ShowLoginDialog(LoginViewModel loginViewModel);

        /// <summary>
        /// Shows the SmartHelp menu
        /// </summary>
        void ShowHelpWindow();

        /// <summary>
        /// Show the information taked from the printer. 
        /// </summary>
        void ShowWarningListWindow(List<string> literalIds);
        #endregion
        #region Single foot print events

        /// <summary>
        /// Reports that the email activation succeeded.
        /// </summary>
        void ShowEmailActivationSucess();

        /// <summary>
        /// Reports that the email activation failed.
        /// </summary>
        void ShowEmailActivationFailed();

        /// <summary>
        /// Raised when the preview is cancelled, the one event this controller exposes.
        /// </summary>
        event EventHandler PreviewCancelled;
        #endregion
         
    }
}
