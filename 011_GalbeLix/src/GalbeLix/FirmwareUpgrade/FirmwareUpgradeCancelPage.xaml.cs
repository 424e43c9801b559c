/*
 * Code-behind of the cancel confirmation page. Continuing runs the controller command for the step
 * that was interrupted, chosen from the controller's current cancel state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolvoDex.ViewModel.Firmware;

namespace GalbeLix.FirmwareUpgrade
{
    /// <summary>
    /// Asks whether to cancel the upgrade: Yes ends it (the controller's End command), No goes back
    /// to the step that was cancelled.
    /// </summary>
    public partial class FirmwareUpgradeCancelPage : Page, ICancelPage
    {
        public FirmwareUpgradeCancelPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be set before ContinueClick runs, because the click reads its State and its
        /// commands.
        /// </summary>
        public IFirmwareUpgradeController Controller { get; set; }

        object IPage.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        private void ContinueClick(object sender, RoutedEventArgs e)
        {
            ICommand command;
            switch (Controller.State)
            {
                case ControllerState.CancelUpload:
                    command = Controller.UploadFirmwareCommand;
                    break;
                case ControllerState.CancelNoConnection:
                    command = Controller.NoConnectionCommand;
                    break;
                // Any state other than the two named cancel states returns to the download step.
                default:
                    command = Controller.DownloadFirmwareCommand;
                    break;
            }

            // When the chosen command reports that it cannot run, the click does nothing.
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
