using System.Windows;
using SolvoDex.Model;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// A page of the job tree: its settings, and whether it is checked for printing and selected
    /// for editing. A job that has no pages yet shows one such placeholder page.
    /// </summary>
    public class PageViewModel : ViewModelBase
    {
        protected readonly MainWindowViewModel m_mainWindowVM;
        private bool m_isChecked;
        private bool m_isSelected;

        public PageViewModel(MainWindowViewModel mainWindowVM)
            : this(new PageSettingsViewModel(mainWindowVM), mainWindowVM)
        {
        }

        protected PageViewModel(PageSettingsViewModel pageSettings, MainWindowViewModel mainWindowVM)
        {
            m_mainWindowVM = mainWindowVM;
            PageSettings = pageSettings;
        }

        public PageSettingsViewModel PageSettings { get; private set; }

        public MainWindowViewModel MainWindowVm
        {
            get { return m_mainWindowVM; }
        }

        public JobViewModel JobViewModel { get; set; }

        /// <summary>
        /// From 1 in the job's order; 0 for the placeholder.
        /// </summary>
        public virtual int PageNumber
        {
            get { return 0; }
        }

        /// <summary>
        /// The page's size as the engine measured it; empty for the placeholder.
        /// </summary>
        public virtual Size Size
        {
            get { return new Size(); }
        }

        /// <summary>
        /// The page's thumbnail file; the job's for the placeholder.
        /// </summary>
        public virtual string Thumbnail
        {
            get { return JobViewModel == null ? null : JobViewModel.Thumbnail; }
        }

        public bool IsChecked
        {
            get { return m_isChecked; }
            set
            {
                if (value != m_isChecked)
                {
                    m_isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value != m_isSelected)
                {
                    m_isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// True when the size the page prints at is wider than the current printer takes, across
        /// either side (a page may be rotated onto the roll).
        /// </summary>
        public bool IsPageTooBig
        {
            get
            {
                PrintSize size = PageSettings.PrintSize;
                if (size == null || m_mainWindowVM == null || m_mainWindowVM.CurrentPrinter == null || m_mainWindowVM.CurrentPrinter.Printer == null)
                {
                    return false;
                }
                double maxWidth = m_mainWindowVM.CurrentPrinter.PrinterMaxWidthMM;
                return maxWidth > 0 && size.SizeMM.Width > maxWidth && size.SizeMM.Height > maxWidth;
            }
        }
    }

    /// <summary>
    /// A page of an analysed job, which the user checks to print it.
    /// </summary>
    public class CheckablePageViewModel : PageViewModel
    {
        private readonly Page m_page;
        private readonly int m_pageNumber;
        private bool m_isEnabled = true;

        public CheckablePageViewModel(Page page, int pageNumber, int jobId, MainWindowViewModel mainWindowVM)
            : base(new PageSettingsViewModel(page.PageSettings, mainWindowVM), mainWindowVM)
        {
            m_page = page;
            m_pageNumber = pageNumber;
            JobID = jobId;
        }

        public Page Page
        {
            get { return m_page; }
        }

        public int JobID { get; private set; }

        public override int PageNumber
        {
            get { return m_pageNumber; }
        }

        public override Size Size
        {
            get { return new Size(m_page.Size.cx, m_page.Size.cy); }
        }

        public override string Thumbnail
        {
            get { return m_page.ThumbPath; }
        }

        /// <summary>
        /// False while the job may only be checked as a whole.
        /// </summary>
        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set
            {
                if (value != m_isEnabled)
                {
                    m_isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
    }
}
