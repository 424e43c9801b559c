/*
 * A state machine drives a firmware-upgrade wizard shown in one navigation window. Each command
 * builds a fresh page through an injected constructor delegate and binds it to the download view
 * model, the upload view model or the controller itself. It then swaps that page into the window
 * and moves State; each command's CanExecute check accepts only certain states. The main path runs
 * NotStarted, DownloadingFirmware, UploadingFirmware, End. Side branches lead to cancel pages and
 * to a no-connection page that can retry the download. End triggers the matching view model's
 * cancel command or records success, then closes the window.
 */
using System.Windows.Input;
using SolvoDex.ViewModel;
using TorleTec.Utils;
using SolvoDex.ViewModel.Firmware;
using SolvoDex;

namespace GalbeLix.FirmwareUpgrade
{
    public class FirmwareUpgradeController : ViewModelBase, IFirmwareUpgradeController
    {
        #region Constructors and Destructors
        /// <summary>
        /// Pages are produced by delegates, so every transition gets a new page instance. The
        /// cancel-page variant returns an ICancelPage, which also carries a back-reference to the
        /// controller.
        /// </summary>
        public delegate IPage PageConstructor();
        public delegate ICancelPage CancelPageConstructor();

        public FirmwareUpgradeController(
            IFirmwareDownloadViewModel downloadViewModel,
            IFirmwareUploadViewModel uploadViewModel,
            INavigationWindow navigationWindow,
            PageConstructor downloadPageConstructor,
            PageConstructor uploadPageConstructor,
            CancelPageConstructor cancelPageConstructor,
            PageConstructor noConnectionPageConstructor)
        {
            // NotStarted is the only state from which DownloadFirmware opens the dialog, so a new
            // controller must start here.
            state = ControllerState.NotStarted;
            error = false;
            this.navigationWindow = navigationWindow;
            // The controller becomes the window's DataContext, so the window's bindings can reach
            // State, Error and the commands.
            this.navigationWindow.DataContext = this;
            this.downloadViewModel = downloadViewModel;
            this.uploadViewModel = uploadViewModel;
            this.downloadPageConstructor = downloadPageConstructor;
            this.uploadPageConstructor = uploadPageConstructor;
            this.cancelPageConstructor = cancelPageConstructor;
            this.noConnectionPageConstructor = noConnectionPageConstructor;
            this.FirmwareUpgradeProcessCompletedSuccesfully = false;
        }

        #endregion
        

        #region Properties

