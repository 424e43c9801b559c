/*
 * Wraps one PaperSource for binding in the paper selection list. The getters read the model
 * directly and the two setters write through to it, so anything holding the same PaperSource sees
 * the change. Only SizeName and MediaSourceType raise PropertyChanged.
 */
using SolvoDex.Model;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// A paper source of the printer list (a roll, a sheet, a tray, Automatic) as the paper combo
    /// shows it.
    /// </summary>
    public class PaperSourceViewModel : ViewModelBase
    {
        private readonly MainWindowViewModel m_mainWindowVM;

        public PaperSourceViewModel(PaperSource paperSource, MainWindowViewModel mainWindowVM)
        {
            PaperSource = paperSource;
            m_mainWindowVM = mainWindowVM;
        }

        public PaperSource PaperSource { get; private set; }

        public string SizeName
        {
            get { return PaperSource.SizeName; }
            set
            {
                PaperSource.SizeName = value;
                OnPropertyChanged("SizeName");
            }
        }

        public EMediaSourceType MediaSourceType
        {
            get { return PaperSource.MediaSourceType; }
            set
            {
                PaperSource.MediaSourceType = value;
                OnPropertyChanged("MediaSourceType");
            }
        }

        public string PaperType
        {
            get { return PaperSource.PaperType; }
        }

        public double WidthMM
        {
            get { return PaperSource.WidthMM; }
        }

        public bool IsSheet
        {
            // True only for the Sheet type; ManualFeed and Tray1 sources are not counted.
            get { return PaperSource.MediaSourceType == EMediaSourceType.Sheet; }
        }

        public bool IsWidthNotSupported
        {
            get { return PaperSource.IsWidthNotSupported; }
        }

        /// <summary>
        /// A roll the printer reports loaded but not ready.
        /// </summary>
        public bool IsOutOfPaper
        {
            // An unloaded source is never shown as out of paper.
            get { return PaperSource.Loaded && !PaperSource.Ready; }
        }

        public override string ToString()
        {
            // Gives the size name wherever the item is shown as plain text.
            return SizeName;
        }
    }
}
