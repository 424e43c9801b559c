/*
 * Holds the fixed data shown in one balloon notification: a status, a document name shortened for
 * display, a remote printer name and the history manager view model passed in. The constructor
 * sets every value once, and read-only properties expose them. IsSuccessfullyAction turns the
 * status into a yes/no outcome.
 */
using TorleTec.Utils;
using System;

namespace ViewModel
{
    public class BalloonWindowViewModel : ViewModelBase, IBalloonWindowViewModel
    {
        #region Members
        private string m_documentName;
        private string m_remotePrinterName;
        private BalloonStatus m_balloonStatus;
        private IHistoryManagerViewModel m_historyManagerVM;
        /// <summary>
        /// This is the display limit for DocumentName, and it includes the three-dot suffix that
        /// DocumentNameTrimming appends.
        /// </summary>
        private int maxDocumentNameLength = 20;
        #endregion

        #region Constructors

        public BalloonWindowViewModel(IHistoryManagerViewModel historyManagerVM, BalloonStatus balloonStatus, string documentName, String remotePrinterName)
        {
            m_historyManagerVM = historyManagerVM;
            m_balloonStatus = balloonStatus;
            // The name is shortened once here, so DocumentName always returns the display form.
            // documentName must not be null, because its Length is read directly.
            m_documentName = DocumentNameTrimming(documentName);
            m_remotePrinterName = remotePrinterName;
        }
        #endregion

        #region Properties
        public IHistoryManagerViewModel HistoryManagerViewModel
        {
            get
            {
                return m_historyManagerVM;
            }

        }
        public string DocumentName
        {
            get
            {
                return this.m_documentName;
            }
        }

        public string RemotePrinterName
        {
            get
            {
                return this.m_remotePrinterName;
            }
        }

        public BalloonStatus BalloonStatus
        {
            get
            {
                return this.m_balloonStatus;
            }
        }

        public bool IsSuccessfullyAction
        {
            get
            {
                return SuccessfullyAction(m_balloonStatus);
            }
        }
        #endregion

        #region HelperMethods
        /// <summary>
        /// Only UploadCompleted and SentToPrint count as success. Every other status, including
        /// FailedToPrint, gives false.
        /// </summary>
        private bool SuccessfullyAction(BalloonStatus balloonStatus)
        {
            if (balloonStatus == ViewModel.BalloonStatus.UploadCompleted 
                || balloonStatus == BalloonStatus.SentToPrint)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private string DocumentNameTrimming(string documentName)
        {
            // With the limit of 20, a 25-character name keeps its first 17 characters plus "...",
            // for exactly 20. A name of 20 characters or fewer is returned unchanged.
            if (documentName.Length > maxDocumentNameLength)
            {
                return documentName.Substring(0, maxDocumentNameLength - 3) + "...";
            }
            else
            {
                return documentName;
            }
        }
        #endregion

        
    }
}