        /// <summary>
        /// The setter is private, so only the command methods below move the state. Every
        /// assignment raises PropertyChanged, even when the value does not change.
        /// </summary>
        public ControllerState State
        {
            get
            {
                return state;
            }

            private set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Error is cleared by the constructor and raises a change notification on set; nothing
        /// else in this class reads or writes it.
        /// </summary>
        public bool Error
        {
            get
            {
                return error;
            }

            set
            {
                error = value;
                OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Cleared by the constructor and by each DownloadFirmware. It is set to true only by End
        /// leaving UploadingFirmware while the upload view model reports no error and no upload in
        /// progress. It raises no change notification.
        /// </summary>
        public bool FirmwareUpgradeProcessCompletedSuccesfully { get; set; }

        public INavigationWindow NavigationWindow
        {
            get
            {
                return navigationWindow;
            }
        }

        public IPage Content
        {
            get
            {
                // The as cast yields null when the window holds content that is not an IPage.
                return navigationWindow.Content as IPage;
            }

            // Centers the window over its owner using the page size, then sizes the window 10
            // wider and 45 taller than the page. Example: an owner with Top 100 and Height 600 and
            // a page 400 high gives Top = (600 - 400) / 2 + 100 = 200, and a window Height of 445.
            // The owner's position and size are read, so WindowOwner must be set before any page
            // is assigned.
            set
            {
                double pageHeight = value.Height;
                double windowFrameHeight = navigationWindow.Height;
                double pageWidth = value.Width;
                double windowFrameWidth = navigationWindow.Width;

                IWindow owner = navigationWindow.WindowOwner;

                navigationWindow.WindowStartupLoc = WindowStartupLoc.Manual;
                navigationWindow.Top = ((owner.Height - value.Height) / 2) + owner.Top;
                navigationWindow.Left = ((owner.Width - value.Width) / 2) + owner.Left;
                navigationWindow.Width = value.Width + 10;
                navigationWindow.Height = value.Height + 45;
                navigationWindow.Content = value;
            }
        }

        #endregion






        #region Commands



        /// <summary>
        /// Each command property creates its RelayCommand on first read and then keeps returning
        /// the same instance. The second lambda is the CanExecute check, which answers from the
        /// current State.
        /// </summary>
        public ICommand DownloadFirmwareCommand
        {
            get
            {
                if (downloadFirmwareCommand == null)
                {
                    downloadFirmwareCommand = new RelayCommand(
                        param => DownloadFirmware(),
                        param => CanDownloadFirmware());
                }

                return downloadFirmwareCommand;
            }
        }

        public ICommand CancelDownloadCommand
        {
            get
            {
                if (cancelDownloadCommand == null)
                {
                    cancelDownloadCommand = new RelayCommand(
                        param => CancelDownload(),
                        param => CanCancelDownload());
                }

                return cancelDownloadCommand;
            }
        }

        public ICommand NoConnectionCommand
        {
            get
            {
                if (noConnectionCommand == null)
                {
                    noConnectionCommand = new RelayCommand(
                        param => NoConnection(),
                        param => CanNoConnection());
                }

                return noConnectionCommand;
            }
        }

        public ICommand CancelNoConnectionCommand
        {
            get
            {
                if (cancelNoConnectionCommand == null)
                {
                    cancelNoConnectionCommand = new RelayCommand(
                        param => CancelNoConnection(),
                        param => CanCancelNoConnection());
                }

                return cancelNoConnectionCommand;
            }
        }

        public ICommand UploadFirmwareCommand
        {
            get
            {
                if (uploadFirmwareCommand == null)
                {
                    uploadFirmwareCommand = new RelayCommand(
                        param => UploadFirmware(),
                        param => CanUploadFirmware());
                }

                return uploadFirmwareCommand;
            }
        }

        public ICommand CancelUploadCommand
        {
            get
            {
                if (cancelUploadCommand == null)
                {
                    cancelUploadCommand = new RelayCommand(
                        param => CancelUpload(),
                        param => CanCancelUpload());
                }

                return cancelUploadCommand;
            }
        }

        public ICommand EndCommand
        {
            get
            {
                if (endCommand == null)
                {
                    endCommand = new RelayCommand(
                        param => End(),
                        param => CanEnd());
                }

                return endCommand;
            }
        }

        #endregion
              

        #region Command Execution

        /// <summary>
        /// Accepted at first start, on the way back from the download cancel page, and as a retry
        /// from the no-connection page.
        /// </summary>
        private bool CanDownloadFirmware()
        {
            if (State == ControllerState.NotStarted ||
                State == ControllerState.CancelDownload ||
                State == ControllerState.NoConnection)
            {
                return true;
            }

            return false;
        }

        private void DownloadFirmware()
        {
            IPage page = downloadPageConstructor();
            page.DataContext = downloadViewModel;
            this.Content = page;

            // The previous state is captured before it is overwritten because it decides the
            // follow-up. NotStarted shows the window, NoConnection re-runs the download, and from
            // CancelDownload only the page and state change.
            ControllerState oldState = State;

            this.State = ControllerState.DownloadingFirmware;
            this.FirmwareUpgradeProcessCompletedSuccesfully = false;

            if (oldState == ControllerState.NotStarted)
            {
                // Only a start from NotStarted shows the window; every later transition just
                // replaces its Content.
                this.NavigationWindow.ShowDialog();
            }
            else if (oldState == ControllerState.NoConnection)
            {
                this.downloadViewModel.DownloadCommand.Execute(null);
            }
        }

        private bool CanCancelDownload()
        {
            if (State == ControllerState.DownloadingFirmware)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The cancel page gets the controller both as Controller and as DataContext. From
        /// CancelDownload, DownloadFirmwareCommand returns to the download page and EndCommand
        /// finishes.
        /// </summary>
        private void CancelDownload()
        {
            ICancelPage page = cancelPageConstructor();
            page.Controller = this;
            page.DataContext = this;
            this.Content = page;

            State = ControllerState.CancelDownload;
        }

        /// <summary>
        /// Accepted while downloading, from the no-connection cancel page, and again from
        /// NoConnection, which rebuilds the page.
        /// </summary>
        private bool CanNoConnection()
        {
            if (State == ControllerState.DownloadingFirmware
                || State == ControllerState.CancelNoConnection
                || State == ControllerState.NoConnection)
            {
                return true;
            }

            return false;
        }

        private void NoConnection()
        {
            IPage page = noConnectionPageConstructor();
            // The no-connection page binds to the download view model, the same one
            // DownloadFirmware later asks to retry.
            page.DataContext = downloadViewModel;
            this.Content = page;

            State = ControllerState.NoConnection;
        }

        private bool CanCancelNoConnection()
        {
            if (State == ControllerState.NoConnection)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// From CancelNoConnection, NoConnectionCommand goes back and EndCommand closes.
        /// DownloadFirmwareCommand is not accepted from this state.
        /// </summary>
        private void CancelNoConnection()
        {
            ICancelPage page = cancelPageConstructor();
            page.Controller = this;
            page.DataContext = this;
            this.Content = page;

            State = ControllerState.CancelNoConnection;
        }

        /// <summary>
        /// The upload can start only from DownloadingFirmware or when coming back from the upload
        /// cancel page; NoConnection cannot lead straight to it.
        /// </summary>
        private bool CanUploadFirmware()
        {
            if (State == ControllerState.DownloadingFirmware
                || State == ControllerState.CancelUpload)
            {
                return true;
            }

            return false;
        }

        private void UploadFirmware()
        {
            IPage page = uploadPageConstructor();
            page.DataContext = uploadViewModel;

            this.Content = page;

            // The success flag is left untouched here; End alone decides it after the upload.
            State = ControllerState.UploadingFirmware;
        }

        private bool CanCancelUpload()
        {
            if (State == ControllerState.UploadingFirmware)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// From CancelUpload, UploadFirmwareCommand rebuilds the upload page and EndCommand asks
        /// the upload view model to cancel.
        /// </summary>
        private void CancelUpload()
        {
            ICancelPage page = cancelPageConstructor();
            page.Controller = this;
            page.DataContext = this;
            this.Content = page;

            State = ControllerState.CancelUpload;
        }

        /// <summary>
        /// End is refused in NotStarted, DownloadingFirmware, NoConnection and End itself. It is
        /// accepted during UploadingFirmware whether or not the upload has finished, so End checks
        /// that itself.
        /// </summary>
        private bool CanEnd()
        {
            if (State == ControllerState.CancelDownload ||
                State == ControllerState.CancelUpload ||
                State == ControllerState.CancelNoConnection ||
                State == ControllerState.UploadingFirmware)
            {
                return true;
            }

            return false;
        }

        private void End()
        {
            // Each cancel command runs only if its own CanExecute allows it. CancelNoConnection
            // runs no cancel command and just closes.
            if (State == ControllerState.CancelDownload)
            {
                if (downloadViewModel.CancelDownloadCommand.CanExecute(null))
                {
                    downloadViewModel.CancelDownloadCommand.Execute(null);
                }
            }
            else if (State == ControllerState.CancelUpload)
            {
                if (uploadViewModel.CancelUploadCommand.CanExecute(null))
                {
                    uploadViewModel.CancelUploadCommand.Execute(null);
                }
            }
            else if (State == ControllerState.UploadingFirmware)
            {
                // Success needs a finished upload with no error; ending while an upload is still
                // running or after it failed leaves the flag false.
                if (!uploadViewModel.ErrorUploading && !uploadViewModel.IsUploading)
                {
                    FirmwareUpgradeProcessCompletedSuccesfully = true;
                }
            }


            // End matches no CanExecute check, so every command is disabled once the window
            // closes.
            State = ControllerState.End;

            // Closing comes after the state change, so State already reads End when the window
            // closes.
            this.NavigationWindow.Close();
        }

        #endregion

        #region Fields

        private ControllerState state;
        private bool error;
        private RelayCommand downloadFirmwareCommand;
        private RelayCommand cancelDownloadCommand;
        private RelayCommand noConnectionCommand;
        private RelayCommand cancelNoConnectionCommand;
        private RelayCommand uploadFirmwareCommand;
        private RelayCommand cancelUploadCommand;
        private RelayCommand endCommand;
        /// <summary>
        /// Hosts every page; the Content setter also repositions it against its owner window.
        /// </summary>
        private INavigationWindow navigationWindow;
        private PageConstructor downloadPageConstructor;
        private PageConstructor uploadPageConstructor;
        private CancelPageConstructor cancelPageConstructor;
        private PageConstructor noConnectionPageConstructor;

        private IFirmwareDownloadViewModel downloadViewModel;
        private IFirmwareUploadViewModel uploadViewModel;

        #endregion

    }
}
