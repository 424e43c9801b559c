using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using AppDataWrapperNS;
using SolvoDex.Model;
using SolvoDex.Utils;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// View model over one IPrinter that loads paper sources and stacker state lazily on background
    /// workers, the first time the bound properties are read.
    /// </summary>
    public class PrinterViewModel : ViewModelBase
    {
        protected readonly IPrinter m_printer;
        protected PaperSourceViewModel m_currentPaper;
        protected PaperSourceViewModel m_loadedPaper;
        protected PaperSourceViewModel m_loadedTray;
        protected ObservableCollection<PaperSourceViewModel> m_paperListUI;
        protected ObservableCollection<PaperSourceViewModel> m_multiTrayListUI;
        protected ObservableCollection<PaperSourceViewModel> m_manualFeedListUI;
        protected ObservableCollection<OutputBinType> m_outputBinList;
        protected MainWindowViewModel m_mainWindowVM;
        protected bool m_retrievingConfig;
        protected bool m_retrievingPaperList;
        protected bool m_retrievingStackerState;
        private BackgroundWorker loadPaperListBgWorker;
        private BackgroundWorker loadStackerStateBgWorker;
        private bool m_isStackerFull;
        private bool m_isStackerOpen;
        private bool m_isStackerReady;

        /// <summary>
        /// Leaves m_printer and m_mainWindowVM unset, so members that dereference them fail unless
        /// a subclass overrides them.
        /// </summary>
        protected PrinterViewModel(){}

        internal PrinterViewModel(IPrinter printer, MainWindowViewModel mainWindowVM)
        {
            m_printer = printer;
            m_mainWindowVM = mainWindowVM;

            // A null worker is the "no load in flight" marker that PaperList checks before it
            // starts a new paper load.
            loadPaperListBgWorker = null;  // no worker

            // Same marker for the stacker load; IsStackerReady starts a worker only while this is
            // null.
            loadStackerStateBgWorker = null;  // no worker
            m_isStackerFull = false;
            m_isStackerOpen = false;
            m_isStackerReady = false;
        }

        #region Properties
        public virtual IPrinter Printer { get { return m_printer; } }
        public virtual string FriendlyName
        {
            get
            {
                return m_printer.FriendlyName;
            }
            set
            {
                m_printer.FriendlyName = value;
            }
        }

        public virtual void RegeneratePaperSources()
        {
        }

        public virtual bool RetrievingConfiguration 
        { 
            get { return m_retrievingConfig; }
            set
            {
                m_retrievingConfig = value;
                OnPropertyChanged("RetrievingConfiguration");
            }
        }
        public virtual bool RetrievingPaperList
        {
            get { return m_retrievingPaperList; }
            set
            {
                m_retrievingPaperList = value;
                OnPropertyChanged("RetrievingPaperList");
            }
        }

        public virtual bool RetrievingStackerState
        {
            get { return m_retrievingStackerState; }
            set
            {
                m_retrievingStackerState = value;
                OnPropertyChanged("RetrievingStackerState");
            }
        }

        public virtual string ModelName
        {
            get
            {
                return m_printer.ModelName;
            }
        }

        public virtual string ConnectionType
        {
            get
            {
                return m_printer.ConnectionType;
            }
        }

        public virtual double PrinterMaxWidthMM 
        {
            get
            {
                return m_printer.PrinterMaxWidthMM;
            }
            set { m_printer.PrinterMaxWidthMM = value; }
        }

        public virtual PrinterMargins GetPrinterMargins(bool isSheet)
        {
            return m_printer.GetPrinterMargins(isSheet);
        }

        public virtual bool IsErasable
        {
            get
            {
                return m_printer.IsErasable;
            }
        }

        public virtual bool IsSmallFormatPrinter
        {
            get
            {
                return m_printer.IsSmallFormatPrinter;
            }
        }

        public virtual bool SupportsGrayscaleCompositeMode
        {
            get
            {
                return m_printer.SupportsGrayscaleCompositeMode;
            }
        }

        public virtual bool IsRemotePrinter 
        {
            get
            {
                // A remote printer counts as non-local, whatever its connection type.
                return m_printer is RemotePrinter;
            }
        }

        public virtual bool IsSaveToFilePrinter 
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsLocalPrinter
        {
            get
            {
                return !IsRemotePrinter;
            }
        }

        public virtual EMediaSourceType CurrentMediaSourceTypeBidi
        {
            get
            {
                // Reports Error rather than throwing when no printer is attached; PaperList skips
                // the bidi update on Error.
                if (m_printer == null) return EMediaSourceType.Error;
                return m_printer.CurrentMediaSourceTypeBidi;
            }
        }

        public virtual bool SupportsPrintPreview
        {
            get
            {
                // Preview is offered only for printers that are neither small format nor remote.
                return !(m_printer is SmallFormatPrinter) && !(m_printer is RemotePrinter);
            }
        }

        public virtual PaperOptions PaperOptions
        {
            get
            {
                // The base class has no paper options; only the small format subclass builds them.
                return null;
            }
        }

        public virtual bool IsFourthQualitySupported
        {
            get
            {
                return m_printer.IsFourthQualitySupported;
            }
        }

        public virtual string FWVersion
        {
            get { return m_printer.FWVersion; }
        }

        public virtual string SerialNumber
        {
            get
            {
                if (m_printer != null)
                {
                    return m_printer.SerialNumber;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public virtual bool IsStackerSupportedPrinter
        {
            get
            {
                return m_printer != null && m_printer.SupportsOutputBin;
            }
        }

        public virtual bool IsStackerFull
        {
            get { return m_isStackerFull; }
            private set
            {
                if (m_isStackerFull != value)
                {
                    m_isStackerFull = value;
                    OnPropertyChanged("IsStackerFull");
                }
            }
        }

        public virtual bool IsStackerOpen
        {
            get { return m_isStackerOpen; }
            private set
            {
                if (m_isStackerOpen != value)
                {
                    m_isStackerOpen = value;
                    OnPropertyChanged("IsStackerOpen");
                }
            }
        }

        public virtual bool IsStackerReady
        {
            get
            {
                // The getter itself starts the load: reading it while the printer's stacker state
                // is not ready launches one worker, and the null check keeps repeated reads from
                // starting more. The value returned is the cached one until the worker completes.
                if (IsStackerSupportedPrinter &&
                    m_printer != null && !m_printer.IsStackerStateReady && loadStackerStateBgWorker == null)
                {
                    // Both flags go up before the worker starts so the UI shows it is busy at
                    // once.
                    RetrievingConfiguration = true;
                    RetrievingStackerState = true;
                    loadStackerStateBgWorker = new BackgroundWorker();
                    loadStackerStateBgWorker.DoWork += new DoWorkEventHandler(bgWorker_LoadStackerStateDoWork);
                    loadStackerStateBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_LoadStackerStateCompleted);
                    loadStackerStateBgWorker.RunWorkerAsync(this);
                }
                return m_isStackerReady;
            }
            private set
            {
                if (m_isStackerReady != value)
                {
                    m_isStackerReady = value;
                    OnPropertyChanged("IsStackerReady");
                }
            }
        }
        #endregion

        #region UI Properties
        public virtual PaperSourceViewModel CurrentPaper
        {
            get
            {
                return m_currentPaper;
            }
            set
            {
                if (value != m_currentPaper)
                {
                    m_currentPaper = value;
                    OnPropertyChanged("CurrentPaper");
                }
            }
        }

        public virtual PaperSourceViewModel LoadedTray
        {
            get
            {
                // Cached on first hit. Because the loop does not break, the last item equal to the
                // printer's loaded tray wins. If MultiTrayList has not been built yet, the loop
                // throws on the null list.
                if (m_loadedTray == null)
                {
                    foreach (var item in MultiTrayList)
                    {
                        if (item.PaperSource.Equals(Printer.LoadedTray))
                        {
                            m_loadedTray = item;
                        }
                    }
                }
                return m_loadedTray;
            }
        }

        public virtual PaperSourceViewModel LoadedPaper
        {
            get
            {
                // Same caching as LoadedTray, looked up in ManualFeedList.
                if (m_loadedPaper == null)
                {
                    foreach (var item in ManualFeedList)
                    {
                        if (item.PaperSource.Equals(Printer.LoadedPaper))
                        {
                            m_loadedPaper=item;
                        }
                    }
                }
                return m_loadedPaper;
            }
        }

        public virtual ObservableCollection<PaperSourceViewModel> PaperList
        {
            get
            {
                // The first read starts a background load and returns null. Later reads return the
                // list once bgWorker_LoadPaperListCompleted has built it.
                if (m_paperListUI == null && loadPaperListBgWorker == null)
                {
                    RetrievingConfiguration = true;
                    RetrievingPaperList = true;
                    loadPaperListBgWorker = new BackgroundWorker();
                    loadPaperListBgWorker.DoWork += new DoWorkEventHandler(bgWorker_LoadPaperListDoWork);
                    loadPaperListBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_LoadPaperListCompleted);
                    // This will call the event listener bgWorker_LoadPaperListDoWork
                    loadPaperListBgWorker.RunWorkerAsync(this);
                }

                //we need  to switch the bidi paper size if bidi is on.
                if (m_paperListUI != null && CurrentMediaSourceTypeBidi != EMediaSourceType.Error)
                {
                    // With Auto or Default selected in the driver, the Auto entry takes the source
                    // reported over bidi and that source's size name.
                    if (m_mainWindowVM.PaperDriverSelected == MediaSourceType.Auto || m_mainWindowVM.PaperDriverSelected == MediaSourceType.Default)
                    {
                        //find the automatic paper in list,we did not have paper with MediaSourceType , called current paper in page job
                        PaperSourceViewModel autoPaper = m_paperListUI.FirstOrDefault(v => v.MediaSourceType == EMediaSourceType.Auto);
                        if (autoPaper != null)
                        {
                            //update mediasource type with bidi.
                            autoPaper.MediaSourceType = CurrentMediaSourceTypeBidi;
                            // Reading PaperList here re-enters this getter. The list is already
                            // built and no worker is running, so no new load starts.
                            autoPaper.SizeName = CurrentSizeNameBidi(CurrentMediaSourceTypeBidi, PaperList);
                        }
                    }
                }

                //we should update mediasource  when KeepPageJobRepository X
                //we need get auto type item. to update with it.
                if (m_paperListUI != null && m_mainWindowVM.PaperDriverSelected != MediaSourceType.Auto && m_mainWindowVM.PaperDriverSelected != MediaSourceType.Default)
                {
                    PaperSourceViewModel autoPaper = m_paperListUI.FirstOrDefault(v => v.MediaSourceType == EMediaSourceType.Auto);
                    if (autoPaper != null)
                    {
                        switch (m_mainWindowVM.PaperDriverSelected)
                        {
                            case MediaSourceType.ManualFeed:
                                autoPaper.MediaSourceType = EMediaSourceType.ManualFeed;
                                autoPaper.SizeName = CurrentSizeNameBidi(EMediaSourceType.ManualFeed, PaperList);
                                break;
                            case MediaSourceType.Tray1:
                                autoPaper.MediaSourceType = EMediaSourceType.Tray1;
                                autoPaper.SizeName = CurrentSizeNameBidi(EMediaSourceType.Tray1, PaperList);
                                break;
                            case MediaSourceType.Roll:
                            case MediaSourceType.Roll1:
                            case MediaSourceType.Roll2:
                            case MediaSourceType.Roll3:
                                // A None entry exists only when BuildUIPaperList added the
                                // placeholder roll (no paper sources, bidi working). In that case
                                // Auto shows None with an empty size name.
                                autoPaper.MediaSourceType = (m_paperListUI.Count(v => v.MediaSourceType == EMediaSourceType.None) > 0) ? EMediaSourceType.None : EMediaSourceType.Roll;
                                autoPaper.SizeName = (m_paperListUI.Count(v => v.MediaSourceType == EMediaSourceType.None) > 0) ? "" : CurrentSizeNameBidi(EMediaSourceType.Roll, PaperList);
                                break;
                        }
                    }
                }
                // if list is not created yet, this will trigger bgWorker_LoadPaperListCompleted
                return m_paperListUI;
            }
        }

        public virtual ObservableCollection<PaperSourceViewModel> MultiTrayList
        {
            get
            {
                return m_multiTrayListUI;
            }
        }

        public virtual ObservableCollection<PaperSourceViewModel> ManualFeedList
        {
            get
            {
                return m_manualFeedListUI;
            }
        }

        public virtual ObservableCollection<OutputBinType> OutputBinList
        {
            get
            {
                if (m_outputBinList == null)
                {
                    CalculateOutputBinList();
                }
                return m_outputBinList;
            }
        }

        public virtual bool IsPrinterWithColorAdjusments
        {
            get
            {
                return (m_mainWindowVM.MultiSelectionSettings.SomeItemsSelected &&
                PrinterWithColorAdjustments(m_mainWindowVM.MultiSelectionSettings.SelectedPageJob.JobSettings.SpecificColorSliders));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the cached view models so the next PaperList read reloads from the printer.
        /// m_loadedTray is left as it is.
        /// </summary>
        public virtual void InvalidatePaperList()
        {
            if (m_printer != null)
                m_printer.InvalidatePaperLists();
            m_multiTrayListUI = null;
            m_manualFeedListUI = null; 
            m_paperListUI = null;
            m_currentPaper = null;
            m_loadedPaper = null;
        }

        public virtual void InvalidateStackerState()
        {
            if (m_printer != null)
            {
                m_printer.InvalidateOutputBinState();
            }
        }

        public virtual void InvalidatePaperListAndStackerState()
        {
            InvalidatePaperList();
            InvalidateStackerState();
        }

        #endregion

        #region Events
        /// <summary>
        /// Runs after the DoWork that warmed up the printer's lists, so the list building below
        /// reads data that is already loaded.
        /// </summary>
        private void bgWorker_LoadPaperListCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This will also update the UI
            BuildUIPaperList();
            
            // Picks the first paper whose width the printer supports. If every paper is
            // unsupported, CurrentPaper stays unchanged.
            if (m_paperListUI!= null && m_paperListUI.Count > 0)
            {
                foreach (var pItem in m_paperListUI)
                {
                    if (!pItem.IsWidthNotSupported)
                    {
                        CurrentPaper = pItem;
                        break;
                    }
                }
            }
            // Cleared before the firmware dialog, so a PaperList read made while the dialog is
            // open can start a new load if the list has been invalidated.
            loadPaperListBgWorker = null;
            // Check if we've got the Turbo-Taj firmware version
            if (PrinterUtils.IsTurboTajPrinter(ModelName) && PrinterUtils.CompareFirmware(FWVersion, 7000102) == -1)
            {
                bool updatedFwVersion = m_mainWindowVM.ShowTurboTajFirmwareUpdateDialog(Printer);
                if (updatedFwVersion)
                {
                    // After a reported update, the cached version string is overwritten so the
                    // prompt does not appear again on the next load.
                    m_printer.FWVersion = "TT6-TTAJ_7.0.1.2";
                }
            }
            RetrievingPaperList = false;
            // The overall busy flag stays set while the stacker load is still running.
            RetrievingConfiguration = RetrievingPaperList || RetrievingStackerState;
            OnPropertyChanged("LoadedPaper");
            OnPropertyChanged("LoadedTray");
            m_mainWindowVM.PaperSourcesUpdated();
        }

        /// <summary>
        /// Reads the printer's lists, firmware version and serial only to force their lazy loading
        /// off the UI thread. The values themselves are discarded.
        /// </summary>
        private void bgWorker_LoadPaperListDoWork(object sender, DoWorkEventArgs e)
        {
            // Let PrinterManager do its trick (first time only)
            // This will trigger the printer initialization, which waits for the uninitialized printer, but we are on a worker thread
            if (m_printer != null)
            {
                // Reload printer's paper list
                if (m_printer.PaperSourceList != null) { int c = m_printer.PaperSourceList.Count; }
                if (m_printer.MultiTrayList != null) { int c = m_printer.MultiTrayList.Count; }
                if (m_printer.ManualFeedList != null) { int c = m_printer.ManualFeedList.Count; }
                string version = m_printer.FWVersion;
                string serial = m_printer.SerialNumber;
            }
        }
       
        /// <summary>
        /// Only one of the three flags can be true. Any other state leaves all three false.
        /// </summary>
        private void bgWorker_LoadStackerStateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_printer != null)
            {
                IsStackerFull = (m_printer.StackerState == OutputBinState.Full);
                IsStackerOpen = (m_printer.StackerState == OutputBinState.Open);
                IsStackerReady = (m_printer.StackerState == OutputBinState.Ready);
            }
            RetrievingStackerState = false;
            RetrievingConfiguration = RetrievingPaperList || RetrievingStackerState;
            // Cleared last; the next IsStackerReady read starts a new load only if the printer's
            // stacker state is not ready.
            loadStackerStateBgWorker = null;
        }

        private void bgWorker_LoadStackerStateDoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork is not guaranteed to run his code on the same thread as the constructor, 
            // so no direct calls on printer controls
            if (m_printer != null)
            {
                // Read only to force the state to load on the worker thread; the completed handler
                // reads it again.
                OutputBinState state = m_printer.StackerState;
            }
        }
        #endregion

        #region Helper Methods
        public override string ToString()
        {
            return m_printer.ToString();
        }

        public virtual bool CheckIsAlive()
        {
            return m_printer.CheckIsAlive();
        }

        public void Erase()
        {
            m_printer.Erase();
        }

        /// <summary>
        /// Rebuilds every view model from the same PaperSource so unit-dependent text is refreshed.
        /// m_currentPaper is remapped so the selection keeps pointing into the new list. Throws if
        /// the list has not been built yet.
        /// </summary>
        public virtual void UpdatePaperSourceUnits()
        {
            ObservableCollection<PaperSourceViewModel> vmList = new ObservableCollection<PaperSourceViewModel>();
            foreach (PaperSourceViewModel oldVM in m_paperListUI)
            {
                PaperSourceViewModel newVM = new PaperSourceViewModel(oldVM.PaperSource, m_mainWindowVM);
                vmList.Add(newVM);
                // If CurrentPaper was one of those being regenerated, re-assign it
                if (m_currentPaper == oldVM)
                    m_currentPaper = newVM;
            }
            m_paperListUI = vmList;

            OnPropertyChanged("PaperList");
        }

        /// <summary>
        /// Throws if PaperList is still null, which it is during the first background load.
        /// </summary>
        public virtual void SelectCurrentPaper()
        {
            foreach (PaperSourceViewModel pItem in PaperList)
            {
                if (!pItem.IsWidthNotSupported) // skip papers whose width is not supported by the printer
                {
                    CurrentPaper = pItem;
                    break;
                }
            }
        }
       
        public virtual int GetResolutionForQuality(PrintQuality printQuality)
        {
            return m_printer.GetResolutionForQuality(printQuality);
        }

        #endregion
        /// <summary>
        /// Returns the size name of the first entry with the given source type, or an empty string
        /// if there is none or the list is null.
        /// </summary>
        private string CurrentSizeNameBidi(EMediaSourceType currentMediaSourceTypeBidi, ObservableCollection<PaperSourceViewModel> paperList)
        {
            string curPaperName = String.Empty;
            if (paperList != null)
            {
                foreach (var sizeItem in paperList)
                {
                    if (currentMediaSourceTypeBidi == sizeItem.MediaSourceType)
                    {
                        curPaperName = sizeItem.SizeName;
                        break;
                    }
                }
            }
            return curPaperName;
        }
        private void CalculateOutputBinList()
        {
            m_outputBinList = new ObservableCollection<OutputBinType>();
            foreach (OutputBinType val in Enum.GetValues(typeof(OutputBinType)))
            {
                // Don't add unknown value, which is used for non-stacker/supported printers
                if (val != OutputBinType.Unknown)
                {
                    m_outputBinList.Add(val);
                }
            }
            // Builds the enum values in reverse order, with Unknown left out.
            m_outputBinList = new ObservableCollection<OutputBinType>(m_outputBinList.Reverse());
        }
        private bool PrinterWithColorAdjustments(SpecificColorSliders colors)
        {
            // Counts as adjusted only when all three gray levels are nonzero. Any zero level means
            // no adjustments.
            if (colors.GrayHighlightLevel == 0 ||
                    colors.GrayMidToneLevel == 0 ||
                    colors.GrayShadowLevel == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must run on the UI thread after the paper data has loaded. It replaces all three lists
        /// and raises change notifications for them.
        /// </summary>
        private void BuildUIPaperList()
        {
            m_paperListUI = new ObservableCollection<PaperSourceViewModel>();
            m_manualFeedListUI = new ObservableCollection<PaperSourceViewModel>();
            m_multiTrayListUI = new ObservableCollection<PaperSourceViewModel>();
            // If there are any paper sources, build the list from it
            if (0 < m_printer.PaperSourceList.Count)
            {
                // This check always passes, because the list was just recreated and is empty.
                if (m_paperListUI.Count == 0)
                {
                    foreach (PaperSource ps in m_printer.PaperSourceList)
                    {
                        try
                        {
                            PaperSourceViewModel vm = new PaperSourceViewModel(ps, m_mainWindowVM);
                            m_paperListUI.Add(vm);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("Exception found when building UI paper list: " + e.ToString());
                        }
                    }
                }

                // The printer policy roll is considered only when two or more loaded papers are
                // printable.
                var printablePapers = m_paperListUI.Where(c => !c.IsOutOfPaper).ToList();

                //WN_HP_WB_PRT_00087517 needs to show just a printer policy when all loaded papers are of same type
                if (printablePapers.Count > 1 && (ConfigMgr.Instance.ReadBool("/Config/Features/UsePrinterPolicyForMedia/Supported")))
                {
                    string type = printablePapers[0].PaperType;
                    double widthMM = printablePapers[0].WidthMM;
                    string widthSizeName = printablePapers[0].SizeName;

                    bool ok = true;

                    // The policy roll needs a non-empty paper type shared by every printable
                    // paper. Its width is the widest of those papers, e.g. widths 610 and 914 give
                    // a 914 mm policy roll.
                    if (type == null || type.Length == 0)
                    {
                        ok = false;
                    }
                    else
                    {
                        foreach (var item in printablePapers)
                        {
                            if (item.PaperType != type)
                            {
                                ok = false;
                                break;
                            }
                            else
                            {
                                if (item.WidthMM > widthMM)
                                {
                                    widthMM = item.WidthMM;
                                    widthSizeName = item.SizeName;
                                }
                            }
                        }
                    }

                    if (ok)
                    {
                        var paperNew = PaperSource.MakePrinterPolicyRoll(widthSizeName, Unit.Standard.MM, widthMM);
                        var vm = new PaperSourceViewModel(paperNew, m_mainWindowVM);
                        m_paperListUI.Add(vm);
                    }
                }
            }
            else
            {
                // With no paper sources reported, a single placeholder roll of type None is shown
                // when bidi is working. Otherwise the model's default rolls are used, limited to
                // the printer's maximum width.
                if (m_printer.IsBidiWorking)
                {
                    // HP_WB_PRT_00086210 Add ransom item only when BIDI is working, I mean bidi is ON and show that is supported
                    PaperSource specialPaper = PaperSource.MakeSpecialRoll(EMediaSourceType.Roll, true);
                    specialPaper.MediaSourceNumber = 0;
                    specialPaper.MediaSourceType = EMediaSourceType.None;
                    PaperSourceViewModel vm = new PaperSourceViewModel(specialPaper, m_mainWindowVM);
                    m_paperListUI.Add(vm);
                }//end if
                else
                {
                    // Use the PaperSourceRepository to load default values for this printer
                    PaperSourceRepository psRepo = new PaperSourceRepository(m_printer.ModelName);

                    // Build the UI's Size List based on Paper values for this printer, not by checking the printer as before
                    foreach (PaperSource ps in psRepo.PaperList)
                    {
                        if (EMediaSourceType.Roll == ps.MediaSourceType && ps.WidthMM <= m_printer.PrinterMaxWidthMM)
                        {
                            try
                            {
                                PaperSourceViewModel vm = new PaperSourceViewModel(ps, m_mainWindowVM);
                                m_paperListUI.Add(vm);
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine("Exception adding a paper: " + e.ToString());
                            }
                        }
                    }
                }
            }
            //this code section adds the automatic paper to the paper list
            PaperSource paper = PaperSource.MakeRoll(EMediaSourceType.Auto, "AUTOMATIC", "", Unit.Standard.MM, PrinterMaxWidthMM);
            paper.MediaSourceNumber = -1;
            m_paperListUI.Add(new PaperSourceViewModel(paper, m_mainWindowVM));
            
 
            // Add special Manual Feed and Tray1 papers, then update the LoadedPaper and LoadedTray properties
            PaperSource paperManual = PaperSource.MakeSpecialRoll(EMediaSourceType.ManualFeed, true);
            // Source numbers 4 for manual feed and 3 for Tray1 are also used for manual feed
            // papers and the Tray1 entry further down.
            paperManual.MediaSourceNumber = 4;
            m_paperListUI.Add(new PaperSourceViewModel(paperManual, m_mainWindowVM));
            // If the printer has multi-trays
            if (m_printer.MultiTrayList != null && 0 < m_printer.MultiTrayList.Count)
            {
                foreach (PaperSource ps in m_printer.MultiTrayList)
                {
                    try
                    {
                        PaperSourceViewModel vm = new PaperSourceViewModel(ps, m_mainWindowVM);
                        m_multiTrayListUI.Add(vm);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Exception found when building UI sheet list: " + e.ToString());
                    }
                }
                // Update LoadedTray if it hasn't been updated
                if (m_printer.LoadedTray != null)
                    m_loadedTray = new PaperSourceViewModel(m_printer.LoadedTray, m_mainWindowVM);
            }
            // If the printer has manual feed trays
            if (m_printer.ManualFeedList != null && 0 < m_printer.ManualFeedList.Count)
            {
                foreach (PaperSource ps in m_printer.ManualFeedList)
                {
                    try
                    {
                        // Changes the printer's own PaperSource objects, not copies.
                        ps.MediaSourceNumber = 4;
                        PaperSourceViewModel vm = new PaperSourceViewModel(ps, m_mainWindowVM);
                        m_manualFeedListUI.Add(vm);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Exception found when building UI sheet list: " + e.ToString());
                    }
                }
                // Update LoadedPaper if it hasn't been updated
                if (m_printer.LoadedPaper != null)
                    m_loadedPaper = new PaperSourceViewModel(m_printer.LoadedPaper, m_mainWindowVM);
            }
            // If the printer has multitrays add the Tray 1 paper
            if (m_printer.MultiTrayList != null && 0 < m_printer.MultiTrayList.Count)
            {
                PaperSource tray1 = PaperSource.MakeSpecialRoll(EMediaSourceType.Tray1, true);
                tray1.MediaSourceNumber = 3;
                PaperSourceViewModel vmTray1 = new PaperSourceViewModel(tray1, m_mainWindowVM);
                m_paperListUI.Add(vmTray1);
            }     
            OnPropertyChanged("PaperList");
            OnPropertyChanged("MultiTrayList");
            OnPropertyChanged("ManualFeedList");
        }
   }
}
