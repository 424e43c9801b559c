using System.Windows.Input;

namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// This interface tracks the Navigator interaction that the
    /// users have with the window.
    /// </summary>
    public interface IFirmwareUploadViewModel : IFirmwareUpgradeViewModel
    {
        #region Properties
        /// <summary>
        /// IsUploading and ErrorUploading are get-only here; only the implementation changes them.
        /// </summary>
        bool IsUploading { get; }
        bool ErrorUploading { get; }
        int UploadProgress { get; }

        #endregion

        #region Commands

        /// <summary>
        /// Upload actions are expected to reach Controller, as with the download view model.
        /// </summary>
        ICommand UploadCommand { get; }
        ICommand CancelUploadCommand { get; }

        #endregion
    }
}
