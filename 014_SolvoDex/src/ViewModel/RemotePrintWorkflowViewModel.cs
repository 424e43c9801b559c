/*
 * Drives a wizard that lets the user print on a remote printer instead of a local one, or register
 * a remote printer by email address. It filters the main window's PrinterList into two kinds of
 * list: remote printers whose model name or serial number matches the selected local printer, and
 * local printers with no remote counterpart. These lists are rebuilt whenever the main window
 * reports a PrinterList change. Wizard steps are exposed as lazily created RelayCommands, and
 * screen changes are only signalled to the view through plain events. Adding a printer by email
 * runs through a BackgroundWorker whose completion handler checks the result against the current
 * printer's model and then either prints or raises the success event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleTec.Utils;
using System.Windows;
using TorleTec;
using System.Windows.Input;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace SolvoDex.ViewModel
{
    public class RemotePrintWorkflowViewModel : ViewModelBase
    {
        private MainWindowViewModel mainWindowViewModel;
        private string m_printerName;
        private string m_printerModelName;
        private string m_printerSerialNumber;
        private bool m_printByEmail;
        private string m_remotePrinterEmail;
        private bool m_isAddingRemotePrinter;
        private bool m_errorAddingRemotePrinter;
        private bool m_isAppStartedFromWeb;
        /// <summary>
        /// When true, a successful add by email raises ShowEnableCloudPrintSucceeded instead of
        /// printing. GoAddCloudEmailPrinter sets it and DoPrintByEmail clears it before each run.
        /// </summary>
        private bool m_doNotPrintAfterAddingPrinter = false;

        private List<PrinterViewModel> m_remotePrintersByModelName;
        private List<PrinterViewModel> m_remotePrintersBySerialNumber;
        private List<PrinterViewModel> m_localPrintersWithoutAssociatedRemotePrinter;

        private PrinterViewModel m_selectedRemotePrinter;
        private PrinterViewModel m_selectedLocalPrinter;

        private BackgroundWorker m_remotePrinterWorker;

        /// <summary>
        /// Result written by DoAddRemotePrinterByEmail and read by the worker's completion handler.
        /// A null value there is treated as a failed add.
        /// </summary>
        private PrinterViewModel m_addedRemotePrinter;

        private RelayCommand m_goFirstWizardWindowsCommand;
        private RelayCommand m_goFinalStepCommand;
        private RelayCommand m_goPrintRemotelyCommand;
        private RelayCommand m_goPrintLocallyCommand;
        private RelayCommand m_printByEmailCommand;
        private RelayCommand m_goInsertCloudEmailPrinterCommand;
        private RelayCommand m_goAddCloudEmailPrinterCommand;

        public event EventHandler ShowRemotePrintAvailablePrinters;
        public event EventHandler ShowRemotePrintRetryLocalPrint;
        public event EventHandler GoFirstScreen;
        public event EventHandler GoToPrinterEmail;
        public event EventHandler ShowEnableCloudPrintIntroduction;
        public event EventHandler ShowEnableCloudPrintAddPrinterEmail;
        public event EventHandler ShowEnableCloudPrintSucceeded;


        public RemotePrintWorkflowViewModel(MainWindowViewModel mainWindowViewModel)
        {
            // The remaining constructor steps all read mainWindowViewModel, so it must be assigned
            // first.
            this.mainWindowViewModel = mainWindowViewModel;

            // This assigns the backing field rather than the property, so PrinterName,
            // PrinterModelName and PrinterSerialNumber stay null here. The first model-name
            // refresh therefore passes a null model, which PrinterMatchesModelName treats as a
            // match, so every remote printer is listed at first.
            this.m_selectedLocalPrinter = mainWindowViewModel.CurrentPrinter;

            RefreshRemotePrintersByModelName();
            RefreshLocalPrintersWithoutAssociatedRemotePrinter();

            // After this, PrinterList changes rebuild all three lists and CurrentPrinter changes
            // are copied into SelectedLocalPrinter.
            this.mainWindowViewModel.PropertyChanged += mainWindowViewModel_PropertyChanged;

            m_remotePrinterWorker = new BackgroundWorker();
            // The worker only hands the email to DoAddRemotePrinterByEmail, so cancellation and
            // progress are not used.
            m_remotePrinterWorker.WorkerSupportsCancellation = false;
            m_remotePrinterWorker.WorkerReportsProgress = false;
            m_remotePrinterWorker.RunWorkerCompleted += m_remotePrinterWorker_RunWorkerCompleted;
            m_remotePrinterWorker.DoWork += m_remotePrinterWorker_DoWork;

            IsAddingRemotePrinter = false;
            ErrorAddingRemotePrinter = false;
        }

        public MainWindowViewModel MainWindowViewModel
        {
            get { return mainWindowViewModel; }
        }


        public string PrinterName
        {
            get { return m_printerName; }
            set
            {
                m_printerName = value;
                OnPropertyChanged("PrinterName");
            }
        }

        public string PrinterModelName
        {
            get { return m_printerModelName; }
            set
            {
                m_printerModelName = value;
                // The list is rebuilt before the change notification is raised, so a view that
                // reacts to PrinterModelName already sees the new RemotePrintersByModelName.
                RefreshRemotePrintersByModelName();
                OnPropertyChanged("PrinterModelName");
            }
        }

        public string PrinterSerialNumber
        {
            get { return m_printerSerialNumber; }
            set
            {
                m_printerSerialNumber = value;
                RefreshRemotePrintersBySerialNumber();
                OnPropertyChanged("PrinterSerialNumber");
            }
        }

        public bool PrintByEmail
        {
            get { return m_printByEmail; }
            set
            {
                m_printByEmail = value;
                OnPropertyChanged("PrintByEmail");
            }
        }

        public string RemotePrinterEmail
        {
            get { return m_remotePrinterEmail; }
            set
            {
                if (m_remotePrinterEmail != value)
                {
                    m_remotePrinterEmail = value;
                    // Editing the email clears an earlier failure flag, so the error message
                    // disappears as soon as the user types. This happens only when the value
                    // actually changes.
                    ErrorAddingRemotePrinter = false;
                    OnPropertyChanged("RemotePrinterEmail");
                }
            }
        }


        public bool IsAddingRemotePrinter
        {
            get { return m_isAddingRemotePrinter; }
            set
            {
                m_isAddingRemotePrinter = value;

                OnPropertyChanged("IsAddingRemotePrinter");
            }
        }

        public bool ErrorAddingRemotePrinter
        {
            get { return m_errorAddingRemotePrinter; }
            set
            {
                // Setting the same value twice raises no notification and leaves the email
                // untouched.
                if (m_errorAddingRemotePrinter != value)
                {
                    m_errorAddingRemotePrinter = value;
                    if (m_errorAddingRemotePrinter)
                    {
                        // The email is cleared through the backing field, not the
                        // RemotePrinterEmail setter, because that setter would immediately reset
                        // this flag back to false.
                        m_remotePrinterEmail = string.Empty;
                        OnPropertyChanged("RemotePrinterEmail");
                    }

                    OnPropertyChanged("ErrorAddingRemotePrinter");
                }
            }
        }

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
        /// The three list properties expose lists that are replaced, not modified, on each refresh.
        /// Bindings are updated through the change notifications raised in the Refresh methods.
        /// </summary>
        public List<PrinterViewModel> RemotePrintersByModelName { get { return m_remotePrintersByModelName; } }

        public List<PrinterViewModel> RemotePrintersBySerialNumber { get { return m_remotePrintersBySerialNumber; } }

        public List<PrinterViewModel> LocalPrintersWithoutAssociatedRemotePrinter { get { return m_localPrintersWithoutAssociatedRemotePrinter; } }


        public PrinterViewModel SelectedRemotePrinter
        {
            get { return m_selectedRemotePrinter; }
            set
            {
                m_selectedRemotePrinter = value;
                OnPropertyChanged("SelectedRemotePrinter");
            }
        }

        public PrinterViewModel SelectedLocalPrinter
        {
            get { return m_selectedLocalPrinter; }
            set
            {
                // A null value is ignored, so a null CurrentPrinter from the main window keeps the
                // previous local selection.
                if (value != null)
                {
                    m_selectedLocalPrinter = value;

                    PrinterName = value.FriendlyName;
                    // The order of these assignments matters. The model-name refresh may pick a
                    // first remote printer, and then the serial-number refresh replaces that pick
                    // whenever it finds a serial match. So an exact serial match wins over a model
                    // match.
                    PrinterModelName = value.ModelName;
                    PrinterSerialNumber = value.SerialNumber;

                    OnPropertyChanged("SelectedLocalPrinter");
                }
            }
        }

        /// <summary>
        /// Each command property creates its RelayCommand on first access and returns the same
        /// instance afterwards.
        /// </summary>
        public RelayCommand GoFirstWizardWindowsCommand
        {
            get
            {
                if (m_goFirstWizardWindowsCommand == null)
                {
                    m_goFirstWizardWindowsCommand = new RelayCommand((param) => this.GoFirstWizardScreen());
                }

                return m_goFirstWizardWindowsCommand;
            }
        }

        public RelayCommand GoFinalStepCommand
        {
            get
            {
                if (m_goFinalStepCommand == null)
                {
                    // The command is enabled when the email route is chosen or a remote printer is
                    // selected. GoFinalStep relies on this to avoid printing with no printer.
                    m_goFinalStepCommand = new RelayCommand((param) => this.GoFinalStep(), (param) => this.CanExecuteGoFinalStep());
                }

                return m_goFinalStepCommand;
            }
        }

        public RelayCommand GoPrintRemotelyCommand
        {
            get
            {
                if (m_goPrintRemotelyCommand == null)
                {
                    m_goPrintRemotelyCommand = new RelayCommand((param) => this.GoPrintRemotely());
                }

                return m_goPrintRemotelyCommand;
            }
        }

        public RelayCommand GoPrintLocallyCommand
        {
            get
            {
                if (m_goPrintLocallyCommand == null)
                {
                    m_goPrintLocallyCommand = new RelayCommand((param) => this.GoPrintLocally());
                }

                return m_goPrintLocallyCommand;
            }
        }

        public RelayCommand PrintByEmailCommand
        {
            get
            {
                if (m_printByEmailCommand == null)
                {
                    // The command is disabled while the worker is busy, which keeps RunWorkerAsync
                    // from being called on a worker that is still running.
                    m_printByEmailCommand = new RelayCommand((param) => this.DoPrintByEmail(), (param) => this.CanExecutePrintByEmail());
                }

                return m_printByEmailCommand;
            }
        }

        public RelayCommand GoInsertCloudEmailPrinterCommand
        {
            get
            {
                if (m_goInsertCloudEmailPrinterCommand == null)
                {
                    m_goInsertCloudEmailPrinterCommand = new RelayCommand((param) => this.GoInsertCloudEmailPrinter());
                }

                return m_goInsertCloudEmailPrinterCommand;
            }
        }

        public RelayCommand GoAddCloudEmailPrinterCommand
        {
            get
            {
                if (m_goAddCloudEmailPrinterCommand == null)
                {
                    m_goAddCloudEmailPrinterCommand = new RelayCommand((param) => this.GoAddCloudEmailPrinter());
                }

                return m_goAddCloudEmailPrinterCommand;
            }
        }


        #region Public Methods

        /// <summary>
        /// Opens the add-printer-by-email screen, logging the user in first if needed. IsLogged is
        /// checked again after the login command runs, so the screen opens only if the user is
        /// logged in by then. Otherwise nothing happens.
        /// </summary>
        private void GoInsertCloudEmailPrinter()
        {
            if (mainWindowViewModel != null)
            {
                if (!mainWindowViewModel.IsLogged && mainWindowViewModel.LoginDialogFromRemoteCommand.CanExecute(null))
                {
                    mainWindowViewModel.LoginDialogFromRemoteCommand.Execute(null);
                }

                if (mainWindowViewModel.IsLogged)
                {
                    OnShowEnableCloudPrintAddPrinterEmail();
                }
            }
        }

        private void GoAddCloudEmailPrinter()
        {
            // Register-only mode: on success, the completion handler raises
            // ShowEnableCloudPrintSucceeded instead of running PrintCommand.
            m_doNotPrintAfterAddingPrinter = true;
            DoAddOrPrintByEmail();
        }

        private void DoPrintByEmail()
        {
            // Print mode: on success, the newly added printer becomes current and PrintCommand
            // runs if it can execute.
            m_doNotPrintAfterAddingPrinter = false;
            DoAddOrPrintByEmail();
        }

        /// <summary>
        /// Runs on the worker thread. When there is no WPF Application, or the call is already on
        /// its dispatcher, the add runs inline. Otherwise it is queued on the UI dispatcher and
        /// this handler returns without waiting for it.
        /// </summary>
        void m_remotePrinterWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                DoAddRemotePrinterByEmail(e.Argument as string);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => DoAddRemotePrinterByEmail(e.Argument as String)));
            }
        }

        private void DoAddRemotePrinterByEmail(string email)
        {
            if (mainWindowViewModel != null)
            {
                // The result is stored in a field because the completion handler, not this method,
                // decides what to do with it.
                m_addedRemotePrinter = mainWindowViewModel.AddRemotePrinterByEmail(email);
            }
        }

        void m_remotePrinterWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mainWindowViewModel != null)
            {
                if (m_addedRemotePrinter != null)
                {
                    // An added printer is accepted if there is no current printer or if its model
                    // matches the current one under PrinterMatchesModelName. A mismatch counts as
                    // an error even though the add call returned a printer.
                    if (mainWindowViewModel.CurrentPrinter == null || PrinterMatchesModelName(m_addedRemotePrinter.ModelName, mainWindowViewModel.CurrentPrinter.ModelName))
                    {
                        ErrorAddingRemotePrinter = false;
                        mainWindowViewModel.CurrentPrinter = m_addedRemotePrinter;

                        // PrintCommand is skipped in register-only mode and also when it reports
                        // that it cannot execute.
                        if (!m_doNotPrintAfterAddingPrinter && mainWindowViewModel.PrintCommand.CanExecute(null))
                        {
                            mainWindowViewModel.PrintCommand.Execute(null);
                        }
                    }
                    else
                    {
                        ErrorAddingRemotePrinter = true;
                    }
                }
                else
                {
                    ErrorAddingRemotePrinter = true;
                }
            }

            // This runs on every path, including failure and a null mainWindowViewModel, so the
            // busy state always ends.
            IsAddingRemotePrinter = false;

            // Tells WPF to re-query CanExecute now that the worker has finished, so
            // PrintByEmailCommand becomes enabled again.
            CommandManager.InvalidateRequerySuggested();

            // The success screen is shown only in register-only mode and only if no error flag was
            // set above.
            if (m_doNotPrintAfterAddingPrinter && !ErrorAddingRemotePrinter)
            {
                OnShowEnableCloudPrintSucceeded();
            }
        }

        private void mainWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property names are matched exactly against the main window's change
            // notifications. Any other property is ignored.
            if (e.PropertyName.Equals("PrinterList"))
            {
                RefreshRemotePrintersByModelName();
                RefreshRemotePrintersBySerialNumber();
                RefreshLocalPrintersWithoutAssociatedRemotePrinter();
            }
            else if (e.PropertyName.Equals("CurrentPrinter"))                
            {
                SelectedLocalPrinter = mainWindowViewModel.CurrentPrinter;                
            }
        }

        public void RefreshRemotePrintersByModelName()
        {
            // Rebuilds the list from the main window's full PrinterList. If the list comes back
            // empty, SelectedRemotePrinter keeps its previous value rather than being cleared.
            m_remotePrintersByModelName = GetRemotePrintersByModelName(mainWindowViewModel.PrinterList, PrinterModelName);

            if (m_remotePrintersByModelName != null && m_remotePrintersByModelName.Count > 0)
            {
                SelectedRemotePrinter = m_remotePrintersByModelName.First();
            }
            
            OnPropertyChanged("RemotePrintersByModelName");
        }

        public void RefreshRemotePrintersBySerialNumber()
        {
            // Same pattern as the model-name refresh, but matched on serial number. An empty
            // result again leaves SelectedRemotePrinter unchanged.
            m_remotePrintersBySerialNumber = GetRemotePrintersBySerialNumber(mainWindowViewModel.PrinterList, PrinterSerialNumber);

            if (m_remotePrintersBySerialNumber != null && m_remotePrintersBySerialNumber.Count > 0)
            {
                SelectedRemotePrinter = m_remotePrintersBySerialNumber.First();
            }
            
            OnPropertyChanged("RemotePrintersBySerialNumber");
        }

        public void RefreshLocalPrintersWithoutAssociatedRemotePrinter()
        {
            m_localPrintersWithoutAssociatedRemotePrinter = GetLocalPrintersWithoutAssociatedRemotePrinter(mainWindowViewModel.PrinterList);

            OnPropertyChanged("LocalPrintersWithoutAssociatedRemotePrinter");
        }


        /// <summary>
        /// Resets the error, busy and email state, then raises the add-email screen when already
        /// logged in or the introduction screen when not. Because RemotePrinterEmail's setter only
        /// acts on a change, an already-empty email raises no notification.
        /// </summary>
        public void StartEnableCloudPrintFlow()
        {
            IsAddingRemotePrinter = false;
            ErrorAddingRemotePrinter = false;
            RemotePrinterEmail = String.Empty;

            if (mainWindowViewModel.Login.IsLogged)
            {
                OnShowEnableCloudPrintAddPrinterEmail();
            }
            else
            {
                OnShowEnableCloudPrintIntroduction();
            }
        }

        #endregion Public Methods

        #region List Filters

        /// <summary>
        /// Keeps PrinterList order, and keeps a printer only if it is remote and its model passes
        /// PrinterMatchesModelName with the given name. A null or empty modelName therefore returns
        /// every remote printer.
        /// </summary>
        public List<PrinterViewModel> GetRemotePrintersByModelName(IList<PrinterViewModel> printerList, string modelName)
        {
            List<PrinterViewModel> remotePrintersByModelName = new List<PrinterViewModel>();

            foreach (PrinterViewModel printer in printerList)
            {
                if (printer.IsRemotePrinter && PrinterMatchesModelName(printer.ModelName, modelName))
                {
                    remotePrintersByModelName.Add(printer);
                }
            }

            return remotePrintersByModelName;
        }

        //Checks if the printer serial number is already associated to the remote printer serial number 
        public List<PrinterViewModel> GetRemotePrintersBySerialNumber(IList<PrinterViewModel> printerList, string serialNumber)
        {
            List<PrinterViewModel> remotePrintersBySerialNumber = new List<PrinterViewModel>();

            foreach (PrinterViewModel printer in printerList)
            {
                // The serial number is read from printer.Printer. An empty serial on either side
                // never matches, so an empty serialNumber yields an empty list.
                if (printer.IsRemotePrinter && PrinterMatchesSerialNumber(printer.Printer.SerialNumber, serialNumber))
                {
                    remotePrintersBySerialNumber.Add(printer);
                }
            }

            return remotePrintersBySerialNumber;
        }

        /// <summary>
        /// This is a nested scan, quadratic in the number of printers. A local printer is dropped
        /// as soon as any remote printer has the same SerialNumber.
        /// </summary>
        private List<PrinterViewModel> GetLocalPrintersWithoutAssociatedRemotePrinter(IList<PrinterViewModel> printerList)
        {
            List<PrinterViewModel> localPrintersWithoutAssociatedRemotePrinter = new List<PrinterViewModel>();

            foreach (PrinterViewModel localPrinter in printerList)
            {
                if (localPrinter.IsLocalPrinter)
                {
                    bool localPrinterHasAssociatedRemotePrinter = false;

                    foreach (PrinterViewModel remotePrinter in printerList)
                    {
                        // This uses plain string ==, which is case-sensitive, unlike
                        // PrinterMatchesSerialNumber. Two null serial numbers also compare equal
                        // here.
                        if (remotePrinter.IsRemotePrinter && (remotePrinter.SerialNumber == localPrinter.SerialNumber))
                        {
                            localPrinterHasAssociatedRemotePrinter = true;
                            break;
                        }
                    }

                    if (!localPrinterHasAssociatedRemotePrinter)
                    {
                        localPrintersWithoutAssociatedRemotePrinter.Add(localPrinter);
                    }
                }
            }

            return localPrintersWithoutAssociatedRemotePrinter;
        }

        #endregion List Filters

        #region SimpleMatching

        //This methods returns true if there are coincidences between the strings passed as parameters. False otherwise
        public static bool PrinterMatchesModelName(string printerModelName, string modelName)
        {
            // When both names are present, they must both contain "designjet" in any case, or the
            // result is false. For example, "DesignJet T520" against "Other 520" returns false
            // here, before any number comparison.
            if (!string.IsNullOrEmpty(printerModelName) && !string.IsNullOrEmpty(modelName) &&
                (!printerModelName.ToLower().Contains("designjet") || !modelName.ToLower().Contains("designjet")))
            {
                return false;
            }

            // An empty or null target model matches anything. This is what makes the initial,
            // unfiltered list contain every remote printer.
            if (string.IsNullOrEmpty(modelName))
            {
                return true;
            }

            // The comparison uses the first run of digits, optionally preceded by an uppercase T
            // or Z. "HP DesignJet T520" gives "T520" and "DesignJet Z5200" gives "Z5200", so those
            // two do not match. A lowercase "t520" yields only "520", because the pattern is
            // case-sensitive.
            Match printerNumberMatch = Regex.Match(printerModelName, @"[TZ]?\d+");
            Match modelNumberMatch = Regex.Match(modelName, @"[TZ]?\d+");


            // Both names must contain such a number and the two captures must be exactly equal.
            // Two names with no digits at all return false.
            if (printerNumberMatch.Success && modelNumberMatch.Success && printerNumberMatch.Value.Equals(modelNumberMatch.Value))
            {
                return true;
            }

            return false;
        }

        //This methods returns true if there are coincidences between the strings passed as parameters. False otherwise
        public static bool PrinterMatchesSerialNumber(string printerSerialNumner, string serialNumber)
        {
            // A missing serial on either side never counts as a match, so an unknown serial cannot
            // pair with another unknown one here.
            if (string.IsNullOrEmpty(printerSerialNumner) || string.IsNullOrEmpty(serialNumber))
            {
                return false;
            }

            // The comparison is case-insensitive via ToLower, so "ab12" and "AB12" match.
            return printerSerialNumner.ToLower() == serialNumber.ToLower();
        }

        #endregion SimpleMatching

        #region Event Firing

        /// <summary>
        /// Each On method raises its event with this class as sender and null EventArgs, and does
        /// nothing when no handler is attached.
        /// </summary>
        public void OnGoFirstScreen()
        {
            if (GoFirstScreen != null)
                GoFirstScreen(this, null);
        }

        public void OnGoToPrinterEmail()
        {
            if (GoToPrinterEmail != null)
                GoToPrinterEmail(this, null);
        }

        public void OnShowRemotePrintAvailablePrinters()
        {
            if (ShowRemotePrintAvailablePrinters != null)
                ShowRemotePrintAvailablePrinters(this, null);
        }

        public void OnShowRemotePrintRetryLocalPrint()
        {
            if (ShowRemotePrintRetryLocalPrint != null)
                ShowRemotePrintRetryLocalPrint(this, null);
        }

        public void OnShowEnableCloudPrintIntroduction()
        {
            if (ShowEnableCloudPrintIntroduction != null)
                ShowEnableCloudPrintIntroduction(this, null);
        }

        public void OnShowEnableCloudPrintAddPrinterEmail()
        {
            if (ShowEnableCloudPrintAddPrinterEmail != null)
                ShowEnableCloudPrintAddPrinterEmail(this, null);
        }

        public void OnShowEnableCloudPrintSucceeded()
        {
            if (ShowEnableCloudPrintSucceeded != null)
                ShowEnableCloudPrintSucceeded(this, null);
        }

        #endregion Event Firing

        #region Private Methods

        private void GoPrintRemotely()
        {
            if (mainWindowViewModel != null)
            {
                if (!mainWindowViewModel.IsLogged && mainWindowViewModel.LoginDialogFromRemoteCommand.CanExecute(null))
                {
                    mainWindowViewModel.LoginDialogFromRemoteCommand.Execute(null);
                }

                // The user must be logged in after the optional login step, or the wizard stays on
                // its current screen.
                if (mainWindowViewModel.IsLogged)
                {
                    // The email route is preselected when no remote printer matches the current
                    // model. This leaves GoFinalStepCommand executable even when no remote printer
                    // is selected.
                    PrintByEmail = RemotePrintersByModelName.Count == 0;
                    OnShowRemotePrintAvailablePrinters();
                }
            }
        }

        private void GoPrintLocally()
        {
            OnShowRemotePrintRetryLocalPrint();
        }

        private void GoFirstWizardScreen()
        {
            OnGoFirstScreen();
        }

        private bool CanExecuteGoFinalStep()
        {
            // The null check on mainWindowViewModel mirrors GoFinalStep, which needs it to set the
            // current printer.
            return PrintByEmail || (mainWindowViewModel != null && SelectedRemotePrinter != null);
        }

        private void GoFinalStep()
        {
            if (PrintByEmail)
            {
                OnGoToPrinterEmail();
            }
            else
            {
                if (mainWindowViewModel != null)
                {
                    // Switching the main window's current printer to the chosen remote one comes
                    // before printing, so PrintCommand acts on that printer.
                    mainWindowViewModel.CurrentPrinter = SelectedRemotePrinter;
                    if (mainWindowViewModel.PrintCommand.CanExecute(null))
                    {
                        mainWindowViewModel.PrintCommand.Execute(null);
                    }
                }
            }
        }

        private bool CanExecutePrintByEmail()
        {
            return !m_remotePrinterWorker.IsBusy;
        }

        private void DoAddOrPrintByEmail()
        {
            // These flags are set before the worker starts, so the view shows the busy state and
            // clears any old error during the request.
            IsAddingRemotePrinter = true;
            ErrorAddingRemotePrinter = false;

            // A bare name without "@" is completed with the fixed domain suffix in the code. The
            // assignment goes through the setter, which raises a change notification so the view
            // shows the full address.
            if (!RemotePrinterEmail.Contains("@"))
            {
                RemotePrinterEmail += "@remoteprint.example";
            }

            // The final email is passed as the worker argument. DoWork reads it back from
            // e.Argument instead of reading the property.
            m_remotePrinterWorker.RunWorkerAsync(RemotePrinterEmail);
        }

        #endregion Private Methods
    }
}
