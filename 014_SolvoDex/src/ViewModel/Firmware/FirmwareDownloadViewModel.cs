/*
 * Starts the firmware download, tracks its state for the view and, when it ends, tells the upgrade
 * controller where to go next. DownloadCommand runs Download, which either hands off to the
 * no-connection step or starts the asynchronous download. The downloader's callbacks then set
 * DownloadProgress and call downloadCompleted. Controller must be assigned before Download runs or
 * ErrorDownloading is set, since both use it.
 */
using System.Windows.Input;
using SolvoDex.Model.FirmwareUpgrade;
using TorleTec.Utils;

namespace SolvoDex.ViewModel.Firmware
{
    /// <summary>
    /// Drives the firmware download, the mirror of FirmwareUploadViewModel: with no connection to
    /// the internet it sends the controller to its no-connection step, and a download whose hash
    /// checks moves the controller on to the upload.
    /// </summary>
    public class FirmwareDownloadViewModel : ViewModelBase, IFirmwareDownloadViewModel
    {
        private IFirmwareDownload downloader;
        private IInternetChecker internetChecker;
        private RelayCommand downloadCommand;
        private RelayCommand cancelDownloadCommand;

        private bool isDownloading;
        private bool errorDownloading;
        private int progress;

        public FirmwareDownloadViewModel(IFirmwareDownload downloader, IInternetChecker internetChecker)
        {
            this.downloader = downloader;
            this.internetChecker = internetChecker;
        }

        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        public bool ErrorDownloading
        {
            get { return errorDownloading; }
            set
            {
                errorDownloading = value;
                // Mirrors the error onto the controller, so clearing it here clears it there too.
                Controller.Error = value;
                OnPropertyChanged("ErrorDownloading");
            }
        }

        public int DownloadProgress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("DownloadProgress");
            }
        }

        public IFirmwareUpgradeController Controller { get; set; }

        public ICommand DownloadCommand
        {
            // Created on first use. It can run only while no download is in progress, and
            // CancelDownloadCommand only while one is.
            get { return downloadCommand ?? (downloadCommand = new RelayCommand(param => Download(), param => !IsDownloading)); }
        }

        public ICommand CancelDownloadCommand
        {
            get { return cancelDownloadCommand ?? (cancelDownloadCommand = new RelayCommand(param => downloader.CancelAsync(), param => IsDownloading)); }
        }

        private void Download()
        {
            // Without a connection the download state is left untouched and nothing starts.
            if (!internetChecker.IsConnectedToInternet)
            {
                if (Controller.NoConnectionCommand.CanExecute(null))
                {
                    Controller.NoConnectionCommand.Execute(null);
                }
                return;
            }
            // The error is cleared before a new attempt so a previous failure does not stay shown.
            ErrorDownloading = false;
            IsDownloading = true;
            downloader.StartDownloadAsync(downloadCompleted, param => DownloadProgress = param.ProgressPercentage);
        }

        /// <summary>
        /// A download that failed, was cancelled or whose hash does not check shows as an error.
        /// </summary>
        private void downloadCompleted(FirmwareDownloadResult result)
        {
            // Cleared first, on success or failure, so the download command is available again.
            IsDownloading = false;
            // A null result counts as a failure.
            if (result != null && result.IsDownloadedCorrectly)
            {
                if (Controller.UploadFirmwareCommand.CanExecute(null))
                {
                    Controller.UploadFirmwareCommand.Execute(null);
                }
            }
            else
            {
                ErrorDownloading = true;
            }
        }
    }
}
