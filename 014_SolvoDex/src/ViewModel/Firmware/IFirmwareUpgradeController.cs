using System.Windows.Input;

namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// Abstraction for a controller of the label messages
    /// of the process of upgrading the firmware
    /// </summary>
    /// <remarks>
    /// All the actions are corresponded trough the ICommand
    /// protocol since it is a tactile interface. So all the
    /// possible states and actions shoul be here and can change
    /// according the main interface proposal. So the actions can
    /// be added without problem if more steps exist.
    /// </remarks>
    public interface IFirmwareUpgradeController
    {
        #region Commands for the switch actions

        /// <summary>
        /// Begins the process of downloading files
        /// </summary>
        ICommand DownloadFirmwareCommand { get; }

        /// <summary>
        /// Each command here has a ControllerState of the same name except End, which has the state
        /// End.
        /// </summary>
        ICommand CancelDownloadCommand { get; }

        ICommand NoConnectionCommand { get; }

        ICommand CancelNoConnectionCommand { get; }

        ICommand UploadFirmwareCommand { get; }

        ICommand CancelUploadCommand { get; }

        ICommand EndCommand { get; }
        #endregion
        #region Control Properties
        /// <summary>
        /// Error and FirmwareUpgradeProcessCompletedSuccesfully can be set from outside, so the
        /// view models can report results back.
        /// </summary>
        bool Error { get; set; }

        bool FirmwareUpgradeProcessCompletedSuccesfully { get; set; }

        /// <summary>
        /// State is get-only; it changes only through the commands above.
        /// </summary>
        ControllerState State { get; }


        #endregion

    }
}
