using System.Windows.Input;

namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// This interface tracks the Navigator interaction that the
    /// users have with the window.
    /// </summary>
    public interface IFirmwareDownloadViewModel : IFirmwareUpgradeViewModel
    {
        #region Properties
        /// <summary>
        /// IsDownloading and ErrorDownloading are get-only here; only the implementation changes
        /// them.
        /// </summary>
        bool IsDownloading { get; }
        bool ErrorDownloading { get; }
        /// <summary>
        /// Progress is an int; its range is set by the implementation.
        /// </summary>
        int DownloadProgress { get; }


        #endregion

        #region Commands
        /// <summary>
        /// Following the remarks of IFirmwareUpgradeViewModel, these commands are expected to
        /// trigger actions on Controller.
        /// </summary>
        ICommand DownloadCommand { get; }
        ICommand CancelDownloadCommand { get; }

        #endregion
    }
}
