/*
 * Presents printers, paper and print jobs to the main window. CurrentPrinterConfigurationViewModel
 * reads a printer's media sources once to find the smallest and largest roll and sheet extents. It
 * keeps the repository papers of the shown standards that fall within those extents in a roll list
 * and a sheet list, and IsRoll picks which one is current. MainWindowViewModel keeps the printer
 * list and the current printer, rebuilds the print sizes whenever the printer or the shown
 * standards change, and runs printing, file adding and printer checks. It raises events or asks
 * the service locator for dialogs; the events are synchronous, so the window's handlers finish
 * before the command that raised them goes on.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using SolvoDex.Model;
using TorleTec.Utils;
using AppDataWrapperNS;
using SolvoDex.Utils;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Metrics;
using SolvoDex.Controllers;
using SolvoDex.Services;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The display name is looked up once, through Constants.getLiteralString, from the paper
    /// type's Name.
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
        /// <summary>
        /// Source of the current unit and of the standard filters. Each paper source view model is
        /// also built with it.
        /// </summary>
        readonly MainWindowViewModel m_mainWindowVM;
        
        private bool m_isRoll;        
        private bool m_isPortrait;
        private ObservableCollection<PaperSourceViewModel> m_rollPaperSources;
        private ObservableCollection<PaperSourceViewModel> m_sheetPaperSources;

        /// <summary>
        /// These extents are in millimetres. Minima start at positive infinity and maxima at
        /// negative infinity; they stay that way when the printer reports no media sources.
        /// </summary>
        private PaperSize m_autoselectMinExtent;
        private PaperSize m_autoselectMaxExtent;
        private PaperSize m_rollMinExtent;
        private PaperSize m_rollMaxExtent;
        private PaperSize m_sheetMinExtent;
        private PaperSize m_sheetMaxExtent;
        
        /// <summary>
        /// This always refers to the roll list or the sheet list itself, never to a copy. IsRoll
        /// and UpdatePaperSourceUnits reassign it.
        /// </summary>
        private ObservableCollection<PaperSourceViewModel> m_currentPaperSources;
        private PaperSourceViewModel m_currentPaperSource;
        private ObservableCollection<PaperTypeViewModel> m_paperCategories;
        private PaperTypeViewModel m_currentPaperCategory;
        /// <summary>
        /// The unit the current source view models were built for. CurrentPaperSources compares it
        /// with the main window's unit.
        /// </summary>
        private Unit m_currentUnit;

        private IPrinter m_printer;
        
        /// <summary>
        /// The order matters: the paper filter reads the extents that BuildRollSheetMinMaxExtents
        /// sets. With a null printer the constructor returns at once, and every field stays unset,
        /// the main window view model included.
        /// </summary>
        public CurrentPrinterConfigurationViewModel(IPrinter printer, MainWindowViewModel mainWindowVM)
        {
            if (null == printer) return;

            m_printer = printer;            
            m_mainWindowVM = mainWindowVM;
            m_currentUnit = m_mainWindowVM.CurrentUnit;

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
                // Reading this has a side effect. If the application's unit has changed since the
                // lists were built, every source view model is rebuilt and change notices are
                // raised before the list is returned.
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

        /// <summary>
        /// Choosing roll also forces portrait. In both cases the first source of the new list
        /// becomes current, or null when that list is empty. The field is written directly rather
        /// than through CurrentPaperSource, so each property below is announced only once.
        /// </summary>
        public bool IsRoll
        {
            get { return m_isRoll; }
            set
            {
                m_isRoll = value;                
                if (m_isRoll)
                {                    
                    m_currentPaperSources = m_rollPaperSources;
                    IsPortrait = true;
                }
                else
                    m_currentPaperSources = m_sheetPaperSources;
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

        /// <summary>
        /// Fills three min/max pairs: auto-select, roll and sheet. With no media sources, all three
        /// keep their infinite start values. If an "AutoSelect" source exists, its extents become
        /// the starting point of all three pairs. Each roll source may then lower the roll minimum
        /// or raise the roll maximum when IsBigger or IsSmaller says so, and each sheet source does
        /// the same for the sheet pair.
        /// </summary>
        private void BuildRollSheetMinMaxExtents()
        {            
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
                // Each source counts toward only one of the two ranges, according to its own
                // isRoll flag.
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

        /// <summary>
        /// Builds both lists again from this printer model's paper repository. New collections
        /// replace the old ones, so anything still holding an old collection keeps the old
        /// contents. A paper is dropped when the preferences hide its standard's group. Standards
        /// matching none of the five tests are always kept.
        /// </summary>
        private void FilterPaperListAccordingToMinMaxExtents()
        {
            m_rollPaperSources = new ObservableCollection<PaperSourceViewModel>();
            m_sheetPaperSources = new ObservableCollection<PaperSourceViewModel>();
          
            var paperSourceRepository = new PaperSourceRepository(m_printer.ModelName);
            foreach (PaperSource paperSource in paperSourceRepository.PaperList)
            {
                // filter by paper standard
                var paperStandardName = paperSource.StandardName.ToUpper();
                // The name is upper-cased first, so a lower-case "iso a4" counts as ISO A. ANSI
                // must match exactly, while the other four groups are matched by prefix.
                if (paperStandardName == "ANSI" && !m_mainWindowVM.ShowANSI) continue;
                if (paperStandardName.StartsWith("ISO A") && !m_mainWindowVM.ShowISOA) continue;
                if (paperStandardName.StartsWith("ISO B") && !m_mainWindowVM.ShowISOB) continue;
                if (paperStandardName.StartsWith("ARCH") && !m_mainWindowVM.ShowArch) continue;
                if (paperStandardName.StartsWith("JIS") && !m_mainWindowVM.ShowJIS) continue;

                // Repository sizes are in millimetres, the same unit the extents were built in.
                var currentPaperSize = new PaperSize(Unit.Standard.MM, paperSource.WidthMM, paperSource.HeightMM);                
                if (paperSource.MediaSourceType == EMediaSourceType.Roll)
                {
                    if (currentPaperSize.HasWidthMoreOrEqualThan(m_rollMinExtent) &&
                        currentPaperSize.HasWidthLessOrEqualThan(m_rollMaxExtent))
                        m_rollPaperSources.Add(new PaperSourceViewModel(paperSource, m_mainWindowVM));
                }
                else
                {
                    // Roll papers are judged on width alone against the roll range. A sheet must
                    // contain the sheet minimum and fit inside the sheet maximum.
                    if (currentPaperSize.Contains(m_sheetMinExtent) &&
                        currentPaperSize.IsContainedIn(m_sheetMaxExtent))
                        m_sheetPaperSources.Add(new PaperSourceViewModel(paperSource, m_mainWindowVM));
                }
            }
                
        }

        /// <summary>
        /// Always starts in roll mode, with the first roll size selected. m_isRoll is written
        /// without the setter, so portrait is not forced and no change notice is raised.
        /// </summary>
        public void BuildPaperOptionsPaperSources()
        {
            FilterPaperListAccordingToMinMaxExtents();            
            
            // When no roll sizes pass the filter, m_currentPaperSources is the empty roll list and
            // m_currentPaperSource is null.
            m_currentPaperSources = m_rollPaperSources;
            if (m_rollPaperSources.Count > 0) // If we start with roll selection we do not need to initialise sheets section
            {
                m_currentPaperSource = m_currentPaperSources[0];
            }
            else
                m_currentPaperSource = null;

            m_isRoll = true; // not raising event
        }

        /// <summary>
        /// Adds one entry per paper type in the repository's own order. The first entry is made
        /// current through the property, so its change notice is raised. With no repository the
        /// list stays empty and no category is current.
        /// </summary>
        private void BuildPaperOptionsPaperCategories()
        {
            m_paperCategories = new ObservableCollection<PaperTypeViewModel>();
            if (m_printer.PaperRepository != null)
            {
                foreach (var paperType in m_printer.PaperRepository.PaperTypes)
                {
                    m_paperCategories.Add(new PaperTypeViewModel(paperType));
                }
                CurrentPaperCategory = m_paperCategories[0];
            }
        }

        /// <summary>
        /// The source view models are made anew with the main window view model instead of being
        /// changed in place. m_currentUnit is updated first, so the CurrentPaperSources getter,
        /// read again after the notices below, does not rebuild a second time.
        /// </summary>
        public void UpdatePaperSourceUnits()
        {
            m_currentUnit = m_mainWindowVM.CurrentUnit;
            ObservableCollection<PaperSourceViewModel> newPaperSourcesCollection = new ObservableCollection<PaperSourceViewModel>();
            foreach (PaperSourceViewModel paperSource in m_currentPaperSources)
            {
                var newPaperSource = new PaperSourceViewModel(paperSource.PaperSource, m_mainWindowVM);
                newPaperSourcesCollection.Add(newPaperSource);
                // The selection moves to the rebuilt copy of the source it pointed at, matched by
                // reference. If the selection was not in the current list, it keeps pointing at
                // the old view model.
                if (m_currentPaperSource == paperSource)
                    m_currentPaperSource = newPaperSource;
            }
            var otherPaperSourcesCollection = new ObservableCollection<PaperSourceViewModel>();
            // The list that is not current is rebuilt as well and stored back in its roll or sheet
            // slot, so switching IsRoll later shows the new unit.
            foreach (PaperSourceViewModel paperSource in (m_isRoll ? m_sheetPaperSources : m_rollPaperSources))
                otherPaperSourcesCollection.Add(new PaperSourceViewModel(paperSource.PaperSource, m_mainWindowVM));
            if (m_isRoll)
            {
                m_rollPaperSources = newPaperSourcesCollection;
                m_sheetPaperSources = otherPaperSourcesCollection;
            }
            else
            {
                m_sheetPaperSources = newPaperSourcesCollection;
                m_rollPaperSources = otherPaperSourcesCollection;
            }
            m_currentPaperSources = newPaperSourcesCollection;
            OnPropertyChanged("CurrentPaperSources");
            OnPropertyChanged("CurrentPaperSource");
        }
    }

    /// <summary>
    /// The main window's view model. It joins the model that StartupModel made (the package's
    /// jobs, the printers, the papers, the server connection, the settings and the metrics) to
    /// the view models of the job tree, the settings, the printers and the dialogs, which it asks
    /// the window to show through its ...Trigger events.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The preference properties below read and write straight through this object, so the view
        /// model keeps no copy of those values.
        /// </summary>
        public ApplicationSettings m_appSettings;

        private readonly PackageRepository m_packageRepository;
        private readonly PaperRepository m_paperRepository;
        private readonly HPIPLink m_hpip;
        private readonly ServerConnection m_serverConnection;
        private readonly PrinterRepository m_printerRepository;
        private readonly LocalCopy m_saveCopy;
        private readonly IMetric m_metric;
        private readonly IUserAgent m_userAgent;
        private readonly IWindowController m_windowController;
        /// <summary>
        /// A single job manager serves every print from this window.
        /// </summary>
        private readonly JobManager m_jobManager = new JobManager();
        /// <summary>
        /// Captured when the view model is created, so it is the creating thread's context, or null
        /// if that thread has none. AddFilesWithProgress uses it to get back to that thread.
        /// </summary>
        private readonly System.Threading.SynchronizationContext m_context = System.Threading.SynchronizationContext.Current;
        private IApplicationController m_applicationController;
        private ObservableCollection<PrinterViewModel> m_printerList;
        private PrinterViewModel m_currentPrinter;
        private MediaSourceType m_paperDriverSelected = MediaSourceType.Default;
        private bool m_isAppStartedFromWeb;
        private Thumbnail m_thumbnail;
        private RelayCommand m_printCommand;
        private RelayCommand m_loginDialogFromRemoteCommand;
        private RelayCommand m_addFileCommand;
        private RelayCommand m_moreRollSizesCommand;
        private RelayCommand m_deletePrinterCommand;
        private RelayCommand m_paperSizesCommand;
        private RelayCommand m_addPrinterCommand;
        private RelayCommand m_ewsPagesCommand;

        public event EventHandler<ShowPaperSizesEventArgs> ShowPaperSizesDialogTrigger;
        public event EventHandler<DiscoveryWizardEventArgs> ShowPrintersWizardTrigger;
        public event EventHandler<ShowProgressRenderEventArgs> ShowProgressDialogTrigger;
        public event EventHandler<ShowProgressRenderEventArgs> CloseProgressDialogTrigger;
        public event EventHandler<MainWindowVMEventArgs> ShowPaperSizesWizardTrigger;
        public event EventHandler<MainWindowVMEventArgs> ShowCheckIsAlivePrinterProgressTrigger;
        public event EventHandler<MainWindowVMEventArgs> CloseCheckIsAlivePrinterProgressTrigger;
        public event EventHandler<EWSPagesDialogEventArgs> EWSPagesDialogTrigger;
        public event EventHandler BringWindowToFront;
        public event EventHandler NotifyUser;

        /// <summary>
        /// Printers arrive later: the repository's PrintersAvailable event runs LoadPrinters, which
        /// replaces the placeholder list. The multi-selection settings follow the jobs of the first
        /// package only, so the package repository must already hold at least one package.
        /// </summary>
        public MainWindowViewModel(PackageRepository packageRepository, PaperRepository paperRepository, HPIPLink hpip,
                                   ServerConnection serverConnection, ApplicationSettings appSettings, PrinterRepository printerRepository,
                                   LocalCopy saveCopy, IMetric metric, IUserAgent userAgent, IWindowController windowController)
        {
            m_packageRepository = packageRepository;
            m_paperRepository = paperRepository;
            m_hpip = hpip;
            m_serverConnection = serverConnection;
            m_appSettings = appSettings;
            m_printerRepository = printerRepository;
            m_saveCopy = saveCopy;
            m_metric = metric;
            m_userAgent = userAgent;
            m_windowController = windowController;

            // Until the printer manager has read its printers, the list holds the placeholder that
            // says they are being retrieved.
            m_printerList = new ObservableCollection<PrinterViewModel> { new RetrievingPrinterViewModel(this) };
            m_currentPrinter = m_printerList[0];
            m_printerRepository.PrintersAvailable += (sender, e) => LoadPrinters();

            PrintSizes = new ObservableCollection<PrintSize>();
            Login = new LoginViewModel(serverConnection, userAgent, windowController);
            // IsLogged reads straight from the connection, so this handler is the only place its
            // change is announced.
            m_serverConnection.ConnectionChanged += (sender, e) => OnPropertyChanged("IsLogged");
            FilePreviewVM = new FilePreviewViewModel();

            PackageTreeViewModel = new PackageTreeViewModel(packageRepository, this);
            MultiSelectionSettings = new MultiSelectionSettingsViewModel(PackageTreeViewModel.Packages[0].Jobs);
        }

        #region Model joins

        public PackageTreeViewModel PackageTreeViewModel { get; private set; }
        public MultiSelectionSettingsViewModel MultiSelectionSettings { get; private set; }
        public LoginViewModel Login { get; private set; }
        public FilePreviewViewModel FilePreviewVM { get; private set; }

        /// <summary>
        /// The sizes a page can be given on the current printer: the standard sizes the user
        /// shows, the custom ones and those fitted to its roll.
        /// </summary>
        public ObservableCollection<PrintSize> PrintSizes { get; private set; }

        /// <summary>
        /// The preview's layout of a page on the paper, with the current printer's margins.
        /// </summary>
        public Thumbnail Thumbnail
        {
            // Created on first read and kept from then on.
            get { return m_thumbnail ?? (m_thumbnail = new Thumbnail()); }
        }

        public Unit CurrentUnit
        {
            // Read from the settings on every access; CurrentPrinterConfigurationViewModel
            // compares it with the unit it last built for.
            get { return m_appSettings.CurrentUnit; }
        }

        /// <summary>
        /// The preferences: the standards whose sizes are listed; a change is saved and the list
        /// made anew.
        /// </summary>
        public bool ShowANSI { get { return m_appSettings.ShowANSI; } set { m_appSettings.ShowANSI = value; ShownStandardsChanged("ShowANSI"); } }
        public bool ShowISOA { get { return m_appSettings.ShowISOA; } set { m_appSettings.ShowISOA = value; ShownStandardsChanged("ShowISOA"); } }
        public bool ShowISOB { get { return m_appSettings.ShowISOB; } set { m_appSettings.ShowISOB = value; ShownStandardsChanged("ShowISOB"); } }
        public bool ShowArch { get { return m_appSettings.ShowArch; } set { m_appSettings.ShowArch = value; ShownStandardsChanged("ShowArch"); } }
        public bool ShowJIS { get { return m_appSettings.ShowJIS; } set { m_appSettings.ShowJIS = value; ShownStandardsChanged("ShowJIS"); } }

        /// <summary>
        /// The print sizes are rebuilt before the property is announced, so handlers of the notice
        /// see the new list.
        /// </summary>
        private void ShownStandardsChanged(string propertyName)
        {
            RegeneratePrintSizes();
            OnPropertyChanged(propertyName);
        }

        public bool IsLogged
        {
            get { return m_serverConnection.IsLogged; }
        }

        /// <summary>
        /// The application that handed the program its files (from the command line).
        /// </summary>
        public string InvokingApplication { get; set; }

        /// <summary>
        /// True once a cloud (hpeps://) link has started the program.
        /// </summary>
        public bool IsAppStartedFromWeb
        {
            get { return m_isAppStartedFromWeb; }
            set
            {
                m_isAppStartedFromWeb = value;
                OnPropertyChanged("IsAppStartedFromWeb");
            }
        }

        /// <summary>
        /// Set when the user asks for the program to start again once it closes.
        /// </summary>
        public bool Restart { get; set; }

        /// <summary>
        /// True only while the ShowPaperSizesWizardTrigger call in MoreRollSizesCommand runs.
        /// </summary>
        public bool ShowPaperSizesWizardFlag { get; set; }

        public bool IsGPExpanded { get; set; }
        public bool IsASExpanded { get; set; }
        public bool IsPAExpanded { get; set; }
        public bool IsPrefExpanded { get; set; }
        public bool IsPIExpanded { get; set; }
        public bool IsPPExpanded { get; set; }

        /// <summary>
        /// Optional. Once set, AddNewFile goes through this controller instead of the first
        /// package's job repository.
        /// </summary>
        public void SetApplicationController(IApplicationController applicationController)
        {
            m_applicationController = applicationController;
        }

        #endregion

        #region Printers

        public IList<PrinterViewModel> PrinterList
        {
            get { return m_printerList; }
        }

        public PrinterViewModel CurrentPrinter
        {
            get { return m_currentPrinter; }
            // Assigning the printer already current does nothing. A real printer is stored as the
            // last used one, then the print sizes are rebuilt and both properties announced. After
            // that, a ready local printer that has a Printer is checked in the background. A null
            // value makes IsPrinterReady false, so value.Printer is never read.
            set
            {
                if (value == m_currentPrinter)
                {
                    return;
                }
                m_currentPrinter = value;
                if (value != null && value.Printer != null)
                {
                    m_appSettings.LastUsedPrinterId = value.Printer.PrinterID;
                }
                RegeneratePrintSizes();
                OnPropertyChanged("CurrentPrinter");
                OnPropertyChanged("IsPrinterReady");
                if (IsPrinterReady && value.Printer != null && !value.IsRemotePrinter)
                {
                    CheckCurrentPrinterIsAlive();
                }
            }
        }

        /// <summary>
        /// A printer of the list is current (not the placeholder shown while they are read).
        /// </summary>
        public bool IsPrinterReady
        {
            get { return m_currentPrinter != null && !(m_currentPrinter is RetrievingPrinterViewModel); }
        }

        /// <summary>
        /// The media source the printer's driver is set to; Default leaves it to the driver.
        /// </summary>
        public MediaSourceType PaperDriverSelected
        {
            get { return m_paperDriverSelected; }
            set
            {
                m_paperDriverSelected = value;
                OnPropertyChanged("PaperDriverSelected");
            }
        }

        public bool IsCurrentPrinterRemote()
        {
            return m_currentPrinter != null && m_currentPrinter.IsRemotePrinter;
        }

        /// <summary>
        /// The cloud printer of that e-mail address among the printers; null when the list has
        /// none.
        /// </summary>
        public PrinterViewModel AddRemotePrinterByEmail(string email)
        {
            // Only searches the list. The first cloud printer whose friendly name equals the
            // address is returned.
            return m_printerList.FirstOrDefault(printer => printer.IsRemotePrinter && printer.FriendlyName == email);
        }

        /// <summary>
        /// The printers the printer manager has read, and "save to file"; the one used last is
        /// current again, else the first.
        /// </summary>
        private void LoadPrinters()
        {
            // The list is replaced, not updated, so PrinterList is announced before the current
            // printer is set, and the save-to-file entry always comes last. When the repository
            // has no printers, save-to-file is the first entry and becomes current. Setting
            // current through the property stores the ID again and rebuilds the sizes.
            var printers = new ObservableCollection<PrinterViewModel>(m_printerRepository.Printers.Select(printer => PrinterViewModelFactory.Make(printer, this)));
            printers.Add(new SaveToFilePrinterViewModel(this));
            m_printerList = printers;
            OnPropertyChanged("PrinterList");
            CurrentPrinter = printers.FirstOrDefault(printer => printer.Printer != null && printer.Printer.PrinterID == m_appSettings.LastUsedPrinterId)
                             ?? printers[0];
        }

        /// <summary>
        /// The current printer's paper list is read: the pages take its current paper.
        /// </summary>
        public void PaperSourcesUpdated()
        {
            // Announcing CurrentPrinter with the same object makes the bindings on it read it
            // again.
            MultiSelectionSettings.UpdateAllItems();
            if (m_currentPrinter != null && m_currentPrinter.CurrentPaper != null)
            {
                MultiSelectionSettings.ApplyPaperSourceToAllPages(m_currentPrinter.CurrentPaper);
            }
            OnPropertyChanged("CurrentPrinter");
        }

        /// <summary>
        /// A printer whose firmware the program updates: asks the user through the firmware update
        /// service; true once updated.
        /// </summary>
        public bool ShowTurboTajFirmwareUpdateDialog(IPrinter printer)
        {
            // Gives false when no service is registered or when the service returns false. The URL
            // and the MD5 hash come from the settings.
            ITurboTajFirmwareUpdate service = ServiceLocator.Instance.GetService<ITurboTajFirmwareUpdate>();
            return service != null && service.Show(printer, m_appSettings.TurboTajFWUrl, m_appSettings.TurboTajFWMD5Hash);
        }

        /// <summary>
        /// The by-file size first, then the fit-to-roll sizes while the printer has a roll (not a
        /// sheet printer), then the standard and custom sizes that fit it.
        /// </summary>
        private void RegeneratePrintSizes()
        {
            // PrintSizes is changed in place and never replaced. The by-file entry is added only
            // to an empty list, so it stays first. A count of 1 means only that entry is there, so
            // every fit-to-roll size is added; otherwise only missing ones are added. With no
            // printer, the maximum width is 0. An empty job list stands in while
            // PackageTreeViewModel is not yet set.
            bool hasPrinter = m_currentPrinter != null && m_currentPrinter.Printer != null;
            double maxWidth = hasPrinter ? m_currentPrinter.PrinterMaxWidthMM : 0;
            ObservableCollection<JobViewModel> jobs = PackageTreeViewModel == null ? new ObservableCollection<JobViewModel>() : PackageTreeViewModel.Packages[0].Jobs;
            if (PrintSizes.Count == 0)
            {
                PrintSizes.Add(new PrintSize(Constants.getLiteralString("litSpecifybyFile"), Paper.PaperStandard.SETTINGS, 0.0, 0.0, PrintSize.EType.BASE));
            }
            if (!hasPrinter || m_currentPrinter.Printer.IsSmallFormatPrinter)
            {
                RollPrintSizesManager.RemoveFitToRollPrintSizes(PrintSizes, jobs);
            }
            else if (PrintSizes.Count == 1)
            {
                RollPrintSizesManager.AddFitToRollPrintSizes(PrintSizes);
            }
            else
            {
                RollPrintSizesManager.AddFitToRollPrintSizeIfNotAldreadyPresent(PrintSizes);
            }
            RollPrintSizesManager.RegeneratePrintSizes(PrintSizes, m_paperRepository.StandardPapers, m_paperRepository.CustomPapers,
                jobs, maxWidth, ShowANSI, ShowISOA, ShowISOB, ShowArch, ShowJIS);
        }

        /// <summary>
        /// Removes the printer given (the current one when none is) from the user's printers.
        /// </summary>
        public ICommand DeletePrinterCommand
        {
            get
            {
                // The command is enabled only when its target has a Printer and is erasable. The
                // parameter is the target when it is a PrinterViewModel; otherwise the current
                // printer is. After erasing, the repository is refreshed and the list reloaded,
                // which picks the last used printer again or the first.
                return m_deletePrinterCommand ?? (m_deletePrinterCommand = new RelayCommand(param =>
                {
                    PrinterViewModel printer = (param as PrinterViewModel) ?? m_currentPrinter;
                    printer.Erase();
                    m_printerRepository.Refresh();
                    LoadPrinters();
                }, param => ((param as PrinterViewModel) ?? m_currentPrinter) != null && ((param as PrinterViewModel) ?? m_currentPrinter).Printer != null
                            && ((param as PrinterViewModel) ?? m_currentPrinter).IsErasable));
            }
        }

        /// <summary>
        /// Opens the discovery wizard; the printers it adds join the list.
        /// </summary>
        public ICommand AddPrinterCommand
        {
            get
            {
                return m_addPrinterCommand ?? (m_addPrinterCommand = new RelayCommand(param =>
                {
                    // The wizard event is synchronous, so the save, refresh and reload run after
                    // the window's handler returns. They also run when no handler is attached.
                    var discovery = new DiscoveryViewModel(new Discoverer(m_printerRepository), this);
                    if (ShowPrintersWizardTrigger != null)
                    {
                        ShowPrintersWizardTrigger(this, new DiscoveryWizardEventArgs(discovery));
                    }
                    // The printers added are the user's: kept for the next start, as erase keeps
                    // their removal.
                    m_printerRepository.PrinterMgr.SaveListOfUserPrinters();
                    m_printerRepository.Refresh();
                    LoadPrinters();
                }));
            }
        }

        /// <summary>
        /// The printer configuration dialog of the printer given; once applied, the pages take
        /// its current paper.
        /// </summary>
        public ICommand MoreRollSizesCommand
        {
            get
            {
                // The wizard's handler may set ApplyCurrentPaper on the shared args. The flag is
                // read only after the handler has returned.
                return m_moreRollSizesCommand ?? (m_moreRollSizesCommand = new RelayCommand(param =>
                {
                    ShowPaperSizesWizardFlag = true;
                    var args = new MainWindowVMEventArgs(this);
                    if (ShowPaperSizesWizardTrigger != null)
                    {
                        ShowPaperSizesWizardTrigger(this, args);
                    }
                    ShowPaperSizesWizardFlag = false;
                    if (args.ApplyCurrentPaper)
                    {
                        PaperSourcesUpdated();
                    }
                }));
            }
        }

        /// <summary>
        /// The custom print sizes dialog.
        /// </summary>
        public ICommand PaperSizesCommand
        {
            get
            {
                // The dialog view model is given the same PrintSizes collection. The sizes are
                // rebuilt after the handler returns, whether or not the dialog changed anything.
                return m_paperSizesCommand ?? (m_paperSizesCommand = new RelayCommand(param =>
                {
                    if (ShowPaperSizesDialogTrigger != null)
                    {
                        ShowPaperSizesDialogTrigger(this, new ShowPaperSizesEventArgs(new PrintSizesViewModel(m_paperRepository, PrintSizes)));
                    }
                    RegeneratePrintSizes();
                }));
            }
        }

        /// <summary>
        /// The current printer's web pages.
        /// </summary>
        public ICommand EWSPagesCommand
        {
            get
            {
                // Enabled only while a ready printer has a non-empty URL, which is what the dialog
                // receives.
                return m_ewsPagesCommand ?? (m_ewsPagesCommand = new RelayCommand(param =>
                {
                    if (EWSPagesDialogTrigger != null)
                    {
                        EWSPagesDialogTrigger(this, new EWSPagesDialogEventArgs(m_currentPrinter.Printer.PrinterURL));
                    }
                }, param => IsPrinterReady && m_currentPrinter.Printer != null && !string.IsNullOrEmpty(m_currentPrinter.Printer.PrinterURL)));
            }
        }

        #endregion

        #region Jobs

        /// <summary>
        /// Adds a file to the package through the application; false when it is not added.
        /// </summary>
        public bool AddNewFile(string path)
        {
            // Each file enters with its scale as given by the file and named by the last segment
            // of its path. Without an application controller, the first package's job repository
            // adds it, and a null result means it was not added. InvokingApplication is passed
            // along only on that path.
            var file = new InputFile(path, Path.GetFileName(path), false, InputFile.ScaleMode.AsSpecifiedByFile);
            return m_applicationController != null ? m_applicationController.AddNewFile(file)
                : m_packageRepository.Packages[0].JobRepository.AddNewFile(file, InvokingApplication) != null;
        }

        /// <summary>
        /// Asks for files to add (add-file dialog service) and adds them.
        /// </summary>
        public ICommand AddFileCommand
        {
            get
            {
                return m_addFileCommand ?? (m_addFileCommand = new RelayCommand(param =>
                {
                    IAddFileDialogService dialog = ServiceLocator.Instance.GetService<IAddFileDialogService>();
                    // Only an explicit true from Show adds the chosen files; false or no answer
                    // adds nothing.
                    if (dialog != null && dialog.Show(true, string.Empty, string.Empty, string.Empty) == true)
                    {
                        AddFilesWithProgress(dialog.GetFileNames());
                    }
                }));
            }
        }

        public void DeleteAllJobs()
        {
            // Passes the package tree view model as the command's parameter.
            MultiSelectionSettings.DeleteJobsCommand.Execute(PackageTreeViewModel);
        }

        /// <summary>
        /// The checked pages changed: the settings shown for the selection are gathered again.
        /// </summary>
        public void ReevaluateClipping()
        {
            MultiSelectionSettings.CalculateMultiSelectionSettings();
        }

        public void ReevaluateClippingAndApplytoAll()
        {
            // All items are updated before the selection's settings are gathered again.
            MultiSelectionSettings.UpdateAllItems();
            ReevaluateClipping();
        }

        /// <summary>
        /// Prints the checked pages of the jobs on the current printer: the print queue sends
        /// local jobs to the engine, cloud printers' through the uploader, and "save to file"
        /// copies the files to a folder the user picks. With local copy on, the jobs are also
        /// copied to its folder.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                // Enabled only while a real printer is current and at least one job has a checked
                // page.
                return m_printCommand ?? (m_printCommand = new RelayCommand(param => Print(),
                    param => IsPrinterReady && CheckedJobs().Any()));
            }
        }

        private IEnumerable<JobViewModel> CheckedJobs()
        {
            // Covers every package. A job counts when any of its pages is a checked
            // CheckablePageViewModel; pages of other types are ignored.
            return PackageTreeViewModel.Packages.SelectMany(package => package.Jobs)
                .Where(job => job.JobPages.OfType<CheckablePageViewModel>().Any(page => page.IsChecked));
        }

        private void Print()
        {
            string folder = null;
            // For save-to-file, a folder is chosen first. Cancelling, or having no browser
            // service, returns before anything is queued.
            if (m_currentPrinter.IsSaveToFilePrinter)
            {
                IFolderBrowserService browser = ServiceLocator.Instance.GetService<IFolderBrowserService>();
                if (browser == null || !browser.ShowSelectFolder())
                {
                    return;
                }
                folder = browser.SelectedPath;
            }
            // The proxy, the user name and the first package's name are read at print time.
            var data = new JobManager.PrintingJobData(m_hpip.m_pAppData, m_currentPrinter.Printer, m_currentPrinter.PaperOptions,
                m_serverConnection.GetHeleniProxy(), m_packageRepository.Packages[0].PackageName, m_serverConnection.Username,
                false, m_currentPrinter.IsRemotePrinter, m_currentPrinter.IsSaveToFilePrinter, folder);
            List<JobViewModel> jobs = CheckedJobs().ToList();
            foreach (JobViewModel job in jobs)
            {
                // Each job brings only its checked pages.
                data.Add(new JobManager.JobsPagesData(job.Job, job.JobPages.OfType<CheckablePageViewModel>().Where(page => page.IsChecked).Select(page => page.Page)));
            }
            m_jobManager.Queue(data);
            m_jobManager.Run();
            // The local copy gets whole jobs, not just their checked pages, and only when the
            // setting is on and a folder is set.
            if (m_appSettings.LocalCopy && !string.IsNullOrEmpty(m_appSettings.LocalCopyDirectory))
            {
                m_saveCopy.Execute(jobs.Select(job => job.Job).ToList(), m_appSettings.LocalCopyDirectory);
            }
        }

        #endregion

        #region Account and dialogs

        /// <summary>
        /// The login dialog, asked for by the cloud print workflow.
        /// </summary>
        public ICommand LoginDialogFromRemoteCommand
        {
            get
            {
                // Marks the login view model as opened from cloud printing before the window
                // controller shows it. Enabled only with a controller and while not logged in.
                return m_loginDialogFromRemoteCommand ?? (m_loginDialogFromRemoteCommand = new RelayCommand(param =>
                {
                    Login.CalledFromRemotePrint = true;
                    m_windowController.ShowLoginDialog(Login);
                }, param => m_windowController != null && !IsLogged));
            }
        }

        /// <summary>
        /// The welcome dialog; when the user asks not to see it again, the settings keep that.
        /// </summary>
        public void ShowWelcomeDialog()
        {
            // Nothing happens when no welcome service is registered. The do-not-show answer is
            // read only after Show returns.
            IWelcomeDialogService service = ServiceLocator.Instance.GetService<IWelcomeDialogService>();
            if (service != null)
            {
                service.Show();
                if (service.DoNotShowAgain())
                {
                    m_appSettings.ShowWelcomeDialog = false;
                }
            }
        }

        /// <summary>
        /// A command that needs the user: the window comes to the front, and flashes when asked.
        /// </summary>
        public void RequestUserAttention(bool notify)
        {
            if (BringWindowToFront != null)
            {
                BringWindowToFront(this, EventArgs.Empty);
            }
            // The flash is asked for only when notify is true and a handler exists; the window is
            // brought to the front in any case.
            if (notify && NotifyUser != null)
            {
                NotifyUser(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds files with the render progress shown until the engine has worked through them;
        /// its cancel drops the engine's pending work.
        /// </summary>
        private void AddFilesWithProgress(IEnumerable<string> files)
        {
            // The depletion handler is attached before the files are added, so a depletion during
            // adding still reaches it. It removes itself on its first call, so it fires once per
            // batch. The close is posted to the captured context, or run at once when none was
            // captured.
            var progress = new ProgressRenderViewModel(m_hpip.m_pAppData);
            OnQueueDepletedEventHandler depleted = null;
            // The engine's thread tells it: the window closes on the thread that made this view
            // model, once the show (a modal window there) has opened it.
            depleted = () =>
            {
                m_hpip.m_pAppData.onQueueDepletedEventHandler -= depleted;
                System.Threading.SendOrPostCallback close = state =>
                {
                    if (CloseProgressDialogTrigger != null)
                    {
                        CloseProgressDialogTrigger(this, new ShowProgressRenderEventArgs(progress));
                    }
                };
                if (m_context != null)
                {
                    m_context.Post(close, null);
                }
                else
                {
                    close(null);
                }
            };
            m_hpip.m_pAppData.onQueueDepletedEventHandler += depleted;
            foreach (string file in files)
            {
                AddNewFile(file);
            }
            // Raised last, after every file has been handed over.
            if (ShowProgressDialogTrigger != null)
            {
                ShowProgressDialogTrigger(this, new ShowProgressRenderEventArgs(progress));
            }
        }

        /// <summary>
        /// A printer just chosen is asked whether it answers, with the window's progress shown
        /// meanwhile; one that answers has its paper list and stacker read again.
        /// </summary>
        private void CheckCurrentPrinterIsAlive()
        {
            // The printer is held in a local, so the completion handles the printer that was
            // checked even if another has since become current. CheckIsAlive runs on a worker
            // thread. An exception or a false answer leaves the printer untouched; only a true
            // answer invalidates its paper list and stacker state.
            PrinterViewModel printer = m_currentPrinter;
            if (ShowCheckIsAlivePrinterProgressTrigger != null)
            {
                ShowCheckIsAlivePrinterProgressTrigger(this, new MainWindowVMEventArgs(this));
            }
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = printer.CheckIsAlive();
            // The progress is closed before the result is looked at, so it closes whatever the
            // outcome.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (CloseCheckIsAlivePrinterProgressTrigger != null)
                {
                    CloseCheckIsAlivePrinterProgressTrigger(this, new MainWindowVMEventArgs(this));
                }
                if (e.Error == null && (bool)e.Result)
                {
                    printer.InvalidatePaperListAndStackerState();
                    OnPropertyChanged("CurrentPrinter");
                }
            };
            worker.RunWorkerAsync();
        }

        #endregion

        /// <summary>
        /// Disposes the three child view models this class created. The repositories, connection
        /// and services passed in are not disposed here.
        /// </summary>
        protected override void OnDispose()
        {
            PackageTreeViewModel.Dispose();
            MultiSelectionSettings.Dispose();
            Login.Dispose();
        }
    }
}
