using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using SolvoDex.Model;
using TorleTec.Utils;
using SolvoDex.ViewModel.PrintPreview;
using AppDataWrapperNS;
using SolvoDex.Utils;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Wraps a PaperType so the list can bind to a display name resolved once through
    /// Constants.getLiteralString at construction.
    /// </summary>
    public class PaperTypeViewModel
    {
        public PaperType PaperType { get; private set; }
        public String Name { get; private set; }

        public PaperTypeViewModel(PaperType paperType)
        {
            PaperType = paperType;
            Name = Constants.getLiteralString(paperType.Name);
        }
    }

    public class CurrentPrinterConfigurationViewModel : ViewModelBase
    {
        readonly MainWindowViewModel m_mainWindowVM;
        
        private bool m_isRoll;        
        private bool m_isPortrait;
        private ObservableCollection<PaperSourceViewModel> m_rollPaperSources;
        private ObservableCollection<PaperSourceViewModel> m_sheetPaperSources;

        private PaperSize m_autoselectMinExtent;
        private PaperSize m_autoselectMaxExtent;
        private PaperSize m_rollMinExtent;
        private PaperSize m_rollMaxExtent;
        private PaperSize m_sheetMinExtent;
        private PaperSize m_sheetMaxExtent;
        
        private ObservableCollection<PaperSourceViewModel> m_currentPaperSources;
        private PaperSourceViewModel m_currentPaperSource;
        private ObservableCollection<PaperTypeViewModel> m_paperCategories;
        private PaperTypeViewModel m_currentPaperCategory;
        private Unit m_currentUnit;

        private IPrinter m_printer;
        
        /// <summary>
        /// With a null printer the constructor returns early and every field stays at its default,
        /// so the collections and the current selection are null.
        /// </summary>
        public CurrentPrinterConfigurationViewModel(IPrinter printer, MainWindowViewModel mainWindowVM)
        {
            if (null == printer) return;

            m_printer = printer;            
            m_mainWindowVM = mainWindowVM;
            // Remembers the unit the source view models were built in, so CurrentPaperSources can
            // tell later when the main window's unit has changed.
            m_currentUnit = m_mainWindowVM.CurrentUnit;

            // Extents must be computed before the paper list is filtered, because the filter
            // compares each size against them.
            BuildRollSheetMinMaxExtents();
            
            BuildPaperOptionsPaperSources();

            BuildPaperOptionsPaperCategories();
        }

        public ObservableCollection<PaperSourceViewModel> RollPaperSources
        {
            get
            {
                return m_rollPaperSources;
            }
        }

        public ObservableCollection<PaperSourceViewModel> SheetPaperSources
        {
            get
            {
                return m_sheetPaperSources;
            }
        }

        public ObservableCollection<PaperSourceViewModel> CurrentPaperSources
        {
            get
            {
                // The unit check runs lazily on each read, so a binding refresh picks up a unit
                // change without any separate notification.
                if (m_mainWindowVM.CurrentUnit != m_currentUnit)
                    UpdatePaperSourceUnits();
                return m_currentPaperSources;
            }
        }        

        public PaperSourceViewModel CurrentPaperSource
        {
            get
            {
                return m_currentPaperSource;
            }
            set
            {
                m_currentPaperSource = value;
                OnPropertyChanged("CurrentPaperSource");                
            }
        }

        public ObservableCollection<PaperTypeViewModel> PaperCategories
        {
            get
            {
                return m_paperCategories;
            }
        }

        public PaperTypeViewModel CurrentPaperCategory
        {
            get
            {
                return m_currentPaperCategory;
            }
            set
            {
                m_currentPaperCategory = value;
                OnPropertyChanged("CurrentPaperCategory");
            }
        }

        public bool IsRoll
        {
            get { return m_isRoll; }
            set
            {
                m_isRoll = value;                
                if (m_isRoll)
                {                    
                    m_currentPaperSources = m_rollPaperSources;
                    // Roll media is always forced to portrait; sheet mode keeps whatever
                    // orientation was set before.
                    IsPortrait = true;
                }
                else
                    m_currentPaperSources = m_sheetPaperSources;
                // Selects the first entry of the new list, or null when the list is empty, so the
                // selection never points into the other list.
                if (m_currentPaperSources.Count != 0)
                    m_currentPaperSource = m_currentPaperSources[0];
                else
                    m_currentPaperSource = null;
                OnPropertyChanged("CurrentPaperSources"); // doing that this way we avoid circular reference (loop), due to lack of implementation in OnPropertyChanged
                OnPropertyChanged("CurrentPaperSource");
                OnPropertyChanged("IsRoll");
            }
        }

        public bool IsPortrait
        {
            get { return m_isPortrait; }
            set
            {
                m_isPortrait = value;                
                OnPropertyChanged("IsPortrait");
            }
        }

        private void BuildRollSheetMinMaxExtents()
        {            
            // Min starts at +infinity and max at -infinity, so the first real extent compared
            // always replaces them, and with no media sources at all these bounds stay in place.
            m_autoselectMinExtent = new PaperSize(Unit.Standard.MM, double.PositiveInfinity, double.PositiveInfinity);
            m_autoselectMaxExtent = new PaperSize(Unit.Standard.MM, double.NegativeInfinity, double.NegativeInfinity);

            m_rollMinExtent = new PaperSize(Unit.Standard.MM, double.PositiveInfinity, double.PositiveInfinity);
            m_rollMaxExtent = new PaperSize(Unit.Standard.MM, double.NegativeInfinity, double.NegativeInfinity);

            m_sheetMinExtent = new PaperSize(Unit.Standard.MM, double.PositiveInfinity, double.PositiveInfinity);
            m_sheetMaxExtent = new PaperSize(Unit.Standard.MM, double.NegativeInfinity, double.NegativeInfinity);
            
            // get media sources            
            ReadOnlyCollection<MediaSource> mediaSources = m_printer.GetPrinterMediaSources();
            if (null == mediaSources || mediaSources.Count == 0)
                return;

            // autoSelect
            string autoselectMediaSourceName = "AutoSelect";
            // When an AutoSelect source exists, its extents seed the roll and sheet bounds, so the
            // loop can only widen them beyond AutoSelect's range.
            MediaSource autoselectMS = m_printer.GetPrinterMediaSource(autoselectMediaSourceName);
            if (autoselectMS != null)
            {
                m_autoselectMinExtent = autoselectMS.minExtent;
                m_autoselectMaxExtent = autoselectMS.maxExtent;

                m_rollMinExtent = autoselectMS.minExtent;
                m_rollMaxExtent = autoselectMS.maxExtent;

                m_sheetMinExtent = autoselectMS.minExtent;
                m_sheetMaxExtent = autoselectMS.maxExtent;
            }

            // get max min extents
            foreach (MediaSource ms in mediaSources)
            {   
                // Roll and sheet sources are tracked separately: the smallest minimum and the
                // largest maximum seen across sources of each kind.
                if (ms.isRoll)
                {
                    if (m_rollMinExtent.IsBigger(ms.minExtent))
                        m_rollMinExtent = ms.minExtent;
                    if (m_rollMaxExtent.IsSmaller(ms.maxExtent))                        
                        m_rollMaxExtent = ms.maxExtent;
                }
                else
                {
                    if (m_sheetMinExtent.IsBigger(ms.minExtent))
                        m_sheetMinExtent = ms.minExtent;
                    if (m_sheetMaxExtent.IsSmaller(ms.maxExtent))
                        m_sheetMaxExtent = ms.maxExtent;
                }
            }
        }

        private void FilterPaperListAccordingToMinMaxExtents()
        {
            m_rollPaperSources = new ObservableCollection<PaperSourceViewModel>();
            m_sheetPaperSources = new ObservableCollection<PaperSourceViewModel>();
          
            var paperSourceRepository = new PaperSourceRepository(m_printer.ModelName);
            foreach (PaperSource paperSource in paperSourceRepository.PaperList)
            {
                // filter by paper standard
                var paperStandardName = paperSource.StandardName.ToUpper();
                if (paperStandardName == "ANSI" && !m_mainWindowVM.ShowANSI) continue;
                if (paperStandardName.StartsWith("ISO A") && !m_mainWindowVM.ShowISOA) continue;
                if (paperStandardName.StartsWith("ISO B") && !m_mainWindowVM.ShowISOB) continue;
                if (paperStandardName.StartsWith("ARCH") && !m_mainWindowVM.ShowArch) continue;
                if (paperStandardName.StartsWith("JIS") && !m_mainWindowVM.ShowJIS) continue;

                var currentPaperSize = new PaperSize(Unit.Standard.MM, paperSource.WidthMM, paperSource.HeightMM);                
                if (paperSource.MediaSourceType == EMediaSourceType.Roll)
                {
                    // Roll paper is checked only on width, since its length comes from the roll
                    // rather than a fixed height.
                    if (currentPaperSize.HasWidthMoreOrEqualThan(m_rollMinExtent) &&
                        currentPaperSize.HasWidthLessOrEqualThan(m_rollMaxExtent))
                        m_rollPaperSources.Add(new PaperSourceViewModel(paperSource, m_mainWindowVM));
                }
                else
                {
                    // A sheet is kept only when it covers the minimum extent and also fits inside
                    // the maximum extent.
                    if (currentPaperSize.Contains(m_sheetMinExtent) &&
                        currentPaperSize.IsContainedIn(m_sheetMaxExtent))
                        m_sheetPaperSources.Add(new PaperSourceViewModel(paperSource, m_mainWindowVM));
                }
            }
                
        }

        public void BuildPaperOptionsPaperSources()
        {
            FilterPaperListAccordingToMinMaxExtents();            
            
            // When no roll sizes pass the filter, m_currentPaperSources and m_currentPaperSource
            // keep whatever they held before.
            if (m_rollPaperSources.Count > 0) // If we start with roll selection we do not need to initialise sheets section
            {
                m_currentPaperSources = m_rollPaperSources;
                m_currentPaperSource = m_currentPaperSources[0];
            }

            // Sets the field directly instead of IsRoll, so no change events fire and the source
            // list is not swapped.
            m_isRoll = true; // not raising event
        }

        private void BuildPaperOptionsPaperCategories()
        {
            m_paperCategories = new ObservableCollection<PaperTypeViewModel>();
            if (m_printer.PaperRepository != null)
            {
                foreach (var paperType in m_printer.PaperRepository.PaperTypes)
                {
                    m_paperCategories.Add(new PaperTypeViewModel(paperType));
                }
                // Assumes PaperTypes is not empty; an empty repository makes index 0 throw.
                CurrentPaperCategory = m_paperCategories[0];
            }
        }

        public void UpdatePaperSourceUnits()
        {
            m_currentUnit = m_mainWindowVM.CurrentUnit;
            ObservableCollection<PaperSourceViewModel> newPaperSourcesCollection = new ObservableCollection<PaperSourceViewModel>();
            // Rebuilds each entry so its displayed size is recomputed in the new unit, and carries
            // the selection over to the rebuilt object that replaces it.
            foreach (PaperSourceViewModel paperSource in m_currentPaperSources)
            {
                var newPaperSource = new PaperSourceViewModel(paperSource.PaperSource, m_mainWindowVM);
                newPaperSourcesCollection.Add(newPaperSource);
                if (m_currentPaperSource == paperSource)
                    m_currentPaperSource = newPaperSource;
            }
            m_currentPaperSources = newPaperSourcesCollection;
            OnPropertyChanged("CurrentPaperSources");
            OnPropertyChanged("CurrentPaperSource");
        }
    }
}
