namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// Control of the states of the firmware upgrading process
    /// </summary>
    public enum ControllerState
    {
        /// <summary>
        /// The states are listed in the order of the upgrade flow, with each Cancel state placed
        /// after the step it cancels.
        /// </summary>
        NotStarted,
        NoConnection,
        CancelNoConnection,
        DownloadingFirmware,
        CancelDownload, 
        UploadingFirmware,
        CancelUpload, 
        End
    }
}
