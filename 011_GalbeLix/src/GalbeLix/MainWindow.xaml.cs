/*
 * Turns view-model trigger events into dialogs owned by this window, and handles the job tree's
 * selection, focus, check marks, deletion and file drops, plus a printer combo box and a paper
 * combo box. The constructor wires each view-model trigger to a handler here. Some modal dialogs
 * dim the window with a blur and a half-opacity mask while they are open. The paper combo box's
 * selection handler, the isChangingRoll flag, oldPaperSourceVM and ShowPaperSizesDialog work
 * together to open a roll configuration and undo the choice on cancel. After the render progress
 * dialog closes, the last job in the tree gets selected. The IWindow members at the end forward to
 * the matching Window members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using System.Windows.Shapes;
using SolvoDex;
using SolvoDex.Controllers;
using SolvoDex.Model;
using SolvoDex.Utils;
using SolvoDex.ViewModel;
using TorleTec.Utils;
using TorleTec.Controls.MultiSelectTreeView;
using GalbeLix.FirmwareUpgrade;
using TorleTec.Controls.TruePreview;
using System.Windows.Threading;


namespace GalbeLix
{
    public partial class MainWindow : Window, IWindow
    {
        #region Private declarations

        private MainWindowViewModel m_mainWindowVM;
        private ApplicationController m_appController;
        private NavigationWindow win;
        /// <summary>
        /// Set each time the render progress dialog is shown, and reset to null when
        /// CloseProgressRenderWindow closes it.
        /// </summary>
        private ProgressRender m_progressRenderWindow;
        /// <summary>
        /// Created inside a Dispatcher callback by ShowCheckIsAlivePrinterProgress and closed the
        /// same way; it is not reset to null after closing.
        /// </summary>
        private RollListProgress m_checkisalivePrinter;
        /// <summary>
        /// At most one pages window exists at a time; the field goes back to null from that
        /// window's Closed handler, so the next request creates a fresh one.
        /// </summary>
        private EWSPages m_ewsPages;

        //flag for evita se loop when changing roll
        private bool isChangingRoll;

        /// <summary>
        /// Paper that was current after the last run of MoreRollSizesCommand; when the
        /// configuration dialog is cancelled, ShowPaperSizesDialog restores it.
        /// </summary>
        private PaperSourceViewModel oldPaperSourceVM;

        #endregion

        public MainWindow(MainWindowViewModel mainWindowVM, ApplicationController appController)
        {
            m_mainWindowVM = mainWindowVM;
            m_appController = appController;
            m_ewsPages = null;
            // Must run before paperListCB is used below, because InitializeComponent is what
            // assigns the named XAML elements.
            InitializeComponent();

            CalculateDefaultWindowSize();
            // Each trigger raised by the view model opens, closes or acts on a window here;
            // without these subscriptions the view model's requests would have no effect.
            this.m_mainWindowVM.ShowPaperSizesDialogTrigger += ShowPrintSizesDialog;
            this.m_mainWindowVM.ShowPrintersWizardTrigger += ShowPrintersWizard;
            this.m_mainWindowVM.ShowProgressDialogTrigger += ShowProgressRenderWindow;
            this.m_mainWindowVM.CloseProgressDialogTrigger += CloseProgressRenderWindow;
            this.m_mainWindowVM.ShowPaperSizesWizardTrigger += ShowPaperSizesDialog;
            this.m_mainWindowVM.ShowCheckIsAlivePrinterProgressTrigger += ShowCheckIsAlivePrinterProgress;
            this.m_mainWindowVM.CloseCheckIsAlivePrinterProgressTrigger += CloseCheckIsAlivePrinterProgress;
            this.m_mainWindowVM.EWSPagesDialogTrigger += ShowEWSPagesDialog;
            this.m_mainWindowVM.BringWindowToFront += BringWindowToFront;
            this.m_mainWindowVM.NotifyUser += NotifyUser;
                       
            paperListCB.SelectionChanged += paperListCB_SelectionChanged;
        }

        private void NotifyUser(object sender, EventArgs e)
        {
            // Flashes this window, for example in the taskbar, without moving focus to it.
            FlashWindow.Flash(this);
        }

        private void BringWindowToFront(object sender, EventArgs e)
        {
            // Restoring the state first lets a minimized window come back before Activate brings
            // it to the foreground.
            WindowState = WindowState.Normal;
            Activate();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The pages window is shown without an Owner here, so it does not close with this one;
            // it is closed explicitly instead.
            if (null != m_ewsPages)
            {
                m_ewsPages.Close();
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Reuses the open pages window when there is one and only navigates it; a new window is
        /// created, hooked to Closed and shown non-modally only on the first call.
        /// </summary>
        void ShowEWSPagesDialog(object sender, EWSPagesDialogEventArgs e)
        {
            bool create = false;
            if (m_ewsPages == null)
            {
                m_ewsPages = new EWSPages();
                m_ewsPages.Closed += new EventHandler(m_ewsPages_Closed);
                create = true;
            }
            
            // The Uri constructor throws on a string that is not a valid absolute URI, so a bad
            // URLToOpen stops the handler before anything is shown.
            Uri u = new Uri(e.URLToOpen);
            m_ewsPages.m_webBrowserEWSPages.Navigate(u);

            // Show is called only for a new window; an existing one is already visible and just
            // gets the new address.
            if (create)
            {
                m_ewsPages.Show();
            }
        }

        void m_ewsPages_Closed(object sender, EventArgs e)
        {
            m_ewsPages = null;
        }
        
        /// <summary>
        /// Dims the whole main window while a modal dialog is on top. The radius-2 blur softens it,
        /// and the mask brush's 0.5 opacity draws the window at about half opacity. Pair each call
        /// with DeleteBlurEffect after ShowDialog returns.
        /// </summary>
        void CreateBlurEffect()
        {
            BlurEffect blurEffect = new BlurEffect();
            blurEffect.Radius = 2;
            Brush blurBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(169, 169, 169));  // DarkGray            
            blurBrush.Opacity = 0.5;
            OpacityMask = blurBrush;            
            Effect = blurEffect;
        }

        void DeleteBlurEffect()
        {
            Effect = null;
            OpacityMask = null;
        }

        void CalculateDefaultWindowSize()
        {
            // we want to check if we are in a netbook, if so load a smaller size
            this.Width = SystemParameters.PrimaryScreenWidth <= 1024 ? 800 : 1024;
            this.Height = 650;
        }
               

        void ShowCheckIsAlivePrinterProgress(object sender, MainWindowVMEventArgs e)
        {
            // The trigger may come from any thread, so the dialog is built on the UI thread
            // through BeginInvoke. ShowDialog runs a nested message loop, so the close request
            // queued by CloseCheckIsAlivePrinterProgress at the same priority still runs while the
            // dialog is up. A close raised after a show is handled after the dialog exists.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                m_checkisalivePrinter = new RollListProgress();
                m_checkisalivePrinter.DataContext = e.MWVM;
                m_checkisalivePrinter.Owner = this;
                m_checkisalivePrinter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_checkisalivePrinter.ShowDialog();
            }));

        }

        void CloseCheckIsAlivePrinterProgress(object sender, MainWindowVMEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {               
                // Guards the case where a close is requested before any roll-list progress dialog
                // was ever created.
                if (null != m_checkisalivePrinter)
                {
                    m_checkisalivePrinter.Close();                    
                }
            }));
        }

        /// <summary>
        /// Acts only when the view model's ShowPaperSizesWizardFlag is set. It opens the printer
        /// configuration dialog for the current printer. On Apply it reports back through
        /// e.ApplyCurrentPaper; on cancel or close it moves the paper selection away from the
        /// placeholder entry and restores the previous paper.
        /// </summary>
        void ShowPaperSizesDialog(object sender, MainWindowVMEventArgs e)
        {
            if (m_mainWindowVM.ShowPaperSizesWizardFlag)
            {
                CreateBlurEffect();
                CurrentPrinterConfiguration pwd = new CurrentPrinterConfiguration();
                pwd.DataContext = e.MWVM.CurrentPrinter;
                pwd.Owner = this;
                pwd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Null or false both count as cancel; only an explicit true result applies the
                // configuration.
                bool? rev = pwd.ShowDialog();
                DeleteBlurEffect();

                //when the user Apply the configuration, we want to call another command that re-calc the container Size
                if (rev != null && rev == true)
                {
                    e.ApplyCurrentPaper = true;
                }
                else //the user cancel configuration, deselect the current paper list item
                {
                    PaperSourceViewModel paper = paperListCB.SelectedItem as PaperSourceViewModel;

                    // The placeholder roll of type None (specify the printer configuration) is the
                    // entry that opens this dialog.
                    // Leaving it selected after a cancel would reopen the dialog on the next
                    // selection change, so the selection moves to the first entry or is cleared.
                    if (paper.MediaSourceType == EMediaSourceType.None)
                    {
                        // With more than one entry the first one is selected; when the placeholder
                        // is the only entry, the current paper is cleared instead. Example: with
                        // three entries the index becomes 0; with one entry CurrentPaper becomes
                        // null.
                        if (paperListCB.Items.Count > 1)
                            paperListCB.SelectedIndex = 0;
                        else
                            e.MWVM.CurrentPrinter.CurrentPaper = null;
                    }

                    //revert to last selected paper
                    if (oldPaperSourceVM != null)
                        e.MWVM.CurrentPrinter.CurrentPaper = oldPaperSourceVM;
                }
            }
        }

        /// <summary>
        /// Selecting the placeholder entry, of media source type None, runs MoreRollSizesCommand
        /// for the current printer. Any other entry is left to the bindings.
        /// </summary>
        private void paperListCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isChangingRoll)
            {
                if (paperListCB.SelectedItem != null)
                {
                    PaperSourceViewModel paper = paperListCB.SelectedItem as PaperSourceViewModel;

                    if (paper.MediaSourceType == EMediaSourceType.None)
                    {
                        // While the flag is set, any selection change raised during the command is
                        // ignored, so a selection change made inside it cannot re-enter this
                        // handler and start the command again.
                        isChangingRoll = true;
                        m_mainWindowVM.MoreRollSizesCommand.Execute(m_mainWindowVM.CurrentPrinter);
                        isChangingRoll = false;

                        // Remembered only when a paper is current after the command, so a null
                        // result keeps the earlier value for the next cancel.
                        if (m_mainWindowVM.CurrentPrinter.CurrentPaper != null)
                            oldPaperSourceVM = m_mainWindowVM.CurrentPrinter.CurrentPaper;
                    }
                }
            }
        }

        void ShowProgressRenderWindow(object sender, ShowProgressRenderEventArgs e)
        {
            // Not marshalled through the Dispatcher like the roll-list progress; setting Owner to
            // this window from another thread would throw, and ShowDialog blocks here until the
            // window is closed.
            m_progressRenderWindow = new ProgressRender();
            m_progressRenderWindow.DataContext = e.ProgressRenderVW;
            m_progressRenderWindow.Owner = this;
            m_progressRenderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_progressRenderWindow.ShowDialog();
        }

        void CloseProgressRenderWindow(object sender, ShowProgressRenderEventArgs e)
        {
            if (m_progressRenderWindow != null)
            {
                m_progressRenderWindow.Close();
                m_progressRenderWindow = null;
            }

            // Runs even when no progress window was open, so each close trigger resets the tree
            // selection to the last job.
            SelectLastJobPage();
        }

        void ShowPrintersWizard(object sender, DiscoveryWizardEventArgs e)
        {
            // A fixed 525 by 313, non-resizable navigation window starts at Page1 with the
            // navigation bar hidden. Its DataContext is the discovery view model, which the hosted
            // pages inherit.
            win = new NavigationWindow();
            win.ShowInTaskbar = false;
            // The window title is looked up through Constants.getLiteralString by key.
            win.Title = Constants.getLiteralString("litAddPrinter");
            win.Content = new Page1();
            win.Width = 525;
            win.Height = 313;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ResizeMode = ResizeMode.NoResize;
            win.DataContext = e.DiscoveryVM;
            win.Owner = this;
            win.ShowsNavigationUI = false;
            win.ShowDialog();
        }
       
        void ShowPrintSizesDialog(object sender, ShowPaperSizesEventArgs e)
        {
            PaperSizesDialog dlg = new PaperSizesDialog();
            dlg.DataContext = e.PrintSizesVM;
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the About dialog modally with its own new view model; the blur stays on until the
        /// dialog closes.
        /// </summary>
        private void showAbout(object sender, MouseButtonEventArgs e)
        {
            CreateBlurEffect();
            AboutDialog dlg = new AboutDialog();
            dlg.DataContext = new AboutViewModel();
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            DeleteBlurEffect();
        }

        /// <summary>
        /// Filters characters typed into a size box before they reach it; setting e.Handled rejects
        /// the character. tb.Text is still the text before the new character is added. Inch units
        /// allow a decimal number, and other units allow only an integer that fits Int16.
        /// </summary>
        private void printSizeWidth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MainWindowViewModel mwVM = (MainWindowViewModel)DataContext;
            TextBox tb = (TextBox)sender;
            bool appendLimitMessage = false;

            try
            {

                // Parsing with en-US culture throws for any character that is not part of a
                // number, for example "a" or "-" alone. The catch below turns the throw into a
                // rejection; a digit passes.
                if (!e.Text.Equals(".")) // Convert.ToDouble don't accept "." as valid input when it is alone.
                    Convert.ToDouble(e.Text, new System.Globalization.CultureInfo("en-US"));

                //limit the number of . inputs to one
                if ((tb.Text.Contains('.') && e.Text.Contains('.')))
                    appendLimitMessage = true;

                //only allow 3 decimals after any decimal point
                if ((tb.Text.Length > 0))
                {
                    if (mwVM.CurrentUnit.UnitStandard == Unit.Standard.INCH)
                    {
                        var parts = tb.Text.Split('.');
                        if (parts.Length > 2 && parts[1].Length > 3)
                            appendLimitMessage = true;

                        // Parses the current text with en-US culture; text that no longer forms a
                        // number throws and blocks further input.
                        Convert.ToDouble(tb.Text, new System.Globalization.CultureInfo("en-US"));
                    }
                    else
                    {
                        // A point typed in millimetre mode is always rejected.
                        if (e.Text.Contains('.')) appendLimitMessage = true; //no .'s allowed in mm

                        // Int16 ends at 32767, so text such as "40000" throws an overflow that is
                        // caught, and every further character is blocked.
                        Convert.ToInt16(tb.Text); //make sure this is an integer
                    }
                }
            }
            catch (Exception)
            {
                // Both format and overflow errors from the conversions above land here and reject
                // the character.
                appendLimitMessage = true;
            }

            if (appendLimitMessage) //they really shouldn't be able to type this much
                e.Handled = true;

            base.OnPreviewTextInput(e);
        }
        /// <summary>
        /// Accepts files dropped on the job tree. In batch printing mode, each dropped file is
        /// added as a new job and folders are skipped with a single message. Otherwise exactly one
        /// file is allowed, and it replaces every existing job.
        /// </summary>
        private void packageTreeView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // GetData returns null when the drop data cannot be read as a string array; the
                // handler then does nothing.
                string[] droppedFilePaths = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                MessageBoxButton btn = MessageBoxButton.OK;
                MessageBoxImage err = MessageBoxImage.Hand;

                if (droppedFilePaths == null)
                    return;

                if (ConfigViewModel.Instance.BatchPrinting)
                {
                    bool folderDroppedFlag = false;

                    foreach (string droppedFilePath in droppedFilePaths)
                    {
                        if (System.IO.Directory.Exists(droppedFilePath))
                        {
                            folderDroppedFlag = true;
                        }
                        else
                        {
                            AddNewJob(droppedFilePath);
                        }
                    }

                    // One message for the whole drop, however many folders were in it, and only
                    // after the files have been added.
                    if (folderDroppedFlag)
                    {
                        string txt = Constants.getLiteralString("litFoldersNotAllowed");
                        string cptxt = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                        MessageBox.Show(this, txt, cptxt, btn, err);
                    }
                }
                else
                {
                    string cptxt = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");

                    // More than one path is refused with a message before any job is touched, so
                    // the existing jobs stay.
                    if (droppedFilePaths.Length > 1)
                    {
                        string txt = Constants.getLiteralString("litOnlyOneFileAllowed");
                        MessageBox.Show(this, txt, cptxt, btn, err);
                        return;
                    }

                    string droppedFilePath = droppedFilePaths[0];
                    if (System.IO.Directory.Exists(droppedFilePath))
                    {
                        string txt = Constants.getLiteralString("litFoldersNotAllowed");
                        MessageBox.Show(this, txt, cptxt, btn, err);
                    }
                    else
                    {
                        // Deletes the existing jobs before adding the new file.
                        m_mainWindowVM.DeleteAllJobs();
                        AddNewJob(droppedFilePath);
                    }
                }
            }
        }

        private void AddNewJob(string droppedFilePath)
        {
            m_mainWindowVM.AddNewFile(droppedFilePath);
        }

        /// <summary>
        /// Clears the whole selection, then selects the last job in the tree. If that job has
        /// pages, its first page is selected too and, when its node is shown, gets the focus, so
        /// the previews show that job.
        /// </summary>
        private void SelectLastJobPage()
        {
            // Clears IsSelected on each selected job or page view model before the shared list is
            // emptied; other object types in the list are only removed by Clear.
            foreach (object o in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
            {
                if (o is JobViewModel)
                {
                    JobViewModel job = o as JobViewModel;
                    job.IsSelected = false;
                }
                else if (o is CheckablePageViewModel)
                {
                    CheckablePageViewModel page = o as CheckablePageViewModel;
                    page.IsSelected = false;
                }
            }
            m_mainWindowVM.MultiSelectionSettings.SelectedItems.Clear();


            // Looks up the tree by its XAML name; the code below uses it without a null check.
            MultiSelectTreeView treeView = this.FindName("packageTreeView") as MultiSelectTreeView;
            
            // Walks from the last top-level item backwards, and the break below stops at the first
            // container whose header is a job. Example: with items [job A, job B], only job B is
            // selected.
            for (int i = treeView.Items.Count - 1; i >= 0; i--)
            {
                MultiSelectTreeViewItem item = treeView.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;
                if (item.Header is JobViewModel)
                {
                    JobViewModel job = item.Header as JobViewModel;
                    item.IsSelected = true;
                    Keyboard.Focus(item);
                    treeView.LastSelectedItem = item;

                    m_mainWindowVM.MultiSelectionSettings.SelectedItems.Add(job);

                    if (item.HasItems)
                    {
                        // A null container means the job's children have no generated containers
                        // yet, for example while it is collapsed. The else branch then selects the
                        // first child view model directly, without keyboard focus.
                        MultiSelectTreeViewItem page1Item = item.ItemContainerGenerator.ContainerFromIndex(0) as MultiSelectTreeViewItem;
                        if (page1Item != null)
                        {
                            page1Item.IsSelected = true;
                            Keyboard.Focus(page1Item);
                            treeView.LastSelectedItem = page1Item;

                            m_mainWindowVM.MultiSelectionSettings.SelectedItems.Add((CheckablePageViewModel)page1Item.Header);
                        }
                        else
                        {
                            CheckablePageViewModel page1 = item.Items[0] as CheckablePageViewModel;
                            if (page1 != null)
                            {
                                page1.IsSelected = true;
                                m_mainWindowVM.MultiSelectionSettings.SelectedItems.Add(page1);
                            }
                        }
                    }

                    break;
                }
            }

            // Redraws the tree after selection changes made both on containers and straight on
            // view models.
            treeView.RefreshItems();          
        }

        void TreeViewItem_MouseRightButtonDown(object sender, MouseEventArgs e)
        {
            // Moves keyboard focus to the item under a right-click. Marking the event handled
            // stops it from bubbling to parent tree items, which would otherwise take the focus.
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                item.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Space toggles the check mark of the selection in two passes. The first pass collects the
        /// IsChecked values of eligible items, and the second writes one new value to those same
        /// items. Delete moves focus to the first selected job.
        /// </summary>
        void TreeViewItem_KeyDown(object sender, KeyEventArgs e)
        {
            MultiSelectTreeViewItem item = sender as MultiSelectTreeViewItem;
            if (item != null)
            {
                //mark/unmark for print key
                if (e.Key == Key.Space)
                {
                    List<bool?> checkValues = new List<bool?>();

                    //compile whether the selected items are checked known or not
                    foreach (ViewModelBase o in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
                    {
                        if (o is JobViewModel)
                        {
                            JobViewModel job = o as JobViewModel;

                            // A job counts only when it is not IsOnlyForShare and either all its
                            // pages are selected or it has exactly one page. A job with no pages
                            // keeps areAllPagesSelected true and counts as well. Example: a 3-page
                            // job with 2 pages selected is skipped.
                            if (!job.IsOnlyForShare)
                            {
                                bool areAllPagesSelected = true;
                                foreach (PageViewModel page in job.JobPages)
                                {
                                    if (!page.IsSelected)
                                    {
                                        areAllPagesSelected = false;
                                        break;
                                    }
                                }
                                
                                if (areAllPagesSelected || job.JobPages.Count == 1)
                                {
                                    checkValues.Add(job.IsChecked);
                                }
                            }
                        }
                        else if (o is PageViewModel)
                        {
                            PageViewModel page = o as PageViewModel;
                            checkValues.Add(page.IsChecked);
                        }
                    }

                    //calculate the three state of known values
                    
                    bool? state = CollectionUtils.ThreeStateListCheckableCalc(checkValues);

                    //check the known states of each checkValue and make the new state the opposite
                    foreach (ViewModelBase o in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
                    {
                        if (o is JobViewModel)
                        {
                            JobViewModel job = o as JobViewModel;

                            if (!job.IsOnlyForShare)
                            {
                                bool areAllPagesSelected = true;
                                foreach (PageViewModel page in job.JobPages)
                                {
                                    if (!page.IsSelected)
                                    {
                                        areAllPagesSelected = false;
                                        break;
                                    }
                                }

                                if (areAllPagesSelected || job.JobPages.Count == 1)
                                {
                                    // A null combined state checks every eligible item. A definite
                                    // state is flipped: true unchecks all, false checks all.
                                    if (state == null)
                                    {
                                        job.IsChecked = true;
                                    }
                                    else
                                    {
                                        // Inside this branch state is not null, so the ?? fallback
                                        // never applies and the value is simply the negation of
                                        // state.
                                        job.IsChecked = !(state ?? true);
                                    }
                                }
                            }

                        }
                        else if (o is PageViewModel)
                        {
                            PageViewModel page = o as PageViewModel;

                            // Pages follow the same rule as jobs, without the eligibility test.
                            if (state == null)
                            {
                                page.IsChecked = true;
                            }
                            else
                            {
                                page.IsChecked = !(state ?? true);
                            }
                        }
                    }
                }

                //delete the job
                else if (e.Key == Key.Delete)
                {
                    MultiSelectTreeView treeView = item.ParentMultiSelectTreeView as MultiSelectTreeView;
                    if (treeView != null)
                    {
                        // Focuses the first selected top-level job and returns before e.Handled is
                        // set, so the Delete key stays unhandled and keeps routing.
                        for (int i = 0; i < treeView.Items.Count; i++)
                        {
                            MultiSelectTreeViewItem itemPrevious = treeView.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;

                            if (itemPrevious.IsSelected && itemPrevious.Header is JobViewModel)
                            {
                                Keyboard.Focus(itemPrevious);
                                treeView.LastSelectedItem = itemPrevious;
                                
                                return;
                            }
                        }
                    }
                }

                // Marks every other key as handled once it reaches a tree item, including Space
                // after the toggle, so it does not bubble to parent items.
                e.Handled = true;
            }
        }

        private void DeleteJob_CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Delete command's availability follows whether the selection holds deletable
            // jobs.
            e.CanExecute = m_mainWindowVM.MultiSelectionSettings.CanDeleteSelectedJobs();
        }

        /// <summary>
        /// Deletes the selected jobs, then focuses the first top-level job container still
        /// selected. The sender is cast to MultiSelectTreeView, so the command binding is expected
        /// on the tree itself.
        /// </summary>
        private void DeleteJob_ExecutedDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedTreeViewItem();

            MultiSelectTreeView treeView = sender as MultiSelectTreeView;

            for (int i = 0; i < treeView.Items.Count; i++)
            {
                MultiSelectTreeViewItem itemPrevious = treeView.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;

                if (itemPrevious.IsSelected && itemPrevious.Header is JobViewModel)
                {
                    Keyboard.Focus(itemPrevious);
                    treeView.LastSelectedItem = itemPrevious;
                    
                    break;
                }
            }            
        }

        void DeleteSelectedTreeViewItem()
        {
            ICommand command = m_mainWindowVM.MultiSelectionSettings.DeleteSelectedJobsCommand;
            if (command.CanExecute(null))
            {
                // The package tree view model is passed as the command parameter; CanExecute is
                // queried with null.
                command.Execute(m_mainWindowVM.PackageTreeViewModel);
            }
            // Runs whether or not anything was deleted.
            m_mainWindowVM.ReevaluateClippingAndApplytoAll();
        }

        private void btnFileView_Click(object sender, RoutedEventArgs e)
        {
            ShowFilePreview();
        }

        private void DrawnThumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ShowFilePreview();
            }
        }

        /// <summary>
        /// Opens a maximized preview dialog only when the feature is enabled in configuration and
        /// the selection names exactly one job and exactly one page. A single-page job supplies its
        /// own page. Example: a 4-page job plus one of its pages opens that page, but a single-page
        /// job plus its page counts two pages and nothing opens.
        /// </summary>
        void ShowFilePreview()
        {
            if (!ConfigMgr.Instance.ReadBool("/Config/Features/FilePreview/Supported"))
            {
                return;
            }

            int folderCount = 0;
            int pagesCount = 0;
            JobViewModel job = null;
            PageViewModel page = null;

            foreach (ViewModelBase vm in m_mainWindowVM.MultiSelectionSettings.SelectedItems)
            {
                if (vm is JobViewModel) //selecting only job
                {
                    folderCount++;
                    job = vm as JobViewModel;

                    // A multi-page job selected on its own adds no page, so the preview needs one
                    // of its pages selected as well.
                    if (job.JobPages.Count == 1) //with only one page
                    {
                        page = job.JobPages.First();
                        pagesCount++;
                    }
                }
                else if (vm is PageViewModel) //selecting only the first page
                {
                    pagesCount++;
                    page = vm as PageViewModel;

                }
            }

            if (folderCount == 1 && pagesCount == 1 && job != null && page != null)
            {
                if (job.IsFilePreviewSupported)
                {
                    m_mainWindowVM.FilePreviewVM.JobPath = job.Path;
                    m_mainWindowVM.FilePreviewVM.CurrentPageVM = page;
                    // JobPath and CurrentPageVM are set before ResetStatus and before the dialog
                    // is built, so the dialog starts from the chosen job and page.
                    m_mainWindowVM.FilePreviewVM.ResetStatus();

                    FilePreviewDialog dlg = new FilePreviewDialog(m_mainWindowVM.FilePreviewVM);
                    dlg.Owner = this;
                    dlg.WindowState = WindowState.Maximized;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.ShowDialog();

                    // Clears the result left by the closed dialog so the next preview starts
                    // without one.
                    m_mainWindowVM.FilePreviewVM.DialogResult = null;
                }
            }
        }

        /// <summary>
        /// Toggles the expanded state of a settings section in the view model; any value other than
        /// true becomes true. The five handlers below do the same for their own sections.
        /// </summary>
        void GP_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsGPExpanded == true)
                m_mainWindowVM.IsGPExpanded = false;
            else
                m_mainWindowVM.IsGPExpanded = true;
        }

        void AS_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsASExpanded == true)
                m_mainWindowVM.IsASExpanded = false;
            else
                m_mainWindowVM.IsASExpanded = true;
        }

        void PA_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPAExpanded == true)
                m_mainWindowVM.IsPAExpanded = false;
            else
                m_mainWindowVM.IsPAExpanded = true;
        }

        void Pref_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPrefExpanded == true)
                m_mainWindowVM.IsPrefExpanded = false;
            else
                m_mainWindowVM.IsPrefExpanded = true;
        }

        void PI_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPIExpanded == true)
                m_mainWindowVM.IsPIExpanded = false;
            else
                m_mainWindowVM.IsPIExpanded = true;
        }

        void PP_Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_mainWindowVM.IsPPExpanded == true)
                m_mainWindowVM.IsPPExpanded = false;
            else
                m_mainWindowVM.IsPPExpanded = true;
               
        }

        /// <summary>
        /// Deletes the printer the user is pointing at. With the drop-down open, that is the
        /// highlighted entry rather than the selected one; if no entry is highlighted, null is
        /// passed to the command. With the drop-down closed, it is the selected printer.
        /// </summary>
        void DeletePrinter()
        {
            ComboBox cb = this.FindName("PrinterCombo") as ComboBox;
            PrinterViewModel printer = null;

            if (cb.IsDropDownOpen)
            {
                foreach (PrinterViewModel p in cb.Items)
                {
                    // Each container is cast and read without a null check, unlike in
                    // CanDeletePrinter.
                    ComboBoxItem item = (ComboBoxItem)cb.ItemContainerGenerator.ContainerFromItem(p);
                    if (item.IsHighlighted)
                    {
                        printer = p;
                        break;
                    }
                }
            }
            else
            {
                printer = cb.SelectedItem as PrinterViewModel;
            }

            ICommand command = m_mainWindowVM.DeletePrinterCommand;
            command.Execute(printer);
        }

        /// <summary>
        /// Mirrors DeletePrinter's choice of target and answers with its IsErasable. It returns
        /// false when the drop-down is open with nothing highlighted, or closed with nothing
        /// selected.
        /// </summary>
        bool CanDeletePrinter()
        {
            ComboBox cb = this.FindName("PrinterCombo") as ComboBox;

            if (cb.IsDropDownOpen)
            {
                foreach (PrinterViewModel p in cb.Items)
                {
                    ComboBoxItem item = (ComboBoxItem)cb.ItemContainerGenerator.ContainerFromItem(p);
                    // Items with no generated container are skipped, so only visible drop-down
                    // entries can be highlighted.
                    if (item != null && item.IsHighlighted)
                        return p.IsErasable;
                }
            }
            else
            {
                PrinterViewModel printer = cb.SelectedItem as PrinterViewModel;
                if (printer == null) return false;

                return printer.IsErasable;
            }

            return false;
        }

        private void DeletePrinter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeletePrinter();
            e.Handled = true;
        }

        /// <summary>
        /// Marking the query handled stops it from routing further, so this window alone decides
        /// whether the delete printer command is enabled.
        /// </summary>
        private void DeletePrinter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDeletePrinter();
            e.Handled = true;
        }

        void PrinterCombo_KeyDown(object sender, KeyEventArgs e)
        {
            // Gives the Delete key on the printer combo the same effect as the command, under the
            // same IsErasable check.
            if (e.Key == Key.Delete && CanDeletePrinter())
            {
                DeletePrinter();
            }
        }

        /// <summary>
        /// Moves the selection back by one page or job through the view model, then gives keyboard
        /// focus to the newly selected tree item so that further keys act on it.
        /// </summary>
        private void PageOrJobPrevious_Click(object sender, RoutedEventArgs e)
        {
            ICommand command = m_mainWindowVM.MultiSelectionSettings.SelectPreviousPageOrJobCommand;

            command.Execute(null);

            MultiSelectTreeView treeView = this.FindName("packageTreeView") as MultiSelectTreeView;
            FocusSelectedElement(treeView, treeView);

            treeView.RefreshItems();

            e.Handled = true;
        }

        private void PageOrJobNext_Click(object sender, RoutedEventArgs e)
        {
            ICommand command = m_mainWindowVM.MultiSelectionSettings.SelectNextPageOrJobCommand;

            command.Execute(null);

            MultiSelectTreeView treeView = this.FindName("packageTreeView") as MultiSelectTreeView;
            FocusSelectedElement(treeView, treeView);

            treeView.RefreshItems();            

            e.Handled = true;
        }

        /// <summary>
        /// Walks the generated containers of one level and focuses the first selected page, or the
        /// first selected single-page job. A selected multi-page job is searched recursively among
        /// its own children, and the loop then goes on with the next items at this level. Example:
        /// job A with 3 pages selected on page 2 focuses page 2's container.
        /// </summary>
        private void FocusSelectedElement(MultiSelectTreeView treeView, ItemsControl container)
        {
            for (int i = 0; i < container.Items.Count; i++)
            {
                MultiSelectTreeViewItem itemPrevious = container.ItemContainerGenerator.ContainerFromIndex(i) as MultiSelectTreeViewItem;

                if (itemPrevious.IsSelected)
                {
                    if (itemPrevious.Header is JobViewModel)
                    {
                        JobViewModel job = itemPrevious.Header as JobViewModel;
                        if (job.JobPages.Count == 1)
                        {
                            Keyboard.Focus(itemPrevious);
                            treeView.LastSelectedItem = itemPrevious;

                            break;
                        }
                        else
                        {
                            FocusSelectedElement(treeView, itemPrevious);
                        }
                    }
                    else if (itemPrevious.Header is PageViewModel)
                    {
                        Keyboard.Focus(itemPrevious);
                        treeView.LastSelectedItem = itemPrevious;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Selects every item in the tree in one call.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MultiSelectTreeView treeView = this.FindName("packageTreeView") as MultiSelectTreeView;
            treeView.SelectOrUnselectAll(true);
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops this mouse press from bubbling to the elements that contain the panel.
            e.Handled = true;
        }

        private void Label_addFiles(object sender, MouseButtonEventArgs e)
        {
            m_mainWindowVM.AddFileCommand.Execute(null);
        }

        protected void WindowClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maps IWindow ownership onto the WPF Owner; an owner that is not an IWindow reads back as
        /// null, and a value that is not a Window clears the owner.
        /// </summary>
        public IWindow WindowOwner
        {
            get { return Owner as IWindow; }
            set { Owner = value as Window; }
        }

        /// <summary>
        /// Converts between the two startup-location enums member by member. Any unmatched value
        /// maps to CenterOwner in both directions.
        /// </summary>
        public WindowStartupLoc WindowStartupLoc
        {
            get
            {
                switch (WindowStartupLocation)
                {
                    case WindowStartupLocation.Manual:
                        return WindowStartupLoc.Manual;
                    case WindowStartupLocation.CenterOwner:
                        return WindowStartupLoc.CenterOwner;
                    case WindowStartupLocation.CenterScreen:
                        return WindowStartupLoc.CenterScreen;
                    default:
                        return WindowStartupLoc.CenterOwner;
                }
            }
            set
            {
                WindowStartupLoc val = value;
                switch (val)
                {
                    case WindowStartupLoc.Manual:
                        this.WindowStartupLocation = WindowStartupLocation.Manual;
                        break;
                    case WindowStartupLoc.CenterOwner:
                        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        break;
                    case WindowStartupLoc.CenterScreen:
                        this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        break;
                    default:
                        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        break;
                }
            }
        }

        /// <summary>
        /// The explicit IWindow members forward to the window's own DataContext, Top, Left,
        /// ShowDialog and Close.
        /// </summary>
        object IWindow.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        double IWindow.Top
        {
            get
            {
                return this.Top;
            }
            set
            {
                this.Top = value;
            }
        }

        double IWindow.Left
        {
            get
            {
                return this.Left;
            }
            set
            {
                this.Left = value;
            }
        }

        /// <summary>
        /// Blocks until the window closes and returns its dialog result.
        /// </summary>
        Nullable<bool> IWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IWindow.Close()
        {
            this.Close();
        }
    }
}
