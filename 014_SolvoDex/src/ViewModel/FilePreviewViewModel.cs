using System.Globalization;
using System.Windows;
using System.Windows.Input;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The file preview dialog of a page: the job's file, the page shown, the zoom, and the crop
    /// box the user draws, which Apply gives to the page.
    /// </summary>
    public class FilePreviewViewModel : ViewModelBase
    {
        private PageViewModel m_currentPageVM;
        private Rect m_cropBox = Rect.Empty;
        private double m_currentZoomFactor = 100;
        private bool m_isRenderPending;
        private bool? m_dialogResult;
        private RelayCommand m_resetCropCommand;
        private RelayCommand m_applyCropCommand;
        private RelayCommand m_closeCropCommand;

        public string JobPath { get; set; }

        /// <summary>
        /// The dialog's answer: true once a crop is applied, false when closed without; null while
        /// open. The dialog's window is bound to it (DialogHelper.DialogResult), so an answer
        /// closes it.
        /// </summary>
        public bool? DialogResult
        {
            get { return m_dialogResult; }
            set
            {
                m_dialogResult = value;
                OnPropertyChanged("DialogResult");
            }
        }

        public PageViewModel CurrentPageVM
        {
            get { return m_currentPageVM; }
            set
            {
                m_currentPageVM = value;
                CropBox = value == null ? Rect.Empty : value.PageSettings.CropBox;
                OnPropertyChanged("CurrentPageVM");
            }
        }

        /// <summary>
        /// Empty means the whole page.
        /// </summary>
        public Rect CropBox
        {
            get { return m_cropBox; }
            set
            {
                m_cropBox = value;
                OnPropertyChanged("CropBox");
            }
        }

        public bool IsRenderPending
        {
            get { return m_isRenderPending; }
            set
            {
                m_isRenderPending = value;
                OnPropertyChanged("IsRenderPending");
            }
        }

        public double CurrentZoomFactor
        {
            get { return m_currentZoomFactor; }
            set
            {
                m_currentZoomFactor = value;
                OnPropertyChanged("CurrentZoomFactor");
                OnPropertyChanged("FormattedCurrentZoomFactor");
            }
        }

        public string FormattedCurrentZoomFactor
        {
            get { return m_currentZoomFactor.ToString("0.###", CultureInfo.InvariantCulture) + "%"; }
        }

        /// <summary>
        /// Back to the state a new dialog starts in: no answer, no pending render, full size.
        /// </summary>
        public void ResetStatus()
        {
            DialogResult = null;
            IsRenderPending = false;
            CurrentZoomFactor = 100;
        }

        public ICommand ResetCropCommand
        {
            get { return m_resetCropCommand ?? (m_resetCropCommand = new RelayCommand(param => CropBox = Rect.Empty)); }
        }

        public ICommand ApplyCropCommand
        {
            get
            {
                return m_applyCropCommand ?? (m_applyCropCommand = new RelayCommand(param =>
                {
                    CurrentPageVM.PageSettings.CropBox = CropBox;
                    DialogResult = true;
                }, param => CurrentPageVM != null));
            }
        }

        public ICommand CloseCropCommand
        {
            get { return m_closeCropCommand ?? (m_closeCropCommand = new RelayCommand(param => DialogResult = false)); }
        }
    }
}
