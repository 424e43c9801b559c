/*
 * Drives a firmware upload from WPF commands and mirrors its state in bindable properties. Upload
 * clears the error flag, marks the upload as running and starts the IFirmwareUpload with a
 * completion callback and a progress callback. The callbacks update the progress and clear the
 * running flag, and on success they run the controller's EndCommand. The running flag decides
 * whether the upload command or the cancel command is enabled.
 */
using System.Windows.Input;
using SolvoDex.Model.FirmwareUpgrade;
using TorleTec.Utils;


namespace SolvoDex.ViewModel.Firmware
{
    public class FirmwareUploadViewModel : ViewModelBase, IFirmwareUploadViewModel, IFirmwareUpgradeViewModel
    {
        private IFirmwareUpload uploader;
        private RelayCommand uploadCommand;
        private RelayCommand cancelUploadCommand;

        private bool isUploading;
        private bool errorUploading;
        private int progress;

        #region Interface implementation
        public FirmwareUploadViewModel(IFirmwareUpload uploader)
        {
            this.uploader = uploader;

            this.isUploading = false;
            this.errorUploading = false;
            this.progress = 0;
        }

        public bool IsUploading
        {
            get
            {
                return isUploading;
            }
            set
            {
                isUploading = value;
                OnPropertyChanged("IsUploading");
            }
        }

        public bool ErrorUploading
        {
            get
            {
                return errorUploading;
            }
            set
            {
                errorUploading = value;
                // Mirrors the flag into the controller, so Controller must be assigned before any
                // upload: the first line of Upload already sets this property.
                Controller.Error = value;
                OnPropertyChanged("ErrorUploading");
            }
        }

        public int UploadProgress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                OnPropertyChanged("UploadProgress");
            }
        }

        public IFirmwareUpgradeController Controller
        {
            get;
            set;
        }
        #endregion Interface implementation

        #region Commands

        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    // Created on first read so every binding shares one instance; executable only
                    // while no upload is running.
                    uploadCommand = new RelayCommand(param => Upload(), param => CanUpload());
                }

                return uploadCommand;
            }
        }

        public ICommand CancelUploadCommand
        {
            get
            {
                if (cancelUploadCommand == null)
                {
                    cancelUploadCommand = new RelayCommand(param => CancelUpload(), param => CanCancelUpload());
                }

                return cancelUploadCommand;
            }
        }
        #endregion Commands

        #region Command logic
        private bool CanUpload()
        {
            return !IsUploading;
        }

        private void Upload()
        {
            ErrorUploading = false;
            IsUploading = true;

            uploader.StartUploadAsync((x) => uploadCompleted(x), (x) => uploadProgress(x));
        }

        private bool CanCancelUpload()
        {
            return IsUploading;
        }

        /// <summary>
        /// Only requests cancellation; IsUploading, and with it the enabled cancel command, stays
        /// true until the uploader calls uploadCompleted.
        /// </summary>
        private void CancelUpload()
        {
            uploader.CancelAsync();
        }
        #endregion Command logic


        #region Upload delegate functions
        private void uploadProgress(UploadProgressChangedEventArgs param)
        {
            UploadProgress = param.ProgressPercentage;
        }

        /// <summary>
        /// True counts as success and runs the controller's EndCommand when that command can
        /// execute; false only raises the error flag.
        /// </summary>
        private void uploadCompleted(bool param)
        {
            IsUploading = false;
            if (param)
            {
                ErrorUploading = false;
                if (Controller.EndCommand.CanExecute(null))
                {
                    Controller.EndCommand.Execute(null);
                }
            }
            else
            {
                ErrorUploading = true;
            }          

            // The callback can arrive without any user input, so WPF is told to re-query
            // CanExecute; otherwise the upload and cancel buttons could keep a stale enabled
            // state.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion Upload delegate functions
    }
}
