/*
 * Holds one upload row whose values are all given to the constructor, for use wherever an
 * IUploadViewModel is needed with no coordinator behind it. Its data properties store what they
 * are given and raise a change notification named after the property. The cancel, retry and remove
 * commands return null. Only the support command does anything, opening a support page through the
 * shell.
 */
using System;
using System.Diagnostics;

using SyveLor;
using SyveLor.Coordinator;
using TorleTec.Utils;

namespace ViewModel
{
    public class FakeUploadViewModel : ViewModelBase, IUploadViewModel
    {
        #region members
        private string m_uploadId;
        private bool m_isRemotePrint;

        private string m_filename;
        private DateTime m_date;
        private UploadStatus m_uploadStatus;
        private UploadCompletion m_uploadCompletion;
        private long m_bytesUploaded;
        private long m_fileSize;
        private string m_remotePrinterName;
        private PrintStatus m_printStatus;

        /// <summary>
        /// Created on the first read of ShowEpsSupportCommand and reused after that.
        /// </summary>
        private RelayCommand showEpsSupportCommand;
        #endregion

        #region constructors
        /// <summary>
        /// Arguments are stored as given, with no null or range checks. fileName and
        /// remotePrinterName may be empty, as the sample rows in the fake history manager show for
        /// local uploads.
        /// </summary>
        public FakeUploadViewModel(string uploadId, bool isRemotePrint, string fileName, DateTime date, 
            UploadStatus uploadStatus, long bytesUploaded, long fileSize, PrintStatus printStatus, 
            string remotePrinterName, UploadCompletion uploadCompletion)
        {
            m_uploadId = uploadId;
            m_isRemotePrint = isRemotePrint;
            m_filename = fileName;
            m_date = date;
            m_uploadStatus = uploadStatus;
            m_bytesUploaded = bytesUploaded;
            m_fileSize = fileSize;
            m_remotePrinterName = remotePrinterName;
            m_printStatus = printStatus;
            m_uploadCompletion = uploadCompletion;
        }
        #endregion

        #region commands
        public RelayCommand CancelUploadCommand
        {
            get { return null; }
        }

        public RelayCommand RetryUploadCommand
        {
            get { return null; }
        }

        public RelayCommand RemoveUploadCommand
        {
            get { return null; }
        }

        public RelayCommand ShowEpsSupportCommand
        {
            get 
            {
                // Lazy creation means every read after the first returns the same command
                // instance. The fake history manager's commands, by contrast, are rebuilt on each
                // read.
                if (this.showEpsSupportCommand == null)
                    this.showEpsSupportCommand = new RelayCommand(param => ShowEpsSupport());

                return this.showEpsSupportCommand;
            }
        }

        private void ShowEpsSupport()
        {
            // Hands the address to Process.Start, which opens it with the system's default handler
            // for web links. The upload's own state plays no part.
            Process.Start("http://www.vendor.example/go/eprintandshare/support");
        }
        #endregion

        #region properties
        public string UploadId
        {
            get { return m_uploadId; }
        }

        public bool IsRemotePrint
        {
            get { return m_isRemotePrint; }
        }

        /// <summary>
        /// UploadId and IsRemotePrint are fixed at construction. This property and the ones below
        /// can be changed after creation, and each notifies under its own name.
        /// </summary>
        public string FileName
        {
            get
            {
                return m_filename;
            }
            set
            {
                m_filename = value;
                OnPropertyChanged("FileName");
            }
        }

        public DateTime Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
                OnPropertyChanged("Date");
            }
        }

        public SyveLor.Coordinator.UploadStatus UploadStatus
        {
            get
            {
                return m_uploadStatus;
            }
            set
            {
                m_uploadStatus = value;
                OnPropertyChanged("UploadStatus");
            }
        }

        public SyveLor.Coordinator.UploadCompletion UploadCompletion
        {
            get
            {
                return m_uploadCompletion;
            }
            set
            {
                m_uploadCompletion = value;
                OnPropertyChanged("UploadCompletion");
            }
        }

        public long BytesUploaded
        {
            get
            {
                return m_bytesUploaded;
            }
            set
            {
                m_bytesUploaded = value;
                OnPropertyChanged("BytesUploaded");
            }
        }

        public long FileSize
        {
            get
            {
                return m_fileSize;
            }
            set
            {
                m_fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        public string RemotePrinterName
        {
            get
            {
                return m_remotePrinterName;

            }
            set
            {
                m_remotePrinterName = value;
                OnPropertyChanged("RemotePrinterName");
            }
        }

        public SyveLor.Coordinator.PrintStatus PrintStatus
        {
            get
            {
                return m_printStatus;

            }
            set
            {
                m_printStatus = value;
                OnPropertyChanged("PrintStatus");
            }
        }
        #endregion
    }
}
