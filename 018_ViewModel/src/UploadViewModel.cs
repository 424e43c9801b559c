/*
 * Tracks one upload for display and turns user actions on it into coordinator calls. Apart from
 * UploadId and IsRemotePrint, the data properties are set after construction and raise change
 * notifications. The cancel, retry and remove commands are created lazily, and their can-execute
 * checks read UploadStatus, so the actions offered follow the current status. Changing PrintStatus
 * also raises a balloon through the window controller for the sent-to-printer and failed-to-print
 * states. When that happens on another thread, the balloon is moved to the UI dispatcher.
 */
using System;
using System.Diagnostics;
using SyveLor;
using TorleTec.Utils;
using System.Windows;
using static SyveLor.Coordinator;

namespace ViewModel
{
    public class UploadViewModel : ViewModelBase, IUploadViewModel
    {
        #region Members

        /// <summary>
        /// Receives cancel, delete, retry and remote-print requests. The commands in this class do
        /// not change this object's status themselves; they only call the coordinator.
        /// </summary>
        private ICoordinator coordinator;
        /// <summary>
        /// Used only by ShowRemotePrintBalloon to show print balloons.
        /// </summary>
        private IWindowController controller;
        private string uploadId;
        private bool isRemotePrint;

        private string fileName;
        private DateTime date;
        private long bytesUploaded;
        private long fileSize;
        private string remotePrinterName;

        private UploadStatus uploadStatus;
        private UploadCompletion uploadCompletion;
        private PrintStatus printStatus;

        private RelayCommand cancelUploadCommand;
        private RelayCommand retryUploadCommand;
        private RelayCommand removeUploadCommand;
        private RelayCommand showEpsSupportCommand;

        #endregion

        #region Constructors

        public UploadViewModel(
            ICoordinator coordinator,
            IWindowController controller,
            string uploadId,
            bool isRemotePrint)
        {
            this.coordinator = coordinator;
            this.controller = controller;
            this.uploadId = uploadId;
            this.isRemotePrint = isRemotePrint;
            this.fileName = String.Empty;
            this.date = DateTime.Now;
            this.bytesUploaded = 0;
            this.fileSize = 0;
            // A new row starts as Pending, as the coordinator's new items do, one of the states
            // CanCancelUpload accepts, so cancel is enabled until a status is assigned.
            this.uploadStatus = UploadStatus.Pending;
        }

        #endregion

        #region Commands

        public RelayCommand CancelUploadCommand
        {
            get
            {
                // Created once and cached, so a bound control keeps one command, and its
                // can-execute check reads the status as it is at that moment.
                if (this.cancelUploadCommand == null)
                    this.cancelUploadCommand = new RelayCommand(param => 
                        this.CancelUpload(), param => this.CanCancelUpload());

                return this.cancelUploadCommand;
            }
        }

        /// <summary>
        /// Statuses not listed here, such as Failed and Stored, fall through and leave cancel disabled.
        /// </summary>
        private bool CanCancelUpload()
        {
            bool canCancel = false;
            switch (this.UploadStatus)
            {
                case UploadStatus.InProgress:
                case UploadStatus.Pending:
                    canCancel = true;
                    break;
                case UploadStatus.Cancelled:
                case UploadStatus.Completed:
                    break;
            }

            return canCancel;
        }

        /// <summary>
        /// An InProgress upload is cancelled through the coordinator's current-upload request. The
        /// other status that CanCancelUpload allows, Pending, has its item deleted instead.
        /// </summary>
        private void CancelUpload()
        {
            if (this.UploadStatus == UploadStatus.InProgress)
            {
                coordinator.RequestCancelForCurrentUpload();
            }
            else
                coordinator.DeleteUploadItem(this.uploadId);
        }

