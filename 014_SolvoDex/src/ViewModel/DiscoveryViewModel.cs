/*
 * Drives printer discovery for a view. StartDiscovery clears earlier results and runs a
 * BackgroundWorker that searches through the IDiscovery model by global scan, IP address or host
 * name, then fills DiscoveredPrinters and preselects the first entry. AddPrinters either commits
 * the selected printer through the model or, for a UPD PCL6 printer, queues it and opens the small
 * format discovery service; the commands here then install it with AddSmallFormatPrinter or
 * cancel. Printers accepted in a session are kept in SmallFormatPrintersAdded, and a failed or
 * cancelled small format install removes the last one queued. Progress, found and completed states
 * reach bound views through property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Net;
using SolvoDex.Model;
using SolvoDex.Services;
using TorleTec.Utils;
using System.Linq;
using AppDataWrapperNS;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Handle the discovery of printers
    /// </summary>
    public class DiscoveryViewModel : ViewModelBase
    {
        #region public

        #region events

        /// <summary>
        /// Notify the view to close small format printer discovery view
        /// </summary>
        public event EventHandler<DiscoveryVMEventArgs> CloseAddSmallFormatPrinterTrigger;

        /// <summary>
        /// Notify the main view a new printer is added
        /// </summary>
        public event EventHandler<DiscoveryVMEventArgs> SmallFormatPrinterAddedTrigger;

        #endregion

        #region constructors

        /// <summary>
        /// Create the Discovery ViewModel instance.
        /// </summary>
        /// <param name="dis">Discovery model</param>
        /// <param name="mainWVM">Main window view model</param>
        public DiscoveryViewModel(IDiscovery dis, MainWindowViewModel mainWVM)
        {
            // The model raises DiscovererReady when it can search, and the handler only flips
            // IsReady, so views bound to IsReady stay disabled until then. GeneralSearch defaults
            // to true, which makes a global scan the search mode unless a view switches it off.
            disco = dis;
            disco.DiscovererReady += DiscovererReady;
            GeneralSearch = true;
            this.mainWVM = mainWVM;
        }

        void DiscovererReady(object sender, EventArgs e)
        {
            IsReady = true;
        }

        #endregion

        #region Show Small Format Printer Discovery Command

        /// <summary>
        /// Command to show small format discovery
        /// </summary>
        public ICommand ShowSmallFormatPrinterDiscoveryCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance; each command property below follows the same pattern.
                if (m_showSmallFormatPrinterDiscoveryCommand == null)
                {
                    m_showSmallFormatPrinterDiscoveryCommand = new RelayCommand(param => this.ShowSmallFormatPrinterDiscovery());
                }

                return m_showSmallFormatPrinterDiscoveryCommand;
            }
        }

        /// <summary>
        /// Show small format printer discovery
        /// </summary>
        public void ShowSmallFormatPrinterDiscovery()
        {
            // The service is resolved from the locator on each call, and this view model is passed
            // to Show.
            var sl = ServiceLocator.Instance;
            var sfpDiscovery = sl.GetService<ISmallFormatDiscoveryService>();
            sfpDiscovery.Show(this);
        }

        #endregion

        #region Cancel Small Format Printer Discovery Command

        /// <summary>
        /// Command to cancel small format printer discovery
        /// </summary>
        public ICommand CancelSmallFormatPrinterDiscoveryCommand
        {
            get
            {
                if (m_cancelSmallFormatPrinterDiscoveryCommand == null)
                {
                    m_cancelSmallFormatPrinterDiscoveryCommand = new RelayCommand(param => this.CancelSmallFormatPrinterDiscovery());
                }
                return m_cancelSmallFormatPrinterDiscoveryCommand;
            }
        }

        /// <summary>
        /// Cancel small format printer discovery
        /// </summary>
        public void CancelSmallFormatPrinterDiscovery()
        {
            // Removing the last queued entry first means a cancelled install leaves nothing behind
            // in SmallFormatPrintersAdded before the window is told to close.
            UndiscoverPrinter();

            // Close AddSFP window
            CloseAddSmallFormatPrinterTrigger(this, new DiscoveryVMEventArgs(this));
        }

        #endregion

        #region Add Small Format Printer Command

        /// <summary>
        /// Command to add small format printer
        /// </summary>
        public ICommand AddSmallFormatPrinterCommand
        {
            get
            {
                if (m_addSmallFormatPrinterCommand == null)
                {
                    m_addSmallFormatPrinterCommand = new RelayCommand(param => this.AddSmallFormatPrinter());
                }
                return m_addSmallFormatPrinterCommand;
            }
        }

        /// <summary>
        /// Add small format printer
        /// </summary>
        public void AddSmallFormatPrinter()
        {
            // Get Small Format Printer
            IsAddingSmallFormatPrinter = true;
            // The success flag is reset before each run so a result from an earlier install can't
            // carry over; the worker thread writes it and the completion handler reads it.
            m_IsInstalledOK = false;
            bgAddSMFPrinter = new BackgroundWorker();
            bgAddSMFPrinter.DoWork += bgAddSMFPrinter_DoWork;
            bgAddSMFPrinter.RunWorkerCompleted += bgAddSMFPrinter_RunWorkerCompleted;
            // RunWorkerAsync returns at once; the installer runs on a pool thread, and
            // IsAddingSmallFormatPrinter stays true until the completion handler clears it.
            bgAddSMFPrinter.RunWorkerAsync();
        }

        void bgAddSMFPrinter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the installer returns. The window is closed in both outcomes; then
            // success raises SmallFormatPrinterAddedTrigger, only if it has subscribers, and
            // failure drops the entry that AddPrinters queued for this printer.
            IsAddingSmallFormatPrinter = false;
            bgAddSMFPrinter = null;
            CloseAddSmallFormatPrinterTrigger(this, new DiscoveryVMEventArgs(this));
            if (m_IsInstalledOK)
            {
                if (SmallFormatPrinterAddedTrigger != null)
                    SmallFormatPrinterAddedTrigger(this, new DiscoveryVMEventArgs(this));
            }
            else
            {
                UndiscoverPrinter();
            }
            
        }

        /// <summary>
        /// Removes the last queued entry. StartDiscovery clears the list and AddPrinters appends,
        /// so the entry being undone is the most recent one; an empty list is left as it is.
        /// </summary>
        private void UndiscoverPrinter()
        {
            // Remove from Printer Names added
            if (m_printerNamesAdded.Count > 0)
                m_printerNamesAdded.RemoveAt(m_printerNamesAdded.Count - 1);
        }

        void bgAddSMFPrinter_DoWork(object sender, DoWorkEventArgs e)
        {
            // Needs CurrentDiscoveredPrinter to be set, since its friendly name and IP address are
            // passed to the installer; the boolean the installer returns becomes m_IsInstalledOK.
            SmallFormatPrinterInstaller spfInstaller = new SmallFormatPrinterInstaller();
            m_IsInstalledOK = spfInstaller.LaunchInstaller(this.CurrentDiscoveredPrinter.FriendlyName, this.CurrentDiscoveredPrinter.IPAddress);
        }
        #endregion

        #region Start & Add Commands

        /// <summary>
        /// Command to start discovery
        /// </summary>
        public ICommand StartDiscoveryCommand
        {
            get
            {
                if (m_startDiscovery == null)
                {
                    m_startDiscovery = new RelayCommand(param => this.StartDiscovery());
                }

                return m_startDiscovery;
            }
        }

        /// <summary>
        /// Command to add discovered printers
        /// </summary>
        public ICommand AddPrintersCommand
        {
            get
            {
                if (m_addPrinters == null)
                {
                    m_addPrinters = new RelayCommand(param => this.AddPrinters());
                }
                return m_addPrinters;
            }
        }

        #endregion

        void AddPrinters()
        {
            // Select the printer
            if (CurrentDiscoveredPrinter != null)
            {
                // A UPD PCL6 printer isn't committed here. It is queued first, the flag is set,
                // and the small format discovery view is opened through its command. Installing is
                // left to AddSmallFormatPrinter, which removes the queued entry again if it fails,
                // and the return skips the commit branch.
                if (currentDiscoveredPrinter.Printer.IsUPDPCL6Printer)
                {
                    // Add name to list of names 'added'
                    m_printerNamesAdded.Add(currentDiscoveredPrinter);

                    LaunchUPDInstallerForDiscoveredPrinters = true;

                    ShowSmallFormatPrinterDiscoveryCommand.Execute(null);
                    return;
                }
                else
                {
                    // Other printers are committed through the model and recorded only when Commit
                    // reports success, so a failed commit leaves the list unchanged.
                    bool result = disco.Commit(CurrentDiscoveredPrinter.Printer);

                    // Add name to list of names 'added'
                    if (result)
                        m_printerNamesAdded.Add(currentDiscoveredPrinter);
                }
            }
        }

        public bool PrinterFriendlyNameExists()
        {
            // Compares the selected printer's friendly name with each printer in the main window
            // list using case-sensitive ordinal string equality. The loop doesn't stop at the
            // first match, but the result is the same. An empty list gives false;
            // CurrentDiscoveredPrinter must be set when the list has entries.
            bool exists = false;

            foreach (PrinterViewModel psvm in mainWVM.PrinterList)
            {
                if (psvm.FriendlyName == currentDiscoveredPrinter.FriendlyName)
                    exists = true;
            }

            return exists;
        }

        /// <summary>
        /// Start discovery using dicovery model
        /// </summary>
        private void StartDiscovery()
        {
            // Reset
            prDiscovered.Clear();
            // Clearing both lists starts a new session, so the queue of added printers only covers
            // printers from the current discovery.
            m_printerNamesAdded.Clear();
            DiscoveryProgress = 0;
            PrintersFound = false;

            // Using BackgroundWorker since there are UI updates
            if (disco != null)
            {
                // The view model itself is passed as the worker argument because the DoWork
                // handler is static and reads the search mode and inputs from it. Without a model
                // nothing starts, and the reset values stay as they are.
                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.DoWork += new DoWorkEventHandler(BGWorker_DoWork);
                bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                bgWorker.WorkerReportsProgress = true;
                bgWorker.ProgressChanged += new ProgressChangedEventHandler(bgWorker_ProgressChanged);
                bgWorker.RunWorkerAsync(this);
            }
        }

        void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // 100% is set when the discovery work finishes
            if (e.ProgressPercentage != 100)
                DiscoveryProgress = e.ProgressPercentage;
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed search ends the discovery with nothing found.
            if (e.Error != null)
            {
                PrintersFound = false;
                DiscoveryCompleted = true;
                DiscoveryProgress = 100;
                return;
            }

            // The pattern match skips a null result, which covers "nothing found".
            if (e.Result is List<DriverlessPrinter> dps)
            {
                foreach (var dp in dps)
                {
                    prDiscovered.Add(new DiscoveredPrinterViewModel(dp));
                }

                // Preselecting the first printer gives AddPrinters and the installer a target
                // without the user picking one.
                if (prDiscovered.Count > 0)
                    CurrentDiscoveredPrinter = prDiscovered[0];
            }
        }

        static void BGWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            DiscoveryViewModel viewModel = e.Argument as DiscoveryViewModel;

            viewModel.PrintersFound = true;
            viewModel.DiscoveryCompleted = false;

            if (viewModel != null)
            {
                List<DriverlessPrinter> dc = new List<DriverlessPrinter>();

                // Only one search mode runs, chosen in this order: GeneralSearch, then
                // IPAddressSearch, then HostSearch. If none is set, nothing is searched, and the
                // empty list reports that no printers were found.
                if (viewModel.GeneralSearch)
                {
                    // A null from RunGlobal is treated the same as an empty list.
                    List<DriverlessPrinter> printers = viewModel.disco.RunGlobal(worker);
                    if (printers != null)
                    {
                        dc = printers;
                    }
                }
                else if (viewModel.IPAddressSearch)
                {
                    // IPAddress.Parse throws FormatException on text that isn't an address. The
                    // BackgroundWorker catches it and passes it to the completion handler as
                    // e.Error, which ends discovery with nothing found.
                    System.Net.IPAddress ip = System.Net.IPAddress.Parse(viewModel.IPAddress);
                    DriverlessPrinter printer = viewModel.disco.RunDiscovery(ip, worker);
                    if (printer != null)
                    {
                        dc.Add(printer);
                    }
                }
                else if (viewModel.HostSearch)
                {
                    DriverlessPrinter printer = viewModel.disco.RunDiscovery(viewModel.Hostname, worker);
                    if (printer != null)
                    {
                        dc.Add(printer);
                    }
                }

                // e.Result is set only when something was found, so otherwise the completion
                // handler sees null and adds nothing. Example: a host search that returns null
                // leaves dc empty, sets PrintersFound to false and leaves Result null.
                if (dc.Count > 0)
                {
                    viewModel.PrintersFound = true;
                    e.Result = dc;
                    viewModel.DiscoveryCompleted = true;
                }
                else
                {
                    viewModel.PrintersFound = false;
                    viewModel.DiscoveryCompleted = true;
                }

                viewModel.DiscoveryProgress = 100;
            }
        }

        #region Properties

        public List<DiscoveredPrinterViewModel> SmallFormatPrintersAdded
        {
            get
            {
                // Returns the internal list itself, so callers see later additions and removals.
                return m_printerNamesAdded;
            }
        }

        /// <summary>
        /// DiscoveredPrinters var set
        /// </summary>
        public ObservableCollection<DiscoveredPrinterViewModel> DiscoveredPrinters
        {
            get { return prDiscovered; }

            set
            {
                // Replacing the collection raises a change notification only when the new one has
                // items; assigning an empty collection updates the field without notifying.
                prDiscovered = value;
                
                // No need to check if prDiscovered is null (it will never be)
                if (prDiscovered.Count > 0)
                    OnPropertyChanged("DiscoveredPrinters");
            }
        }

        public bool DiscoveryCompleted
        {
            get { return discoveryCompleted; }
            // Set only inside this class: false while the worker searches, and true when it ends,
            // including after an error.
            private set
            {
                discoveryCompleted = value;
                OnPropertyChanged("DiscoveryCompleted");
            }
        }

        /// <summary>
        /// CurrentDiscoveredPrinter var set
        /// </summary>
        public DiscoveredPrinterViewModel CurrentDiscoveredPrinter
        {
            get { return currentDiscoveredPrinter; }
            set
            {
                currentDiscoveredPrinter = value;
                OnPropertyChanged("CurrentDiscoveredPrinter");
            }
        }

        /// <summary>
        /// IPAddress var set
        /// </summary>
        public string IPAddress
        {
            get { return ipAddress; }
            set
            {
                // Surrounding white space is trimmed before the value is stored, so the worker
                // parses the address without leading or trailing spaces.
                ipAddress = value.Trim();
                OnPropertyChanged("IPAddress");
            }
        }

        public bool IsAddingSmallFormatPrinter
        {
            get { return isAddingSmallFormatPrinter; }
            // True from the start of AddSmallFormatPrinter until its completion handler runs.
            set
            {
                isAddingSmallFormatPrinter = value;
                OnPropertyChanged("IsAddingSmallFormatPrinter");
            }
        }

        /// <summary>
        /// GeneralSearch var set
        /// </summary>
        public bool GeneralSearch { get; set; }


        /// <summary>
        /// IPAddressSearch var set
        /// </summary>
        public bool IPAddressSearch { get; set; }


        /// <summary>
        /// HostSearch var set
        /// </summary>
        public bool HostSearch { get; set; }

        /// <summary>
        /// PrintersFound var set
        /// </summary>
        public bool PrintersFound
        {
            get { return printersFound; }
            set
            {
                printersFound = value;
                OnPropertyChanged("PrintersFound");
            }
        }

        /// <summary>
        /// Hostname var set
        /// </summary>
        public string Hostname
        {
            get { return hostname; }
            set
            {
                hostname = value;
                OnPropertyChanged("Hostname");
            }
        }

        /// <summary>
        /// DiscoveryProgress var set
        /// </summary>
        public double DiscoveryProgress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("DiscoveryProgress");
            }
        }

        /// <summary>
        /// Discovery is ready to start
        /// </summary>
        public bool IsReady
        {
            get { return m_isReady; }
            // Set to true by the DiscovererReady handler.
            private set
            {
                m_isReady = value;
                OnPropertyChanged("IsReady");
            }
        }

        /// <summary>
        /// Flag to show UPDInstaller for DirectPrint when chosen
        /// </summary>
        public bool LaunchUPDInstallerForDiscoveredPrinters { get; private set; } 

        #endregion

        #region private stuff initialization

        private double progress;
        private DiscoveredPrinterViewModel currentDiscoveredPrinter;
        private string ipAddress = "203.0.113.122";
        private string hostname = "";
        private bool printersFound = true;
        private ObservableCollection<DiscoveredPrinterViewModel> prDiscovered = new ObservableCollection<DiscoveredPrinterViewModel>();
        /// <summary>
        /// Holds the printers added in the current session. It is readonly and is only cleared,
        /// appended to or trimmed from the end, so SmallFormatPrintersAdded always returns this
        /// same list.
        /// </summary>
        private readonly List<DiscoveredPrinterViewModel> m_printerNamesAdded = new List<DiscoveredPrinterViewModel>();
        private MainWindowViewModel mainWVM;
        private readonly IDiscovery disco;
        private bool m_isReady;
        private bool isAddingSmallFormatPrinter;
        /// <summary>
        /// Written on the install worker thread and read in its completion handler.
        /// </summary>
        private bool m_IsInstalledOK;
        private RelayCommand m_showSmallFormatPrinterDiscoveryCommand;
        private RelayCommand m_cancelSmallFormatPrinterDiscoveryCommand;
        private RelayCommand m_addSmallFormatPrinterCommand;
        private RelayCommand m_startDiscovery;
        private RelayCommand m_addPrinters;
        /// <summary>
        /// Holds the install worker while it runs; it is set to null once the worker completes.
        /// </summary>
        private BackgroundWorker bgAddSMFPrinter;
        private bool discoveryCompleted = false; 
        #endregion
        #endregion
    }
}
