/*
 * Turns view-model requests and background job callbacks into windows and UI updates for the main
 * window. The constructor subscribes to the view-model's triggers, each of which opens or closes a
 * dialog owned by this window. It also subscribes to the app-data render, print, progress and
 * queue events, which are forwarded to the view-model through the dispatcher so they run on the UI
 * thread. Input handlers for the job tree accept file drops, toggle check states with Space, put
 * keyboard focus back on a selected job or page after deletion and navigation, and open the file
 * preview. Printer deletion, preview tabs and section expanders act through the view-model, while
 * the help and library links open in the shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using SolvoDex;
using SolvoDex.ViewModel;
using SolvoDex.Model;
using SolvoDex.Utils;
using AppDataWrapperNS;
using System.Windows.Input;
using TorleTec.Controls.MultiSelectTreeView;
using MultiSelectTreeViewController = TorleTec.Controls.MultiSelectTreeView.MultiSelectTreeView;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Member Variables
        /// <summary>
        /// The view-model passed in at construction. Every trigger, command and selection list used
        /// here goes through it, and its app-data object raises the background render and print
        /// callbacks.
        /// </summary>
        private MainWindowViewModel m_mainWindowVM;
        /// <summary>
        /// Navigation window hosting the printer discovery wizard; a new one is created on each
        /// wizard request.
        /// </summary>
        NavigationWindow win;
        /// <summary>
        /// Last progress-render dialog opened, kept so CloseProgressRenderWindow can close it.
        /// </summary>
        ProgressRender m_progressRenderWindow;
        /// <summary>
        /// Last roll-list progress dialog opened, kept so ClosePaperListProgress can close it.
        /// </summary>
        RollListProgress m_rollListProgress;
        MakingPackageDialog m_makingPackage;
        /// <summary>
        /// Modeless web-pages window, or null when none is open. One instance is reused for later
        /// requests, and the field is cleared again when that window closes.
        /// </summary>
        EWSPages m_ewsPages;
        /// <summary>
        /// When false, jobs flagged as share-only are left out of the Space-key check toggle.
        /// </summary>
        bool m_shareEnabled;
        #endregion

        public MainWindow(MainWindowViewModel mainWindowVM)
        {
            m_mainWindowVM = mainWindowVM;
            m_ewsPages = null;

            InitializeComponent();

            //Connect all async callbacks
            m_mainWindowVM.m_hpip.m_pAppData.onStartRenderEventHandler += m_pAppData_onStartRenderEventHandler;
            m_mainWindowVM.m_hpip.m_pAppData.onStartPrintEventHandler += m_pAppData_onStartPrintEventHandler;

            m_mainWindowVM.m_hpip.m_pAppData.endRenderEventHandler += obj_endRenderEventHandler;
            m_mainWindowVM.m_hpip.m_pAppData.onProgressEventHandler += m_pAppData_onProgressEventHandler;

            m_mainWindowVM.m_hpip.m_pAppData.onQueueDepletedEventHandler += m_pAppData_onQueueDepletedEventHandler;

            // Of the Show handlers, all but the package-progress and web-pages ones block in
            // ShowDialog, so the code raising the trigger resumes only after the dialog closes.
            m_mainWindowVM.ShowPaperSizesDialogTrigger += new EventHandler<ShowPaperSizesEventArgs>(ShowPrintSizesDialog);

            m_mainWindowVM.ShowPrintersWizardTrigger += new EventHandler<DiscoveryWizardEventArgs>(ShowPrintersWizard);

            m_mainWindowVM.ShowProgressDialogTrigger += new EventHandler<ShowProgressRenderEventArgs>(ShowProgressRenderWindow);

            m_mainWindowVM.CloseProgressDialogTrigger += new EventHandler<ShowProgressRenderEventArgs>(CloseProgressRenderWindow);

            // This wizard trigger opens the current printer configuration window through
            // ShowPaperSizesDialog, while the paper-sizes dialog trigger above is served by
            // ShowPrintSizesDialog.
            m_mainWindowVM.ShowPaperSizesWizardTrigger += new EventHandler<MainWindowVMEventArgs>(ShowPaperSizesDialog);

            m_mainWindowVM.SelectContactsTrigger += new EventHandler<ShareViewModelEventArgs>(SelectContactDialog);
            
            m_mainWindowVM.PackageNameTrigger += new EventHandler<MainWindowVMEventArgs>(PackageNameDialog);

            m_mainWindowVM.LoginDialogTrigger += new EventHandler<LoginDialogEventArgs>(ShowLoginDialog);

            m_mainWindowVM.ShowPaperListProgressTrigger += new EventHandler<ShowPaperListEventArgs>(ShowPaperListProgress);

            m_mainWindowVM.ClosePaperListProgressTrigger += new EventHandler<ShowPaperListEventArgs>(ClosePaperListProgress);

            m_mainWindowVM.ShowMakingPkgProgressTrigger += new EventHandler<MainWindowVMEventArgs>(ShowMakingPackageDialogProgress);

            m_mainWindowVM.CloseMakingPkgProgressTrigger += new EventHandler<MainWindowVMEventArgs>(CloseMakingPackageDialogProgress);

            m_mainWindowVM.EWSPagesDialogTrigger += new EventHandler<EWSPagesDialogEventArgs>(ShowEWSPagesDialog);

            // Read once here, so a later change in the configuration is not seen by this window.
            m_shareEnabled = ConfigMgr.Instance.ReadBool("/Config/Features/ShareTab/Supported");

        }

        /// <summary>
        /// The web-pages window is shown without an Owner, so it is closed here explicitly. Closing
        /// it raises its Closed handler, which clears m_ewsPages.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (m_ewsPages != null)
            {
                m_ewsPages.Close();
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Blocks in ShowDialog until the dialog closes, so the close trigger can only take effect
        /// while this modal loop is running. The printer view-model from the event args becomes the
        /// dialog's data context.
        /// </summary>
        private void ShowPaperListProgress(object sender, ShowPaperListEventArgs e)
        {
            m_rollListProgress = new RollListProgress();
            m_rollListProgress.DataContext = e.PrinterVM;
            m_rollListProgress.Owner = this;
            m_rollListProgress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_rollListProgress.ShowDialog();
        }

        /// <summary>
        /// Does nothing when no roll-list dialog has been opened yet.
        /// </summary>
        private void ClosePaperListProgress(object sender, ShowPaperListEventArgs e)
        {
            if (m_rollListProgress != null)
            {
                m_rollListProgress.Close();
            }
        }

        /// <summary>
        /// The first request creates the window and shows it modelessly. Later requests made while
        /// it is open only navigate its browser to the new address. new Uri throws for a relative
        /// or malformed URLToOpen, and it does so before any navigation.
        /// </summary>
        private void ShowEWSPagesDialog(object sender, EWSPagesDialogEventArgs e)
        {
            bool createWindow = false;

            if (m_ewsPages == null)
            {
                m_ewsPages = new EWSPages();
                // Clearing the field on close lets the next request build a fresh window instead
                // of navigating one that is closed.
                m_ewsPages.Closed += new EventHandler(m_ewsPages_Closed);
                createWindow = true;
            }

            Uri uri = new Uri(e.URLToOpen);
            m_ewsPages.m_webBrowserEWSPages.Navigate(uri);

            if (createWindow)
            {
                m_ewsPages.Show();                
            }
        }

        void m_ewsPages_Closed(object sender, EventArgs e)
        {
            m_ewsPages = null;
        }


        /// <summary>
        /// Modal, owned by and centred on this window. Nothing is read from the dialog after
        /// ShowDialog returns, so any outcome travels through the login view-model set as its data
        /// context.
        /// </summary>
        private void ShowLoginDialog(object sender, LoginDialogEventArgs e)
        {
            LoginDialog loginDialog = new LoginDialog();
            loginDialog.DataContext = e.LoginVM;
            loginDialog.Owner = this;
            loginDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            loginDialog.ShowDialog();
        }

        /// <summary>
        /// Same modal pattern, with the share view-model as data context.
        /// </summary>
        private void SelectContactDialog(object sender, ShareViewModelEventArgs e)
        {
            ContactsDialog contactsDialog = new ContactsDialog();
            contactsDialog.DataContext = e.ShareVM;
            contactsDialog.Owner = this;
            contactsDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            contactsDialog.ShowDialog();
        }

        /// <summary>
        /// Same modal pattern, bound to the main-window view-model carried in the event args.
        /// </summary>
        private void PackageNameDialog(object sender, MainWindowVMEventArgs e)
        {
            PackageNameDialog packageNameDialog = new PackageNameDialog();
            packageNameDialog.DataContext = e.MWVM;
            packageNameDialog.Owner = this;
            packageNameDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            packageNameDialog.ShowDialog();
        }

        /// <summary>
        /// The dialog is queued through the dispatcher rather than shown directly, so the raising
        /// code is not blocked by ShowDialog and carries on. Show and close requests are both
        /// queued at Normal priority on the same dispatcher. A close raised after a show therefore
        /// runs inside the dialog's modal loop once the dialog is up.
        /// </summary>
        private void ShowMakingPackageDialogProgress(object sender, MainWindowVMEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_makingPackage = new MakingPackageDialog();
                m_makingPackage.DataContext = e.MWVM;
                m_makingPackage.Owner = this;
                m_makingPackage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_makingPackage.ShowDialog();
            }));
            
        }

        /// <summary>
        /// The null check covers a close request arriving when no package dialog was ever created.
        /// </summary>
        private void CloseMakingPackageDialogProgress(object sender, MainWindowVMEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                if (m_makingPackage != null)
                {
                    m_makingPackage.Close();
                }
            }));
        }

        /// <summary>
        /// ShowDialog returns true only when the dialog sets DialogResult to true. The flag written
        /// into the event args is how the raising view-model learns of that choice; it can read the
        /// flag after its raise returns, because this call blocks until then. Cancelling or closing
        /// the dialog leaves ApplyCurrentPaper unchanged.
        /// </summary>
        private void ShowPaperSizesDialog(object sender, MainWindowVMEventArgs e)
        {
            CurrentPrinterConfiguration currentPrinterConfigWindow = new CurrentPrinterConfiguration();
            currentPrinterConfigWindow.DataContext = e.MWVM;
            currentPrinterConfigWindow.Owner = this;
            currentPrinterConfigWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? ret = currentPrinterConfigWindow.ShowDialog();
            
            if (ret == true && ret != null)
            {
                e.ApplyCurrentPaper = true;
            }
        }

        /// <summary>
        /// The app-data callbacks may arrive on a thread other than the UI thread. Each handler
        /// queues its work on this window's dispatcher, so the view-model is updated on the UI
        /// thread in arrival order. The unsigned counts are cast to int for the view-model.
        /// </summary>
        void m_pAppData_onProgressEventHandler(string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_mainWindowVM.onProgress(fileName, (int)curProgress, (int)curRange, (int)queueSize);
            }));
        }

        /// <summary>
        /// Tells the view-model that the job queue ran empty, again on the UI thread.
        /// </summary>
        void m_pAppData_onQueueDepletedEventHandler()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_mainWindowVM.onQueueDepleted();
            }));
        }

        /// <summary>
        /// Only the file name is passed on; the progress, range and queue-size arguments are not
        /// used when a render starts.
        /// </summary>
        void m_pAppData_onStartRenderEventHandler(string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_mainWindowVM.onStartRender(fileName);
            }));
        }

        /// <summary>
        /// As for a render start, only the file name reaches the view-model when printing starts.
        /// </summary>
        void m_pAppData_onStartPrintEventHandler(string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_mainWindowVM.onStartPrint(fileName);
            }));
            
        }

        /// <summary>
        /// Modal, so this call blocks until CloseProgressRenderWindow or the user closes the
        /// dialog.
        /// </summary>
        private void ShowProgressRenderWindow(object sender, ShowProgressRenderEventArgs e)
        {
            m_progressRenderWindow = new ProgressRender();
            m_progressRenderWindow.DataContext = e.ProgressRenderVW;
            m_progressRenderWindow.Owner = this;
            m_progressRenderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_progressRenderWindow.ShowDialog();
        }

        /// <summary>
        /// Closes the dialog stored by ShowProgressRenderWindow, so a show has to have happened
        /// before this is raised.
        /// </summary>
        private void CloseProgressRenderWindow(object sender, ShowProgressRenderEventArgs e)
        {
            m_progressRenderWindow.Close();
        }

        /// <summary>
        /// Builds a navigation window that hosts Page1. It has a fixed 525 by 313 size, no resizing
        /// and hidden navigation chrome, and takes its title from configuration. The discovery
        /// view-model is its data context, and the call blocks until the wizard closes.
        /// </summary>
        private void ShowPrintersWizard(object sender, DiscoveryWizardEventArgs e)
        {
            win = new NavigationWindow();
            win.Title = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            win.Content = new SolvoDex.Page1();
            win.Width = 525; win.Height = 313;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ResizeMode = ResizeMode.NoResize;
            win.DataContext = e.DiscoveryVM;
            win.Owner = this;
            win.ShowsNavigationUI = false;       
            win.ShowDialog();
        }

        /// <summary>
        /// Modal paper-sizes dialog bound to the print-sizes view-model from the event args.
        /// </summary>
        private void ShowPrintSizesDialog(object sender, ShowPaperSizesEventArgs e)
        {
            SolvoDex.PaperSizesDialog paperSizesWindow = new SolvoDex.PaperSizesDialog();
            paperSizesWindow.DataContext = e.PrintSizesVM;
            paperSizesWindow.Owner = this;
            paperSizesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            paperSizesWindow.ShowDialog();
        }

        /// <summary>
        /// Hands the job whose render has ended to the view-model, on the UI thread.
        /// </summary>
        void obj_endRenderEventHandler(CWrapperJob wrapperJob)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                m_mainWindowVM.OnJobReady(wrapperJob);
            }));             
        }

        /// <summary>
        /// Records the click, then opens the default server address with the shell's default
        /// handler. Any failure to start it is swallowed, so the user sees nothing in that case.
        /// </summary>
        private void accesstoOnlineLib(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SolvoDex.Metrics.Metric.Instance.ButtonClick("HP ePrint&Share Library");

            //Get default server
            string onlineLibraryServer = ServerConnection.GetDefaultServer();

            try
            {
                System.Diagnostics.Process.Start(onlineLibraryServer);
            }
            catch { }
        }

        /// <summary>
        /// Passes this window as the command parameter and executes the command without first
        /// asking CanExecute.
        /// </summary>
        private void showTrack(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SolvoDex.Metrics.Metric.Instance.ButtonClick("File Upload Status");

            System.Windows.Input.ICommand command = m_mainWindowVM.ShowTrackCommand;
            command.Execute(this);
        }

        /// <summary>
        /// A new About view-model is created for each opening.
        /// </summary>
        private void showAbout(object sender, System.Windows.Input.MouseButtonEventArgs e) 
        {
            SolvoDex.Metrics.Metric.Instance.ButtonClick("About");

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Version BuildVersion = assembly.GetName().Version;

            AboutDialog aboutWindow = new AboutDialog();
            aboutWindow.DataContext = new AboutViewModel();
            aboutWindow.Owner = this;
            aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// The FAQ address comes from configuration when it is set, and the configured value is
        /// then written to the trace output. An empty value falls back to the default server
        /// address with /public/faq appended. Launch failures are ignored, as with the library
        /// link.
        /// </summary>
        private void showHelpPage(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SolvoDex.Metrics.Metric.Instance.ButtonClick("Help");

            //See for private from definition
            string onlineLibraryServer = ConfigMgr.Instance.ReadString("Config/Values/FAQUrl");

            if (onlineLibraryServer.Length == 0)
            {
                //Get default server
                onlineLibraryServer = ServerConnection.GetDefaultServer();

                onlineLibraryServer += "/public/faq";
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("Using <" + onlineLibraryServer + "> for FAQ location");
            }

            //Open help page
            try
            {
                System.Diagnostics.Process.Start(onlineLibraryServer);
            }
            catch { }

         
        }

        /// <summary>
        /// Vets each keystroke before it reaches the size text box. Setting e.Handled drops the
        /// typed text, so the box only grows by characters that pass. The checks look at the box
        /// text as it was before the new characters are inserted, not at the result. The window's
        /// DataContext has to be a MainWindowViewModel for the cast to succeed.
        /// </summary>
        private void printSizeWidth_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            MainWindowViewModel mw_vm = (MainWindowViewModel)DataContext;
            TextBox pSizeBox = (TextBox)sender;

            bool contentError = false;
            try
            {
                // Typed text other than a single dot must parse as a number in the en-US culture.
                // A letter or a minus sign throws, and the catch below rejects it: "7" passes, "a"
                // and "-" do not.
                if (!e.Text.Equals("."))                
                {
                    Convert.ToDouble(e.Text, new System.Globalization.CultureInfo("en-US"));
                }
                
                // A second dot is refused: with "12.5" already in the box, typing "." sets the
                // error.
                if (pSizeBox.Text.Contains('.') && e.Text.Contains('.'))
                {
                    contentError = true;
                }

                if (pSizeBox.Text.Length != 0)
                {
                    // Metric sizes allow decimals, but the existing text must still parse as an
                    // en-US double, or the catch rejects the keystroke.
                    if (mw_vm.CurrentUnit.UnitStandard == Unit.Standard.Metric)
                    {
                        string[] tokens = pSizeBox.Text.Split('.');

                        if (tokens.Length > 2)
                        {
                            if (tokens[1].Length > 3)
                            {
                                contentError = true;
                            }
                        }

                        Convert.ToDouble(pSizeBox.Text, new System.Globalization.CultureInfo("en-US"));
                    }
                    else
                    {
                        // Non-metric sizes are whole numbers, so any dot is refused. The existing
                        // text must also fit a 16-bit integer. For example, "3276" still accepts
                        // an "8", but once the box holds "32768" every further character is
                        // rejected. Convert.ToInt16 here uses the current culture.
                        if (e.Text.Contains('.'))
                        {
                            contentError = true;
                        }
                        Convert.ToInt16(pSizeBox.Text);
                    }

                }
            }
            catch
            {
                contentError = true;
            }

            // Marking the event handled stops the text from being inserted into the box.
            if (contentError)
            {
                e.Handled = true;
            }

            // call base class event
            base.OnPreviewTextInput(e);

        }

        /// <summary>
        /// Accepts files dragged from the shell onto the job tree. Each file path becomes a new
        /// job, submitted in drop order. Folders are skipped and reported with a single message
        /// however many were dropped, and data without a file-drop format is ignored.
        /// </summary>
        private void packageTreeView_Drop(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                bool folderDropped = false;

                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                // GetData with auto-conversion may yield something other than a string array; the
                // as-cast turns that into null and the drop is ignored.
                if (files == null)
                {
                    return;
                }

                foreach (string path in files)
                {
                    // Directory.Exists singles out folders. Any other path, including one that no
                    // longer exists, is submitted as a file job.
                    if (System.IO.Directory.Exists(path))
                    {
                        folderDropped = true;
                    }
                    else
                    {                       
                        //NB: - Page ranges are not supported for drag and drop                        
                        m_mainWindowVM.SubmitNewJob(new InputFile(path));
                    }
                }

                if (folderDropped)
                {
                    string message = Constants.getLiteralString("litFoldersNotAllowed");
                    string caption = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage icon = MessageBoxImage.Hand;

                    MessageBox.Show(this, message, caption, button, icon);
                }
            }
        }

        /// <summary>
        /// Called to select the last job or its last page if there are pages
        /// </summary>
        private void SelectLastJobPage()
        {
            // Clears the IsSelected flag on every selected job and page view-model before emptying
            // the shared selection list, so the flags and the list agree afterwards.
            foreach (ViewModelBase vmb in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
            {
                if (vmb is JobViewModel)
                {
                    (vmb as JobViewModel).IsSelected = false;
                }
                else if (vmb is CheckablePageViewModel)
                {
                    (vmb as CheckablePageViewModel).IsSelected = false;
                }
            }

            m_mainWindowVM.MultiSelectionSettings.SelectedItems.Clear();

            MultiSelectTreeViewController multiSelectTreeViewController;
            // Looks the tree up by name, which needs a control named packageTreeView of this type
            // in the window; otherwise the cast yields null.
            multiSelectTreeViewController = this.FindName("packageTreeView") as TorleTec.Controls.MultiSelectTreeView.MultiSelectTreeView;

            //Run (itemControl will select the last one)
            for (int i = multiSelectTreeViewController.Items.Count - 1; i >= 0; i--)
            {
                // Walks back from the last top-level item and stops at the first container holding
                // a job, so the bottom-most job is chosen. ContainerFromIndex returns null for an
                // item whose container has not been generated, so this expects every top-level
                // container to exist.
                MultiSelectTreeViewItem mstvi = multiSelectTreeViewController.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (mstvi.Header is JobViewModel)
                {
                    JobViewModel job = mstvi.Header as JobViewModel;
                    mstvi.IsSelected = true;
                    Keyboard.Focus(mstvi);
                    multiSelectTreeViewController.LastSelectedItem = mstvi;
                    m_mainWindowVM.MultiSelectionSettings.SelectedItems.Add(job);
                  
                    //NB: There is at least 1 page in job ... ALWAYS ...
                    if (mstvi.HasItems)
                    {
                        // The child at index 0, the job's first page, is selected and focused
                        // after the job. Keyboard focus and LastSelectedItem end on that page,
                        // while both the job and the page are in the selection list.
                        MultiSelectTreeViewItem mstviPage = mstvi.ItemContainerGenerator.ContainerFromIndex(0) as MultiSelectTreeViewItem;

                        mstviPage.IsSelected = true;

                        Keyboard.Focus(mstviPage);
                        multiSelectTreeViewController.LastSelectedItem = mstviPage;

                        m_mainWindowVM.MultiSelectionSettings.SelectedItems.Add(mstviPage.Header as CheckablePageViewModel);
                    }
                
                    break;
                }
            }

            // The tree is refreshed even when no job container was found.
            multiSelectTreeViewController.RefreshItems();
        }


        /// <summary>
        /// Function called upon mouse right button click on tree view item
        /// Set the current tree view item focused 
        /// Force the call of IsSelected = true by event MultiSelectItemKeyUpToSelect
        /// </summary>
        private void TreeViewItem_MouseRightButtonDown(object sender, MouseEventArgs e)
        {
            // Focusing the item and marking the event handled stops the right-click from bubbling
            // to enclosing tree items, so only the innermost item under the pointer takes focus.
            TreeViewItem treeViewItem = sender as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Space toggles the checked state of the whole selection as a group, and Delete moves
        /// focus to a selected job. Every other key is marked handled so it goes no further; so are
        /// Space, and Delete when no selected job is found.
        /// </summary>
        private void TreeViewItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            MultiSelectTreeViewItem treeViewItem = sender as MultiSelectTreeViewItem;

            if (treeViewItem != null)
            {
                if (e.Key == Key.Space)
                {
                    // First pass: gathers the checked state of every item that will be toggled. A
                    // job counts only when all its pages are selected or it has a single page;
                    // when its pages are partly selected, those pages are handled by themselves.
                    // Share-only jobs are skipped while sharing is off.
                    List<bool?> collectionState = new List<bool?>();

                    foreach (ViewModelBase jVm in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
                    {

                        if (jVm is JobViewModel)
                        {
                            JobViewModel jv = jVm as JobViewModel;

                            //Hide model to show but exclude hidden from collection states
                            if (!m_shareEnabled && jv.IsOnlyForShare)
                            {
                                continue;
                            }

                            //Pages selected from job collection or job...
                            bool bCollectionSelected = true;
                            foreach (PageViewModel pvm in jv.JobPages)
                            {
                                if (!pvm.IsSelected)
                                {
                                    bCollectionSelected = false;
                                    break;
                                }
                            }

                            // For example, a three-page job with two pages selected is not
                            // counted, but with all three selected its IsChecked joins the list.
                            // An empty page list leaves bCollectionSelected true, so such a job
                            // counts as well.
                            if (bCollectionSelected || (jv.JobPages.Count == 1))
                            {
                                collectionState.Add(jv.IsChecked);
                            }
                        }
                        else if (jVm is PageViewModel)
                        {
                            PageViewModel page = jVm as PageViewModel;
                            collectionState.Add(page.IsChecked);
                        }
                    }

                    // The combined state is computed from all the gathered values; an empty
                    // selection gives an empty list.
                    bool? calculatedCollState = CollectionUtils.ThreeStateListCheckableCalc(collectionState);

                    // Second pass: applies the same filter as the first, so exactly the items
                    // counted above change. When the combined state is null, every counted item
                    // becomes checked. Otherwise each item gets its negation, so if the result is
                    // true they all become false.
                    foreach (ViewModelBase jVm in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
                    {
                        if (jVm is JobViewModel)
                        {
                            JobViewModel jv = jVm as JobViewModel;
                            //Hide model to show but exclude hidden from collection states
                            if (!m_shareEnabled && jv.IsOnlyForShare)
                            {
                                continue;
                            }

                            //Pages selected from job collection or job...
                            bool bCollectionSelected = true;
                            foreach (PageViewModel pvm in jv.JobPages)
                            {
                                if (!pvm.IsSelected)
                                {
                                    bCollectionSelected = false;
                                    break;
                                }
                            }

                            if (bCollectionSelected || (jv.JobPages.Count == 1))
                            {
                                if (calculatedCollState == null)
                                {
                                    jv.IsChecked = true;
                                }
                                else
                                {
                                    jv.IsChecked = !calculatedCollState;
                                }
                            }
                        }
                        else if (jVm is PageViewModel)
                        {
                            PageViewModel page = jVm as PageViewModel;

                            if (calculatedCollState == null)
                            {
                                page.IsChecked = true;
                            }
                            else
                            {
                                page.IsChecked = !calculatedCollState.Value;
                            }
                        }
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    //Select the tree view
                    MultiSelectTreeViewController multiSelectTreeViewController;
                    // Delete: walks the top-level items and moves keyboard focus and
                    // LastSelectedItem to the first selected job. It then returns without marking
                    // the key handled, so the keystroke keeps routing.
                    multiSelectTreeViewController = treeViewItem.ParentMultiSelectTreeView;

                    if (multiSelectTreeViewController != null)
                    {
                        //the job is selected, by default
                        for (int i = 0; i < multiSelectTreeViewController.Items.Count; i++)
                        {
                            // As elsewhere, every top-level container has to be generated, or the
                            // cast yields null.
                            MultiSelectTreeViewItem mstvi = multiSelectTreeViewController.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                            if (mstvi.IsSelected)
                            {
                                if (mstvi.Header is JobViewModel)
                                {
                                    Keyboard.Focus(mstvi);
                                    multiSelectTreeViewController.LastSelectedItem = mstvi;
                                    return;
                                }
                            }
                        }
                    }
                }

                e.Handled = true;
            }
        }

        #region for fixing ctrl a select all bug that emitted an out of range exception when using namespace collection as dataSource
        /// <summary>
        /// Whether delete is enabled is asked of the view-model each time the command system
        /// re-queries.
        /// </summary>
        void DeleteJob_CanExecuteDeleteCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_mainWindowVM.CanDeleteSelectedJobs();
        }

        /// <summary>
        /// Deletes through the view-model command, then puts focus back on the first selected
        /// top-level job. The sender must be the tree view itself, because it is cast directly.
        /// </summary>
        void DeleteJob_ExecutedDeleteCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DeleteSelectedTreeViewItem();

            MultiSelectTreeView mstv = sender as MultiSelectTreeView;

            //Select again a job row (otherwise an exception is returned by the ContainerFromIndex)
            for (int i = 0; i < mstv.Items.Count; i++)
            {
                MultiSelectTreeViewItem mstvi = mstv.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (mstvi.IsSelected)
                {
                    if (mstvi.Header is JobViewModel)
                    {
                        Keyboard.Focus(mstvi);
                        mstv.LastSelectedItem = mstvi;
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// CanExecute is checked first, so a delete that the view-model currently forbids is
        /// skipped silently.
        /// </summary>
        private void DeleteSelectedTreeViewItem()
        {
            System.Windows.Input.ICommand command = m_mainWindowVM.DeleteSelectedJobsCommand;

            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void btnFileView_Click(object sender, RoutedEventArgs e)
        {
            ShowFilePreview();
        }

        /// <summary>
        /// Only a left-button double click opens the preview; single clicks and other buttons do
        /// nothing here.
        /// </summary>
        private void DrawnThumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((e.ChangedButton == MouseButton.Left) && (e.ClickCount == 2))
            {
                ShowFilePreview();
            }
        }

        /// <summary>
        /// The preview opens only for exactly one job together with exactly one page, where a job
        /// with exactly one page counts as its own page. A single-page job selected alone gives 1
        /// and 1. A multi-page job plus one of its pages also gives 1 and 1, and that page is
        /// shown. Two pages alone give 0 jobs, so nothing opens.
        /// </summary>
        private void ShowFilePreview()
        {
            // The feature switch is checked before the metric is recorded, so a disabled preview
            // records no click.
            if (!ConfigMgr.Instance.ReadBool("/Config/Features/FilePreview/Supported"))
            {
                return;
            }

            SolvoDex.Metrics.Metric.Instance.ButtonClick("DetailedPreview");

            int jobsCount = 0;
            int pagesCount = 0;
            JobViewModel jvm = null;
            PageViewModel pvm = null;

            //We can only have one page selected (no job expect if only one page)
            foreach (ViewModelBase vmb in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
            {
                if (vmb is JobViewModel)
                {
                    jobsCount++;
                    jvm = vmb as JobViewModel;

                    if (jvm.JobPages.Count == 1)
                    {
                        pvm = jvm.JobPages.First();
                        pagesCount++;
                    }
                }
                else if (vmb is PageViewModel)
                {
                    pagesCount++;
                    pvm = vmb as PageViewModel;                    
                }
            }

            if (jobsCount == 1 && pagesCount == 1)
            {
                // The job must also report IsFilePreviewSupported.
                if (jvm != null && pvm != null && jvm.IsFilePreviewSupported)
                {
                    m_mainWindowVM.FilePreviewVM.JobPath = jvm.Path;
                    m_mainWindowVM.FilePreviewVM.CurrentPageVM = pvm;
                    FilePreviewDialog fpWindow = new FilePreviewDialog();
                    // The same preview view-model is reused for every opening. Its status is reset
                    // before display and its DialogResult cleared after the modal window closes,
                    // so no result carries over from one viewing to the next.
                    m_mainWindowVM.FilePreviewVM.ResetStatus();
                    fpWindow.DataContext = m_mainWindowVM.FilePreviewVM;
                    fpWindow.Owner = this;
                    fpWindow.WindowState = WindowState.Maximized;
                    fpWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    fpWindow.ShowDialog();
                    m_mainWindowVM.FilePreviewVM.DialogResult = null;
                }
            }
        }

        /// <summary>
        /// Tab 0 shows the printer preview. The button for the view now showing is hidden and the
        /// other revealed, so a single visible button switches each way.
        /// </summary>
        private void btnPrinterPreview_Click(object sender, RoutedEventArgs e)
        {
            PreviewTAB.SelectedIndex = 0;
            btnPrinterPreview.Visibility = Visibility.Collapsed;
            btnContentPreview.Visibility = Visibility.Visible;
        }

        private void btnContentPreview_Click(object sender, RoutedEventArgs e)
        {
            PreviewTAB.SelectedIndex = 1;
            btnPrinterPreview.Visibility = Visibility.Visible;
            btnContentPreview.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs the view-model's close command after the window has closed, not while it is
        /// closing.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            m_mainWindowVM.CloseCommand.Execute(null);
        }

        /// <summary>
        /// The expanded flag is flipped on the view-model rather than on the expander control; the
        /// handlers below do the same for their own sections.
        /// </summary>
        private void GP_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsGPExpanded)
            {
                m_mainWindowVM.IsGPExpanded = false;
            }
            else
            {
                m_mainWindowVM.IsGPExpanded = true;
            }
        }

        private void AS_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsASExpanded)
            {
                m_mainWindowVM.IsASExpanded = false;
            }
            else
            {
                m_mainWindowVM.IsASExpanded = true;
            }
        }

        private void PA_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPAExpanded)
            {
                m_mainWindowVM.IsPAExpanded = false;
            }
            else
            {
                m_mainWindowVM.IsPAExpanded = true;
            }
        }

        private void Pref_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPrefExpanded)
            {
                m_mainWindowVM.IsPrefExpanded = false;
            }
            else
            {
                m_mainWindowVM.IsPrefExpanded = true;
            }
        }

        private void PI_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPIExpanded)
            {
                m_mainWindowVM.IsPIExpanded = false;
            }
            else
            {
                m_mainWindowVM.IsPIExpanded = true;
            }
        }

        #region Delete Printer
        /// <summary>
        /// Picks the printer to delete. While the drop-down is open, the highlighted entry is used,
        /// so the action applies to the entry under the pointer or keyboard cursor; when it is
        /// closed, the selected item is used. If no entry is highlighted, the command receives
        /// null. PrinterCombo_KeyDown checks CanDeletePrinter first, and the command's CanExecute
        /// handler uses the same test.
        /// </summary>
        private void DeletePrinter()
        {
            ComboBox printerCombo = this.FindName("PrinterCombo") as ComboBox;
            PrinterViewModel SelectedPrinter = null;

            if (printerCombo.IsDropDownOpen == true)
            {
                ComboBoxItem item = null;
                //get selected item.
                foreach (PrinterViewModel printerVM in printerCombo.Items)
                {
                    // ContainerFromItem returns null for an item whose container has not been
                    // generated.
                    item = (ComboBoxItem)printerCombo.ItemContainerGenerator.ContainerFromItem(printerVM);
                    if (item.IsHighlighted == true)
                    {
                        SelectedPrinter = printerVM;
                        break;
                    }
                }
            }
            else
            {
                //use SelectedItem
                SelectedPrinter = printerCombo.SelectedItem as PrinterViewModel;
            }

            ICommand command = m_mainWindowVM.DeletePrinterCommand;
            command.Execute(SelectedPrinter);
        }

        /// <summary>
        /// Makes the same choice of printer as DeletePrinter and returns its IsErasable flag. It
        /// returns false when nothing is highlighted in the open list or nothing is selected in the
        /// closed one.
        /// </summary>
        private bool CanDeletePrinter()
        {
            ComboBox printerCombo = this.FindName("PrinterCombo") as ComboBox;
            if (printerCombo.IsDropDownOpen == true)
            {
                ComboBoxItem item = null;
                //get selected item.
                foreach (PrinterViewModel printerVM in printerCombo.Items)
                {

                    item = (ComboBoxItem)printerCombo.ItemContainerGenerator.ContainerFromItem(printerVM);
                    
                    if (item != null && item.IsHighlighted)
                    {
                        return printerVM.IsErasable;
                    }
                }
            }
            else
            {
                PrinterViewModel SelectedPrinter = printerCombo.SelectedItem as PrinterViewModel;
                if (SelectedPrinter == null)
                {
                    return false;
                }
                return SelectedPrinter.IsErasable;
            }


            return false;
        }

        private void DeletePrinter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeletePrinter();
            e.Handled = true;
        }
        /// <summary>
        /// Marking the query handled stops it routing further up, so this window's answer stands.
        /// </summary>
        private void DeletePrinter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            e.CanExecute = CanDeletePrinter();
            e.Handled = true;
        }

        /// <summary>
        /// Delete pressed on the combo box deletes directly when allowed, without going through the
        /// routed command.
        /// </summary>
        private void PrinterCombo_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (CanDeletePrinter() == true)
                {
                    DeletePrinter();
                }
            }
        }
        #endregion

        /// <summary>
        /// The view-model moves the selection. The tree's keyboard focus and LastSelectedItem are
        /// then brought in line with it before the items are refreshed.
        /// </summary>
        private void PageOrJobPrevious_Click(object sender, RoutedEventArgs e)
        {
            ICommand selListCmd = m_mainWindowVM.SelectPreviousPageOrJobCommand;
            // Trigger the command to select the previous page or job
            selListCmd.Execute(null);

            MultiSelectTreeViewController treeViewController;
            treeViewController = this.FindName("packageTreeView") as TorleTec.Controls.MultiSelectTreeView.MultiSelectTreeView;

            //Select again a job row (otherwise an exception is returned by the ContainerFromIndex)
            FocusSelectedElement(treeViewController, treeViewController);


            treeViewController.RefreshItems();

            e.Handled = true;

        }

        /// <summary>
        /// Same steps as the previous-item handler, using the next-item command.
        /// </summary>
        private void PageOrJobNext_Click(object sender, RoutedEventArgs e)
        {
            ICommand selListCmd = m_mainWindowVM.SelectNextPageOrJobCommand;
            // Trigger the command to select Next Job and the first page in the job
            selListCmd.Execute(null);

            MultiSelectTreeViewController treeViewController;
            treeViewController = this.FindName("packageTreeView") as TorleTec.Controls.MultiSelectTreeView.MultiSelectTreeView;


            //Select again a job row (otherwise an exception is returned by the ContainerFromIndex)
            FocusSelectedElement(treeViewController, treeViewController);


            treeViewController.RefreshItems();

            e.Handled = true;
        }

        /// <summary>
        /// Searches the selected containers depth first. A selected job with one page takes focus
        /// itself. A selected job with several pages is searched among its children, where the
        /// first selected page takes focus. Pages are reached only through a selected job, because
        /// unselected jobs are not descended into.
        /// </summary>
        private void FocusSelectedElement(MultiSelectTreeViewController treeView, ItemsControl container)
        {
            for (int i = 0; i < container.Items.Count; i++)
            {
                MultiSelectTreeViewItem mstvi = container.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (mstvi.IsSelected)
                {
                    if (mstvi.Header is JobViewModel)
                    {
                        JobViewModel job = mstvi.Header as JobViewModel;
                        if (job.JobPages.Count == 1)
                        {
                            //Only one page job
                            Keyboard.Focus(mstvi);
                            treeView.LastSelectedItem = mstvi;
                            return;
                        }
                        //Else this call is a complex job
                        else
                        {
                            // Returning from the recursive search ends only that inner search;
                            // this loop carries on with the following items.
                            FocusSelectedElement(treeView, mstvi);
                        }

                    }
                    else if (mstvi.Header is PageViewModel)
                    {
                        Keyboard.Focus(mstvi);
                        treeView.LastSelectedItem = mstvi;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Because MouseDown is handled here, any mouse button on the label asks the tree to select
        /// or unselect all, passing true.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
	    {
            MultiSelectTreeViewController multiSelectTreeViewController;
            multiSelectTreeViewController = this.FindName("packageTreeView") as TorleTec.Controls.MultiSelectTreeView.MultiSelectTreeView;

            multiSelectTreeViewController.SelectOrUnselectAll(true);
	    }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	    {
            // Avoid to toggle expander when MouseLeftButtonDown
            e.Handled = true;
	    }		

	 
    }
}