        public RelayCommand RetryUploadCommand
        {
            get
            {
                if (this.retryUploadCommand == null)
                    this.retryUploadCommand = new RelayCommand(param =>
                        this.RetryUpload(), param => this.CanRetryUpload());

                return this.retryUploadCommand;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so retry is offered for any Failed upload, and for a
        /// Completed upload only when it is a remote print. For example, a local Completed upload
        /// gives false and a remote Completed one gives true.
        /// </summary>
        private bool CanRetryUpload()
        {
            return this.UploadStatus == UploadStatus.Failed ||
                this.IsRemotePrint && this.UploadStatus == UploadStatus.Completed;
        }

        private void RetryUpload()
        {
            // A completed remote-print upload is only sent to print again, so the file is not
            // re-sent. The other case CanRetryUpload allows, Failed, restarts the upload.
            if (this.IsRemotePrint && this.UploadStatus == UploadStatus.Completed)
            {
                // retry printing remotely
                coordinator.PrintUploadedJobRemotely(this.UploadId);
            }
            else
            {
                // retry upload
                coordinator.SetUploadProgress(this.uploadId, 0);
                // Progress is reset to zero before the item goes back to Pending, so it does
                // not show the bytes sent by the failed attempt.
                coordinator.SetUploadInfo(this.uploadId, UploadStatus.Pending, UploadCompletion.NotCompleted);  
            }          
        }

        public RelayCommand RemoveUploadCommand
        {
            get
            {
                if (this.removeUploadCommand == null)
                    this.removeUploadCommand = new RelayCommand(param => 
                        this.RemoveUpload(), param => this.CanRemoveUpload());

                return this.removeUploadCommand;
            }
        }

        /// <summary>
        /// Any status other than InProgress can be removed, including Pending. An in-progress
        /// upload is handled by the cancel command instead.
        /// </summary>
        private bool CanRemoveUpload()
        {
            return this.UploadStatus != UploadStatus.InProgress;
        }

        private void RemoveUpload()
        {
            coordinator.DeleteUploadItem(this.uploadId);
        }

        public RelayCommand ShowEpsSupportCommand
        {
            get
            {
                if (this.showEpsSupportCommand == null)
                    this.showEpsSupportCommand = new RelayCommand(param => ShowEpsSupport());

                return this.showEpsSupportCommand;
            }
        }

        private void ShowEpsSupport()
        {
            // Opens the support address through the shell's default handler, the same way the fake
            // upload view model does.
            Process.Start("http://www.vendor.example/go/eprintandshare/support");
        }
        #endregion

        #region Properties

        public String UploadId
        {
            get { return this.uploadId; }
        }

        public bool IsRemotePrint
        {
            get { return this.isRemotePrint; }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
                this.OnPropertyChanged("Date");
            }
        }

        public UploadStatus UploadStatus
        {
            get
            {
                return this.uploadStatus;
            }
            set
            {
                this.uploadStatus = value;
                this.OnPropertyChanged("UploadStatus");
            }
        }

        public UploadCompletion UploadCompletion
        {
            get
            {
                return this.uploadCompletion;
            }
            set
            {
                this.uploadCompletion = value;
                this.OnPropertyChanged("UploadCompletion");
            }
        }

        public long BytesUploaded
        {
            get
            {
                return this.bytesUploaded;
            }
            set
            {
                this.bytesUploaded = value;
                this.OnPropertyChanged("BytesUploaded");
            }
        }

        public long FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }

        public string RemotePrinterName
        {
            get
            {
                return this.remotePrinterName;
            }
            set
            {
                this.remotePrinterName = value;
                this.OnPropertyChanged("RemotePrinterName");
            }
        }

        public PrintStatus PrintStatus
        {
            get
            {
                return this.printStatus;
            }
            set
            {
                // Setting the same value again does nothing, so a repeated status does not show
                // the balloon twice.
                if (value != this.printStatus)
                {
                    // With no WPF Application, or when already on its dispatcher thread, the
                    // balloon is shown at once. Otherwise it is queued on the UI thread, because
                    // WPF objects must be used on their dispatcher thread.
                    if(Application.Current == null || Application.Current.Dispatcher.CheckAccess())
                        ShowRemotePrintBalloon(value);
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,(Action) (()=> 
                        {
                            ShowRemotePrintBalloon(value);
                        }));
                    }

                    // The field and the notification update at once, while a queued balloon may
                    // run later. The captured value keeps the balloon tied to the status that
                    // triggered it.
                    this.printStatus = value;
                    this.OnPropertyChanged("PrintStatus");
                }
            }
        }

        
        #endregion

        #region Helper Methods
        /// <summary>
        /// Only SentToPrinter and FailedToPrint produce a balloon, mapped to
        /// BalloonStatus.SentToPrint and FailedToPrint, and this row is passed along with the
        /// status. Any other print status shows nothing.
        /// </summary>
        private void ShowRemotePrintBalloon(PrintStatus value)
        {
            switch (value)
            {
                case PrintStatus.SentToPrinter:
                    controller.ShowBalloonDialog(BalloonStatus.SentToPrint, this);
                    break;
                case PrintStatus.FailedToPrint:
                    controller.ShowBalloonDialog(BalloonStatus.FailedToPrint, this);
                    break;
            }
        }
        #endregion
    }

}
