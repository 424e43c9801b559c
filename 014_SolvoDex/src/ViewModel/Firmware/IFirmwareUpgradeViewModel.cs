namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// Abstraction for the mandatory component of the firmware upgrading VMs.
    /// </summary>
    /// <remarks>
    /// Most of the behaviour of the MVVM Firmware upgrading is held
    /// in the <c>IFirmwareUpgradeController</c> which is responsible of the changes and tracking
    /// in between the required window and the sub windows of a main window
    /// inside the navigator.
    /// In important part is that all the user actions shoud trigger
    /// an action in the <c>IFirmwareUpgradeController</c>.
    /// All the VM actions are controlled by
    /// <seealso cref="ViewModel.Firmware.IFirmwareUpgradeController" />.
    /// </remarks>
    public interface IFirmwareUpgradeViewModel
    {
        /// <summary>
        /// Trigger for the upgrading behaviour, also is carriered
        /// at the Initialization and catched by
        /// <seealso cref="IFirmwareUpgradeController" /> to start. 
        /// </summary>
        IFirmwareUpgradeController Controller { get; set; }
    }
}
