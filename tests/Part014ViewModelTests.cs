/*
 * Runs the view models against a real model. Start installs DispatcherContext as the test thread's
 * synchronization context, builds the model through Part014Tests.Start, joins MainWindowViewModel
 * and ApplicationController in its callback, and then pumps until the first alive check is done.
 * Work that other threads post comes back to the test thread only while PumpUntil pushes
 * dispatcher frames, so every wait on view-model state goes through it. Small nested classes
 * implement the dialog, window, firmware, internet, contacts and shutdown interfaces and record
 * what the view models ask of them. Tests that need the cloud start an UploaderHost and reach the
 * uploader's service in this process through UploaderChannel.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;
using SolvoDex.Controllers;
using SolvoDex.Model;
using SolvoDex.Model.Contacts.ContactsUtils;
using SolvoDex.Model.FirmwareUpgrade;
using SolvoDex.Services;
using SolvoDex.ViewModel;
using SolvoDex.ViewModel.Contacts;
using SolvoDex.ViewModel.Firmware;
using Xunit;

/// <summary>
/// The print app's view models (SolvoDexMVVM) as 011's App joins them to the model that
/// StartupModel makes, on the imaging-engine stand-in (the printers of Part014Tests). The view
/// models that touch no PresentationCore/PresentationFramework type run here; the job tree's
/// model events reach it through the dispatcher, which the tests pump.
/// </summary>
public class Part014ViewModelTests
{
    /// <summary>
    /// The model with the main window's view model and the application controller, joined as
    /// 011's App joins them; as in the program, background workers end on the dispatcher.
    /// </summary>
    internal static MainWindowViewModel Start(out ApplicationController controller, out StartupModel model)
    {
        // Installed before the model exists, so anything that captures the current context posts
        // to this thread's dispatcher, and nothing posted runs until the test pumps.
        SynchronizationContext.SetSynchronizationContext(new DispatcherContext(Dispatcher.CurrentDispatcher));
        // Locals, because C# does not let a lambda capture out parameters; they are copied out
        // once the callback has run.
        MainWindowViewModel mainWindowVM = null;
        ApplicationController applicationController = null;
        bool aliveChecked = false;
        model = Part014Tests.Start(m =>
        {
            mainWindowVM = new MainWindowViewModel(m.packageRepository, m.paperRepository, m.m_hpip, m.serverConnection, m.appSettings,
                                                   m.m_printerRepository, m.saveCopy, m.metric, m.userAgent, null);
            // Built over the first package's job repository, and set on both the model and the
            // main window's view model before the engine starts.
            applicationController = new ApplicationController(m.packageRepository.Packages[0].JobRepository, m.m_hpip, m.serverConnection, mainWindowVM, null);
            m.m_applicationController = applicationController;
            mainWindowVM.SetApplicationController(applicationController);
            // Set when the view model closes the alive-check progress, which can only happen while
            // the dispatcher is pumped.
            mainWindowVM.CloseCheckIsAlivePrinterProgressTrigger += (sender, e) => aliveChecked = true;
        });
        // The printer chosen at the start is asked whether it answers, as the window shows.
        PumpUntil(() => aliveChecked);
        controller = applicationController;
        return mainWindowVM;
    }

    /// <summary>
    /// Posts to the dispatcher, as WPF's DispatcherSynchronizationContext does (Mono's is not
    /// implemented).
    /// </summary>
    internal class DispatcherContext : SynchronizationContext
    {
        /// <summary>
        /// The dispatcher given at construction, the one all posts are queued on.
        /// </summary>
        readonly Dispatcher m_dispatcher;

        public DispatcherContext(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            // Queued at Normal priority, and Post returns at once; the callback runs only when
            // that dispatcher works through its queue. Send is not overridden, so it runs the
            // callback on the calling thread, as the base class does.
            m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => callback(state)));
        }

        public override SynchronizationContext CreateCopy()
        {
            // The context holds nothing but the dispatcher, so every copy can be this same
            // instance.
            return this;
        }
    }

    /// <summary>
    /// Runs the dispatcher's queued work until the condition holds.
    /// </summary>
    internal static void PumpUntil(Func<bool> condition)
    {
        // A wall-clock deadline of 15 s. The condition is tested before each pump, so one that
        // already holds returns without pumping.
        DateTime until = DateTime.Now.AddSeconds(15);
        while (!condition())
        {
            Assert.True(DateTime.Now < until, "timed out");
            var frame = new DispatcherFrame();
            // The frame is ended by a Background-priority item, which is lower than Normal, so
            // items already queued at Normal run before PushFrame returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
            // The pause gives the engine's and the uploader's threads time between pumps.
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// A fresh plan.pdf with the given page count in its own folder, wrapped as an InputFile scaled
    /// as the file specifies.
    /// </summary>
    static InputFile Pdf(int pages)
    {
        string file = Part014Tests.Pdf(Part014Tests.NewFolder(), pages);
        return new InputFile(file, Path.GetFileName(file), false, InputFile.ScaleMode.AsSpecifiedByFile);
    }

    /// <summary>
    /// The add-file dialog, with the files the user chose.
    /// </summary>
    class AddFileDialog : IAddFileDialogService
    {
        public string[] Files;
        /// <summary>
        /// Show always reports OK, so the command goes on to read the chosen names.
        /// </summary>
        public bool? Show(bool bMultiSelect, string defaultFileName, string defaultExtension, string filter) { return true; }
        public string[] GetFileNames() { return Files; }
    }

    [Fact]
    public void JobTree_TwoFilesGiveJobsAndPagesWithThreeStateChecks()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        Assert.True(controller.AddNewFile(Pdf(2)));
        // A path that does not exist is refused and adds no job.
        Assert.False(controller.AddNewFile(new InputFile("/none/plan.pdf", "plan.pdf", false, InputFile.ScaleMode.AsSpecifiedByFile)));
        // The second through the add-file dialog: the render progress is shown (a modal window,
        // which runs the dispatcher) and closed from within it, on this thread.
        int thread = Thread.CurrentThread.ManagedThreadId, closedOn = 0;
        bool shown = false;
        // The shown handler pumps until the close has been seen, blocking its caller as a modal
        // dialog does; the close is then raised from a pumped item on this thread.
        mainWindowVM.ShowProgressDialogTrigger += (sender, e) => { shown = true; PumpUntil(() => closedOn != 0); };
        // -1 marks a close raised before any show, which fails the thread check below.
        mainWindowVM.CloseProgressDialogTrigger += (sender, e) => closedOn = shown ? Thread.CurrentThread.ManagedThreadId : -1;
        // Registered with the service locator, from which AddFileCommand takes the dialog.
        ServiceLocator.Instance.AddService<IAddFileDialogService>(new AddFileDialog { Files = new[] { Pdf(1).FileName } });
        mainWindowVM.AddFileCommand.Execute(null);
        Assert.Equal(thread, closedOn);
        PackageViewModel package = mainWindowVM.PackageTreeViewModel.Packages[0];
        // Waits for both the analysis and for every page to be a CheckablePageViewModel, whose
        // checks the rest of the test uses.
        PumpUntil(() => package.Jobs.Count == 2 && package.Jobs.All(job => job.Job.State is JobStateReady && job.JobPages.All(page => page is CheckablePageViewModel)));
        JobViewModel first = package.Jobs[0], second = package.Jobs[1];
        Assert.Equal(new[] { 1, 2 }, first.JobPages.Select(page => page.PageNumber));
        Assert.Single(second.JobPages);

        // The pages come checked, as their jobs are.
        Assert.True(first.JobPages.Concat(second.JobPages).All(page => page.IsChecked));
        Assert.True(package.AreAllJobsChecked);
        package.AreAllJobsChecked = false;
        // Clearing the package's check clears every page of both jobs.
        Assert.False(first.JobPages.Concat(second.JobPages).Any(page => page.IsChecked));
        package.AreAllJobsChecked = true;
        first.JobPages[1].IsChecked = false;
        // One page unchecked out of two puts its job and the package in the third, null state;
        // checking it again brings true back up the tree.
        Assert.Null(first.IsChecked);
        Assert.Null(package.AreAllJobsChecked);
        first.JobPages[1].IsChecked = true;
        Assert.True(first.IsChecked);
        Assert.True(package.AreAllJobsChecked);

        // The selection starts with the first job and its first page. Next moves to the second
        // page, then past the job's last page to the next job, and previous goes back to the first
        // job.
        var selection = mainWindowVM.MultiSelectionSettings;
        selection.SelectedItems.Add(first);
        selection.SelectedItems.Add(first.JobPages[0]);
        first.JobPages[0].IsSelected = true;
        selection.SelectNextPageOrJobCommand.Execute(null);
        Assert.True(first.JobPages[1].IsSelected);
        Assert.False(first.JobPages[0].IsSelected);
        selection.SelectNextPageOrJobCommand.Execute(null);
        Assert.True(second.IsSelected);
        selection.SelectPreviousPageOrJobCommand.Execute(null);
        Assert.True(first.IsSelected);
        // With this selection the delete command is unavailable; the deletes below go through the
        // tree and the main window instead.
        Assert.False(selection.CanDeleteSelectedJobs());

        // Deleting the selected jobs (after the user confirms) removes each from the tree.
        mainWindowVM.PackageTreeViewModel.RemoveJob(second);
        PumpUntil(() => package.Jobs.Count == 1);
        Assert.Same(first, package.Jobs.Single());
        mainWindowVM.DeleteAllJobs();
        PumpUntil(() => package.Jobs.Count == 0);
        // DeleteAllJobs empties the model's package as well as the tree.
        Assert.Empty(model.packageRepository.Packages[0].Jobs);
    }

    /// <summary>
    /// The current printer once its paper list is read.
    /// </summary>
    static PrinterViewModel PaperListRead(MainWindowViewModel mainWindowVM)
    {
        PrinterViewModel printer = mainWindowVM.CurrentPrinter;
        // The paper list, the current paper and the configuration arrive in the background; the
        // printer is ready once all three have arrived.
        PumpUntil(() => printer.PaperList != null && printer.CurrentPaper != null && !printer.RetrievingConfiguration);
        return printer;
    }

    /// <summary>
    /// Two files added and analysed; their pages come checked.
    /// </summary>
    static PackageViewModel TwoJobs(MainWindowViewModel mainWindowVM, ApplicationController controller)
    {
        controller.AddNewFile(Pdf(2));
        controller.AddNewFile(Pdf(1));
        PackageViewModel package = mainWindowVM.PackageTreeViewModel.Packages[0];
        // The same wait as in the job-tree test: both jobs analysed and their pages checkable.
        PumpUntil(() => package.Jobs.Count == 2 && package.Jobs.All(job => job.Job.State is JobStateReady && job.JobPages.All(page => page is CheckablePageViewModel)));
        return package;
    }

    [Fact]
    public void Settings_AreAppliedToSeveralSelectedPagesAndJobs()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        PrinterViewModel plotter = PaperListRead(mainWindowVM);
        Assert.Equal("36 inch roll", plotter.CurrentPaper.SizeName);
        PackageViewModel package = TwoJobs(mainWindowVM, controller);
        PageViewModel[] pages = package.Jobs.SelectMany(job => job.JobPages).ToArray();
        // New pages take the printer's current paper as their paper source, the very same object.
        Assert.All(pages, page => Assert.Same(plotter.CurrentPaper, page.PageSettings.PaperSource));

        var selection = mainWindowVM.MultiSelectionSettings;
        selection.SelectedItems.Add(package.Jobs[0]);
        selection.SelectedItems.Add(pages[0]);
        selection.SelectedItems.Add(pages[1]);
        selection.SelectedItems.Add(package.Jobs[1]);
        // A value set on the selection is applied to every selected job and page.
        selection.PrintSize = new PrintSize("", Paper.PaperStandard.SETTINGS, 0, 0, PrintSize.EType.FIT_TO_ROLL);
        selection.Autorotation = false;
        // Fitted to the 36 inch roll less its margins (5 mm each side), upright.
        Assert.All(pages, page => Assert.Equal(904.4, page.PageSettings.PrintSize.SizeMM.Width, 1));
        // An A4 page fitted 904.4 mm wide comes out about 904.4 × 297 / 210 ≈ 1279 mm long, hence
        // more than 1200.
        Assert.All(pages, page => Assert.True(page.PageSettings.PrintSize.SizeMM.Height > 1200));
        // Rotated onto the roll, the page's long side runs across it.
        selection.Autorotation = true;
        Assert.All(pages, page => Assert.Equal(90, page.PageSettings.Rotation));
        // The turn by 90 degrees swaps the sides, so the fitted 904.4 mm becomes the height.
        Assert.All(pages, page => Assert.Equal(904.4, page.PageSettings.PrintSize.SizeMM.Height, 1));

        selection.Collate = true;
        selection.IsReverseOrder = true;
        // Collate and reverse order are job settings, so they reach every selected job.
        Assert.All(package.Jobs, job => Assert.True(job.Job.JobSettings.Collate));
        Assert.All(package.Jobs, job => Assert.True(job.Job.JobSettings.IsReverseOrderFromUI));
        package.Jobs[0].JobSettings.OutputBinFromUI = SolvoDex.ViewModel.OutputBinType.Basket;
        // The view model's output bin value maps onto the model's enum of the same name.
        Assert.Equal(SolvoDex.Model.OutputBinType.Basket, package.Jobs[0].Job.JobSettings.OutputBinFromUI);
        package.Jobs[1].Job.JobSettings.MediaSource = EMediaSourceType.Roll2;
        // A change made on the model's job settings shows in the view model too, as the view
        // model's Roll2.
        Assert.Equal(MediaSourceType.Roll2, package.Jobs[1].JobSettings.MediaSource);
    }

    [Fact]
    public void Printers_ListPaperSourcesStackerEraseConfigurationAndCustomSizes()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        Assert.IsType<PrinterViewModel>(mainWindowVM.PrinterList[0]);
        Assert.IsType<PrinterSmallFormatViewModel>(mainWindowVM.PrinterList[1]);
        // After the engine's two printers comes the save-to-file entry.
        Assert.IsType<SaveToFilePrinterViewModel>(mainWindowVM.PrinterList[2]);
        PrinterViewModel plotter = PaperListRead(mainWindowVM);
        // The loaded rolls (the photo roll is loaded but not ready, and too wide), Automatic with
        // the roll in use, and manual feed with its sheets, the A4 loaded.
        Assert.Equal(new[] { "36 inch roll", "25 inch roll", "36 inch roll", "" }, plotter.PaperList.Select(paper => paper.SizeName));
        // The photo roll is both out of paper and unsupported in width.
        Assert.True(plotter.PaperList[1].IsOutOfPaper && plotter.PaperList[1].IsWidthNotSupported);
        Assert.Equal(EMediaSourceType.ManualFeed, plotter.PaperList[3].MediaSourceType);
        Assert.Equal("A4", Assert.Single(plotter.ManualFeedList).SizeName);
        // The loaded manual-feed paper is the A4 sheet from the engine file.
        Assert.Equal("A4", plotter.LoadedPaper.SizeName);
        // The small-format printer's list names its sizes with their standard, as in ISO A4.
        Assert.Contains("ISO A4", mainWindowVM.PrinterList[1].PaperList.Select(paper => paper.SizeName));
        Assert.False(plotter.IsStackerReady);
        PumpUntil(() => !plotter.RetrievingStackerState);
        // The stacker state is read in the background: it is not ready until the read ends, and
        // then it reads full.
        Assert.True(plotter.IsStackerFull);

        var configuration = new CurrentPrinterConfigurationViewModel(plotter.Printer, mainWindowVM);
        // For this printer the configuration view model lists only the sheet source and no rolls.
        Assert.Equal("A4", Assert.Single(configuration.SheetPaperSources).SizeName);
        Assert.Empty(configuration.RollPaperSources);

        // The first printer cannot be deleted. The user-added small-format one can, and its
        // removal is written to the engine file.
        Assert.False(mainWindowVM.DeletePrinterCommand.CanExecute(plotter));
        mainWindowVM.DeletePrinterCommand.Execute(mainWindowVM.PrinterList[1]);
        Assert.DoesNotContain("Office", mainWindowVM.PrinterList.Select(printer => printer.FriendlyName));
        Assert.DoesNotContain("Office", File.ReadAllText(HPIP.Engine.FileName));

        var sizes = new PrintSizesViewModel(model.paperRepository, mainWindowVM.PrintSizes);
        model.paperRepository.SaveCustomPaper(new Paper("Poster", Paper.PaperStandard.CUSTOM, 254, 508));
        // Saving a custom paper in the repository makes it the view model's current size.
        Assert.Equal("Poster", sizes.CurrentPrintSize.Name);
        Assert.Equal(254, sizes.DetailsPrintSizeX, 3);
        sizes.CurrentUnit = sizes.Units[1];
        // 254 × 508 mm in the second unit, inches: 254 / 25.4 = 10 and 508 / 25.4 = 20.
        Assert.Equal(10, sizes.DetailsPrintSizeX, 3);
        Assert.Equal(20, sizes.DetailsPrintSizeY, 3);
        // The delete command removes the current custom size from both the repository and the view
        // model's list.
        sizes.DeleteCustomPrintSizeCommand.Execute(null);
        Assert.Empty(model.paperRepository.CustomPapers);
        Assert.DoesNotContain("Poster", sizes.PrintSizes.Select(size => size.Name));
        // The print sizes: by the file, fitted to the plotter's roll (across, along), the sizes
        // that fit it; with no roll (save to file) there is no fit to roll.
        Assert.Equal(new[] { PrintSize.EType.BASE, PrintSize.EType.FIT_TO_ROLL_H, PrintSize.EType.FIT_TO_ROLL_V, PrintSize.EType.REAL },
                     mainWindowVM.PrintSizes.Take(4).Select(size => size.Type).ToArray());
        // The last entry is the save-to-file printer, which has no roll.
        mainWindowVM.CurrentPrinter = mainWindowVM.PrinterList.Last();
        Assert.Equal(PrintSize.EType.BASE, Assert.Single(mainWindowVM.PrintSizes, size => size.Standard == Paper.PaperStandard.SETTINGS).Type);
        mainWindowVM.CurrentPrinter = plotter;
        Assert.Equal(PrintSize.EType.FIT_TO_ROLL_H, mainWindowVM.PrintSizes[1].Type);
        // The preferences: JIS sizes are listed once shown, and kept in the settings.
        Assert.DoesNotContain("JIS B4", mainWindowVM.PrintSizes.Select(size => size.Name));
        // Setting ShowJIS on the main view model refreshes its size list and writes the setting to
        // the file, where a new ApplicationSettings reads it.
        mainWindowVM.ShowJIS = true;
        Assert.Contains("JIS B4", mainWindowVM.PrintSizes.Select(size => size.Name));
        Assert.True(new ApplicationSettings(Path.Combine(model.hPrintAppDataDir, SolvoDex.Constants.SettingsFile), null).ShowJIS);
    }

    /// <summary>
    /// Runs a search of the discovery wizard and waits for its result.
    /// </summary>
    static void Search(DiscoveryViewModel discovery, bool byAddress, bool byHost)
    {
        // The three search modes are exclusive: with neither flag set the search is a general one.
        discovery.IPAddressSearch = byAddress;
        discovery.HostSearch = byHost;
        discovery.GeneralSearch = !byAddress && !byHost;
        // Cleared so that a printer left from the previous search cannot satisfy the wait.
        discovery.CurrentDiscoveredPrinter = null;
        bool completed = false;
        // Only a change that reports DiscoveryCompleted as true sets the flag.
        System.ComponentModel.PropertyChangedEventHandler handler = (sender, e) => completed |= e.PropertyName == "DiscoveryCompleted" && discovery.DiscoveryCompleted;
        discovery.PropertyChanged += handler;
        discovery.StartDiscoveryCommand.Execute(null);
        // When printers are found, the wait also covers the choice of the current one.
        PumpUntil(() => completed && (!discovery.PrintersFound || discovery.CurrentDiscoveredPrinter != null));
        // Removed so that the next search's handler alone decides its wait.
        discovery.PropertyChanged -= handler;
    }

    [Fact]
    public void Discovery_SearchesByAddressHostAndAllThenAddsThePrinterUnderTheNameGiven()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        // The handler drives the whole wizard, and the added printer is read from the list
        // straight after Execute.
        mainWindowVM.ShowPrintersWizardTrigger += (sender, e) =>
        {
            DiscoveryViewModel discovery = e.DiscoveryVM;
            // The address is given with spaces around it; the search finds nothing and leaves the
            // list empty.
            discovery.IPAddress = " 127.0.0.8 ";
            Search(discovery, true, false);
            Assert.False(discovery.PrintersFound);
            Assert.Empty(discovery.DiscoveredPrinters);
            discovery.IPAddress = "127.0.0.9";
            Search(discovery, true, false);
            Assert.Equal("127.0.0.9", discovery.CurrentDiscoveredPrinter.IPAddress);
            discovery.Hostname = "dj-z.example";
            Search(discovery, false, true);
            Assert.Equal("SN-9", discovery.CurrentDiscoveredPrinter.Printer.SerialNumber);
            Search(discovery, false, false);
            Assert.Equal("DesignJet Z", Assert.Single(discovery.DiscoveredPrinters).FriendlyName);

            discovery.CurrentDiscoveredPrinter.FriendlyName = "Plotter";
            // A name already used by a printer is reported as existing, and a new one is not.
            Assert.True(discovery.PrinterFriendlyNameExists());
            discovery.CurrentDiscoveredPrinter.FriendlyName = "Site plotter";
            Assert.False(discovery.PrinterFriendlyNameExists());
            discovery.AddPrintersCommand.Execute(null);
            // The device is added as a small-format printer.
            Assert.Single(discovery.SmallFormatPrintersAdded);
        };
        mainWindowVM.AddPrinterCommand.Execute(null);
        PrinterViewModel added = mainWindowVM.PrinterList.Single(printer => printer.FriendlyName == "Site plotter");
        // The added printer keeps the device's serial number and model name under the name given
        // in the wizard.
        Assert.Equal("SN-9", added.SerialNumber);
        Assert.Equal("DesignJet Z", added.ModelName);
        // Kept among the user's printers for the next start.
        Assert.Contains("Site plotter", File.ReadAllText(HPIP.Engine.FileName));
    }

    /// <summary>
    /// The uploader program's service, which the print app reaches through its IProxy channel,
    /// called in this process.
    /// </summary>
    class UploaderChannel : EldaRel.UploaderService, IProxy
    {
    }

    /// <summary>
    /// The windows the login view model asks for, as the program shows them.
    /// </summary>
    class Windows : IWindowController
    {
        /// <summary>
        /// Record which activation outcome the login view model asked to show.
        /// </summary>
        public bool ActivationSent, ActivationFailed;
        public event EventHandler PreviewCancelled;
        public void ShowZoomAndPanWindow(PageViewModel selectedPage) { }
        public void ShowLoginDialog(LoginViewModel loginViewModel) { }
        public void ShowHelpWindow() { }
        public void ShowWarningListWindow(System.Collections.Generic.List<string> literalIds) { }
        public void ShowEmailActivationSucess() { ActivationSent = true; }
        public void ShowEmailActivationFailed() { ActivationFailed = true; }
    }

    [Fact]
    public void Login_SignsInThroughTheServerConnectionShowingWrongPasswordAndUnverifiedAccount()
    {
        using (new UploaderHost())
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext(Dispatcher.CurrentDispatcher));
            // A connection of its own over the in-process service, not the model's connection.
            var connection = new ServerConnection(new UploaderChannel());
            var windows = new Windows();
            // A model is built here only for its user agent.
            var login = new LoginViewModel(connection, Part014Tests.Start().userAgent, windows);
            bool closed = false;
            login.CanCloseLoginDialog += (sender, e) => closed = true;

            login.Username = "ann@example.com";
            login.Password = "wrong";
            login.LoginCommand.Execute(null);
            Assert.True(login.FailedLogin);
            Assert.False(login.IsLogged);
            // A failed login clears the password but keeps the user name.
            Assert.Equal("", login.Password);

            login.Username = "new@example.com";
            login.Password = "pw";
            // The command becomes available again once both fields are filled.
            Assert.True(login.LoginCommand.CanExecute(null));
            login.LoginCommand.Execute(null);
            Assert.True(login.UserNotVerified);
            Assert.False(login.FailedLogin);

            // The cloud sends the unverified user's activation mail again, and the user is told.
            login.ResendActivationEmail.Execute(null);
            PumpUntil(() => windows.ActivationSent || windows.ActivationFailed);
            Assert.True(windows.ActivationSent);

            login.Username = "ann@example.com";
            login.Password = "s3cret";
            login.LoginCommand.Execute(null);
            // A successful login asks for the login dialog to close.
            Assert.True(closed);
            Assert.True(login.IsLogged);
            Assert.False(login.UserNotVerified || login.FailedLogin || login.ConnectionError);
            // Signs the session out before the host is disposed.
            new EldaRel.UploaderService().Account_SignOut();
        }
    }

    [Fact]
    public void Print_QueuesTheCheckedPagesOnTheCurrentPrinter()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        // PrintCommand is disabled at the start, before any jobs exist.
        Assert.False(mainWindowVM.PrintCommand.CanExecute(null));
        PaperListRead(mainWindowVM);
        PackageViewModel package = TwoJobs(mainWindowVM, controller);
        package.Jobs[0].JobPages[1].IsChecked = false;
        package.Jobs[1].IsChecked = false;
        // Only the first job's first page stays checked. The spool folder is cleared so that the
        // count at the end sees only this print.
        string spool = Path.Combine(HPIP.Engine.Folder, "spool", "Plotter");
        if (Directory.Exists(spool))
        {
            Directory.Delete(spool, true);
        }
        // The file preview's Apply crops the page and answers the dialog, whose window is bound
        // to the answer (DialogHelper.DialogResult).
        FilePreviewViewModel preview = mainWindowVM.FilePreviewVM;
        bool? answer = null;
        // Records DialogResult when it changes and keeps the last value for any other property.
        preview.PropertyChanged += (sender, e) => answer = e.PropertyName == "DialogResult" ? preview.DialogResult : answer;
        preview.CurrentPageVM = package.Jobs[0].JobPages[0];
        // Rect takes x 10, y 20, width 100 and height 200. The ticket gets y, x, y + h and x + w:
        // 20, 10, 20 + 200 = 220 and 10 + 100 = 110.
        preview.CropBox = new System.Windows.Rect(10, 20, 100, 200);
        preview.ApplyCropCommand.Execute(null);
        Assert.True(answer);
        Assert.True(mainWindowVM.PrintCommand.CanExecute(null));
        mainWindowVM.PrintCommand.Execute(null);

        string printed = Path.Combine(spool, package.Jobs[0].Job.JobID + "_plan.pdf");
        PumpUntil(() => File.Exists(printed + ".ticket"));
        // One line more than the pages printed, as in the model test, the second line carrying the
        // crop.
        Assert.Equal(2, File.ReadAllLines(printed + ".ticket").Length);
        Assert.Contains("crop=20,10,220,110", File.ReadAllLines(printed + ".ticket")[1]);
        // The unchecked second job is not spooled, so there is a single PDF.
        Assert.Single(Directory.GetFiles(spool, "*.pdf"));
    }

    /// <summary>
    /// The firmware wizard's steps, as its controller (the program's) is asked for them.
    /// </summary>
    class FirmwareSteps : IFirmwareUpgradeController
    {
        /// <summary>
        /// Set by the last command executed; null when the view model ran none.
        /// </summary>
        public string Step;
        /// <summary>
        /// Each getter builds a new RelayCommand, so every command the view model runs is recorded
        /// by its name.
        /// </summary>
        ICommand Go(string step) { return new TorleTec.Utils.RelayCommand(param => Step = step); }
        public ICommand DownloadFirmwareCommand { get { return Go("download"); } }
        public ICommand CancelDownloadCommand { get { return Go("cancel download"); } }
        public ICommand NoConnectionCommand { get { return Go("no connection"); } }
        public ICommand CancelNoConnectionCommand { get { return Go("cancel no connection"); } }
        public ICommand UploadFirmwareCommand { get { return Go("upload"); } }
        public ICommand CancelUploadCommand { get { return Go("cancel upload"); } }
        public ICommand EndCommand { get { return Go("end"); } }
        public bool Error { get; set; }
        public bool FirmwareUpgradeProcessCompletedSuccesfully { get; set; }
        /// <summary>
        /// Always reports the downloading state.
        /// </summary>
        public ControllerState State { get { return ControllerState.DownloadingFirmware; } }
    }

    class Internet : IInternetChecker
    {
        /// <summary>
        /// Settable, so the test can turn the connection on between downloads.
        /// </summary>
        public bool IsConnectedToInternet { get; set; }
    }

    /// <summary>
    /// The download view model hands on to the no-connection step without the internet, shows an
    /// error for a file whose hash does not check, and moves on to the upload once it does. (The
    /// upload view model ends by asking WPF's CommandManager to requery, which is not here: it is
    /// followed through the code.)
    /// </summary>
    [Fact]
    public void FirmwareDownload_DrivesTheWizardThroughTheFirmwareModel()
    {
        SynchronizationContext.SetSynchronizationContext(new DispatcherContext(Dispatcher.CurrentDispatcher));
        // 200 000 bytes of the same i × 7 pattern as in the model test, with its MD5 as uppercase
        // hex.
        byte[] firmware = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        string md5 = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(firmware)).Replace("-", "");
        var http = new System.Net.HttpListener();
        string url = "http://127.0.0.1:" + Part014Tests.FreePort() + "/";
        http.Prefixes.Add(url);
        http.Start();
        // Serve answers one request after another until the listener stops.
        http.BeginGetContext(Serve, new object[] { http, firmware });
        var internet = new Internet();
        Func<string, FirmwareSteps> download = hash =>
        {
            var steps = new FirmwareSteps();
            // A new download and view model for each run, all sharing the one Internet object.
            var viewModel = new FirmwareDownloadViewModel(new FirmwareDownload(new MemoryStream(), new RealWebRequest(new Uri(url + "fw.plt"), "test"), hash), internet);
            viewModel.Controller = steps;
            viewModel.DownloadCommand.Execute(null);
            // Waits for the download to end, whether it succeeded or not.
            PumpUntil(() => !viewModel.IsDownloading);
            return steps;
        };
        // Without the internet the view model moves to the no-connection step, even with the right
        // hash.
        Assert.Equal("no connection", download(md5).Step);
        internet.IsConnectedToInternet = true;
        FirmwareSteps wrong = download("00000000000000000000000000000000");
        Assert.True(wrong.Error);
        // A failed hash check sets Error and runs no step.
        Assert.Null(wrong.Step);
        FirmwareSteps right = download(md5);
        http.Stop();
        Assert.False(right.Error);
        Assert.Equal("upload", right.Step);
    }

    internal static void Serve(IAsyncResult request)
    {
        // The state given to BeginGetContext: the listener and the body to send.
        var state = (object[])request.AsyncState;
        var http = (System.Net.HttpListener)state[0];
        var firmware = (byte[])state[1];
        try
        {
            System.Net.HttpListenerContext context = http.EndGetContext(request);
            // The next request is accepted before this one is answered, so requests keep being
            // served while this response is written.
            http.BeginGetContext(Serve, state);
            context.Response.ContentLength64 = firmware.Length;
            context.Response.OutputStream.Write(firmware, 0, firmware.Length);
            context.Response.Close();
        }
        catch (Exception e) when (e is System.Net.HttpListenerException || e is ObjectDisposedException)
        {
        }
    }

    /// <summary>
    /// The contacts of a CSV file imported through the server connection: each is sent to the
    /// cloud, which adds the new one and renames the one it held. A conflict keeps the contact
    /// held when asked.
    /// </summary>
    [Fact]
    public void ContactsImport_SendsEachContactOfTheFileAndShowsTheOutcome()
    {
        using (var host = new UploaderHost())
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext(Dispatcher.CurrentDispatcher));
            var connection = new ServerConnection(new UploaderChannel());
            // Signed in on the in-process service, since the contacts go to the signed-in account.
            Assert.Equal(ServerConnection.LoginResult.OK, connection.Login("ann@example.com", "s3cret", false));
            var importer = new SolvoDex.Model.Contacts.CSVContactsImporter
            {
                Reader = new StringReader("First,Last,Email\nDan,Lee,dan@example.com\nBob,Roe,bob@example.com\n"),
                HasHeader = true, FirstNameRow = 0, LastNameRow = 1, EmailRow = 2
            };
            Assert.True(importer.Parse());
            // The second row is marked as an update of a contact the cloud holds, and the first as
            // a new contact to add.
            var actions = importer.GetContacts().Select(contact => new ContactImportAction
            {
                Action = contact.Email == "bob@example.com" ? ContactImportAction.ActionEnum.Update : ContactImportAction.ActionEnum.Add,
                Contact = contact
            }).ToList();
            var manager = new ContactsManager { Server = connection };
            var importing = new ImportingContactsViewModel(manager, actions);
            importing.ImportCommand.Execute(null);
            PumpUntil(() => !importing.IsImporting);
            // 2/2 and 100 mean both contacts were sent, with no error shown.
            Assert.Equal("2/2", importing.CompletionString);
            Assert.Equal(100, importing.ImportingProgress);
            Assert.False(importing.ShowError);
            // The cloud's contacts are read over HTTP from the host's service address to confirm
            // both arrived under their display names.
            string contacts = new System.Net.WebClient().DownloadString("http://" + host.ServiceUri + "/heleni/u1/contacts/@all");
            Assert.Contains("<displayName>Dan Lee</displayName><email>dan@example.com</email>", contacts);
            Assert.Contains("<displayName>Bob Roe</displayName><email>bob@example.com</email>", contacts);

            var held = new AppDataWrapperNS.HeleniContactWrapper("1", "Bob", "bob@example.com", "Bob", "");
            // The conflict view model keeps the held contact and records the choice to use it.
            var conflict = new ContactConflictViewModel(new ContactConflict { Importing = actions[1].Contact, Original = held });
            conflict.UseOriginal = true;
            Assert.Same(held, conflict.Original);
            Assert.True(conflict.UseOriginal);
            // Signs out before the host is disposed.
            connection.GetHeleniProxy().Account_SignOut();
        }
    }

    class ContactsManager : IContactsManagerController
    {
        /// <summary>
        /// Only Server is set in the test; the commands stay null.
        /// </summary>
        public ICommand StartCommand { get; set; }
        public ICommand ParseCSVCommand { get; set; }
        public ICommand ReSelectCSVFileCommand { get; set; }
        public ICommand DetectConflictsCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand EndCommand { get; set; }
        public ServerConnection Server { get; set; }
    }

    class Shutdown : IShutdownService
    {
        /// <summary>
        /// Counts the calls made to the shutdown service.
        /// </summary>
        public int Count;
        void IShutdownService.Shutdown() { Count++; }
    }

    [Fact]
    public void CommandLine_TicketPackageFileAndEventLinksAreRunAgainstTheJobs()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Start(out controller, out model);
        int broughtToFront = 0, notified = 0;
        mainWindowVM.BringWindowToFront += (sender, e) => broughtToFront++;
        mainWindowVM.NotifyUser += (sender, e) => notified++;
        var parser = new CommandLineParser(controller, model.serverConnection.GetHeleniProxy());
        JobRepository jobs = model.packageRepository.Packages[0].JobRepository;

        // The AutoCAD plug-in's ticket: its file becomes a job, and the window comes to the front.
        string folder = Part014Tests.NewFolder();
        string pdf = Part014Tests.Pdf(folder, 1);
        string ticket = Path.Combine(folder, "hpip2input.tmp");
        // false here, so unlike in the model test the file is not marked for deletion after
        // printing.
        Assert.True(new SolvoDex.HPIPUtility().GenerateHPIPTicket(folder, new System.Collections.Generic.List<string> { pdf }, "Plotter", false, ticket));
        CommandApplicationBase command = parser.Parse(ticket);
        Assert.IsType<PreviewCommand>(command);
        Assert.Equal("AutoCAD", command.InvokingApplication);
        // The instance name is read from the ticket's target printer.
        Assert.Equal("Plotter", CommandLineParser.GetTargetInstanceName(ticket));
        controller.ProcessCommandLine(command);
        // The single job is the ticket's file, tagged with the ticket's invoking application.
        Assert.Equal(pdf, Assert.Single(jobs.Jobs).Path);
        Assert.Equal("AutoCAD", jobs.Jobs[0].InvokingApplication);
        Assert.Equal(1, broughtToFront);

        // The newer ticket, named by a file:// link, asks for a new printer: the user is told.
        string ticketV = Path.Combine(folder, "ask.tmp");
        File.WriteAllText(ticketV, "<Command action='AskForNewPrinter'><files><file>" + pdf + "</file><display>Site</display></files>"
                                   + "<invoker><Outlook /></invoker></Command>");
        command = parser.Parse(new Uri(ticketV).AbsoluteUri);
        Assert.IsType<AskForNewPrinterCommand>(command);
        controller.ProcessCommandLine(command);
        Assert.Equal("Site", jobs.Jobs[1].JobName);
        // The new-printer request notifies the user once.
        Assert.Equal(1, notified);
        File.WriteAllText(ticketV, File.ReadAllText(ticketV).Replace("AskForNewPrinter", "Upload"));
        // With only the action changed, the same file parses as an upload command.
        Assert.IsType<UploadCommand>(parser.Parse(ticketV));

        // A print package: its jobs are taken out of it.
        var packaged = new System.Collections.Generic.List<HeleniEvent.JobToUpload> { new HeleniEvent.JobToUpload { JobName = "Ground floor", Path = pdf } };
        string package = PackageUtils.CreatePrintPackage(packaged, "Site plan", "Plotter", "ann", PackageUtils.CreateMetadataFileName("Site plan", "<Job />"));
        controller.ProcessCommandLine(parser.Parse(package));
        // The packaged job comes third, after the ticket's job and the new-printer command's job.
        Assert.Equal("Ground floor", jobs.Jobs[2].JobName);

        // An event link of the cloud: the program is started from the web; with no uploader
        // answering, the event's files cannot be listed and no job is added.
        Assert.Equal("ServiceDriver_ePSLibrary", CommandLineParser.GetTargetInstanceName("hpeps://event/print/ev1"));
        // An event link maps to a fixed instance name, whatever event it names.
        command = parser.Parse("hpeps://server/event/print/ev1");
        Assert.IsType<CommandEpsProtocol>(command);
        controller.ProcessCommandLine(command);
        Assert.True(mainWindowVM.IsAppStartedFromWeb);
        // Still three jobs: the event link added none.
        Assert.Equal(3, jobs.Jobs.Count);
        // A file the parser does not handle gives a NullAppCommand.
        Assert.IsType<NullAppCommand>(parser.Parse("plan.doc"));

        var shutdown = new Shutdown();
        // A second controller, given the Shutdown service so that its calls can be counted.
        var application = new ApplicationController(jobs, model.m_hpip, model.serverConnection, mainWindowVM, shutdown);
        int closeRequests = 0;
        application.RequestClose += (sender, e) => closeRequests++;
        // Shutdown raises RequestClose once and calls the shutdown service once.
        application.Shutdown();
        Assert.Equal(1, closeRequests);
        Assert.Equal(1, shutdown.Count);
    }
}
