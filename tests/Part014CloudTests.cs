/*
 * Drives the model's cloud features end to end. Each test builds a StartupModel and signs its
 * ServerConnection in against the uploader program that m_host starts. It then checks sign-in
 * results, the packaged online copy of a printed job, printing on a cloud printer and opening an
 * event link. xUnit makes a new instance for every test, so the constructor starts a fresh
 * uploader program, and Dispose stops the connection's watches and then the host. Print,
 * PrintOnCloud and EventInfo chain the print queue, the coordinator's status events and the web
 * API request, so a test can read back what the cloud stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EldaRel;
using SolvoDex.Controllers;
using SolvoDex.Model;
using SolvoDex.Utils;
using SolvoDex.ViewModel;
using Xunit;

/// <summary>
/// The print app's cloud jobs: its model as StartupModel builds it, whose ServerConnection
/// reaches the uploader program's core (its service at an http address of this machine) through
/// ProxyWrapper; the uploader reaches the cloud stand-in.
/// </summary>
public class Part014CloudTests : IDisposable
{
    /// <summary>
    /// Owned by this instance: started in the constructor and disposed last in Dispose.
    /// </summary>
    readonly UploaderHost m_host = new UploaderHost();
    /// <summary>
    /// Kept so Dispose can reach the connection's watches. It stays null if a test fails before
    /// building its model, and then only the host is disposed.
    /// </summary>
    StartupModel m_model;

    public Part014CloudTests()
    {
        m_host.StartProgram();
    }

    public void Dispose()
    {
        // The watches are shut down only when the connection made them (UserSessionWatch set), and
        // both are shut down before the host is disposed.
        if (m_model != null && m_model.serverConnection.UserSessionWatch != null)
        {
            m_model.serverConnection.UserSessionWatch.ShutDown();
            m_model.serverConnection.CipValueWatch.ShutDown();
        }
        m_host.Dispose();
    }

    /// <summary>
    /// Signs in with the account the uploader accepts and fails the test at once on any other
    /// result. The third argument is false here; the first test passes true, and with true a
    /// successful login makes GetDefaultUsername return the name.
    /// </summary>
    ServerConnection SignedIn(StartupModel model)
    {
        m_model = model;
        model.InitServerConnection();
        Assert.Equal(ServerConnection.LoginResult.OK, model.serverConnection.Login("ann@example.com", "s3cret", false));
        return model.serverConnection;
    }

    [Fact]
    public void SignIn_GivesTheCloudsRefusals_KeepsTheUserNameWhenAsked_SeesTheSignOut()
    {
        m_model = Part014Tests.Start();
        m_model.InitServerConnection();
        ServerConnection connection = m_model.serverConnection;
        int changes = 0;
        // Counted with Interlocked because the event may be raised on the watch's thread while the
        // test reads the count.
        connection.ConnectionChanged += (sender, e) => Interlocked.Increment(ref changes);
        Assert.False(connection.IsLogged);
        Assert.Equal(ServerConnection.LoginResult.INVALID_CREDENTIALS, connection.Login("ann@example.com", "wrong", true));
        Assert.Equal(ServerConnection.LoginResult.NOT_VERIFIED, connection.Login("new@example.com", "pw", true));
        // A login refused as unverified does not store its name as the default, even with the flag
        // set.
        Assert.NotEqual("new@example.com", connection.GetDefaultUsername());
        Assert.Equal(ServerConnection.LoginResult.OK, connection.Login("ann@example.com", "s3cret", true));
        Assert.True(connection.IsLogged);
        Assert.Equal("ann@example.com", connection.Username);
        Assert.Equal("ann@example.com", connection.GetDefaultUsername());
        // Only a lower bound is asserted, so further raises of the event do not fail the test.
        Assert.True(changes >= 3);

        // The uploader signals the session's change on its named event, which the watch waits on.
        int signedIn = changes;
        connection.GetHeleniProxy().Account_SignOut();
        // Sign-out goes through the proxy, not the connection, so IsLogged changes only when the
        // watch sees the uploader's signal; WaitFor polls for that.
        UploaderHost.WaitFor(() => !connection.IsLogged);
        Assert.True(changes > signedIn);
    }

    /// <summary>
    /// Runs the print queue on the printer with the job's pages and waits for its end.
    /// </summary>
    void Print(Job job, IPrinter printer, bool isOnlineCopyNeeded, bool isRemotePrint)
    {
        var manager = new JobManager();
        var done = new ManualResetEvent(false);
        manager.JobCompleted += (sender, e) => done.Set();
        // No third value, then the proxy and user of the signed-in connection, and the package
        // name that the share test looks for in the manifest. After the two flags come false and
        // no folder; the save-to-file run in the model tests sets that pair to true with a folder.
        var data = new JobManager.PrintingJobData(m_model.m_hpip.m_pAppData, printer, null, m_model.serverConnection.GetHeleniProxy(), "Site plan",
                                                  m_model.serverConnection.Username, isOnlineCopyNeeded, isRemotePrint, false, null);
        data.Add(new JobManager.JobsPagesData(job, job.JobPages));
        manager.Queue(data);
        // Completion is reported only through JobCompleted, so the wait of up to 10 s on that
        // event marks the end of the run.
        manager.Run();
        Assert.True(done.WaitOne(10000));
    }

    [Fact]
    public void Share_APrintedJobsOnlineCopyIsPackagedWithItsPagesAndTheUploaderUploadsIt()
    {
        ServerConnection connection = SignedIn(Part014Tests.Start());
        string pdf = Part014Tests.Pdf(Part014Tests.NewFolder(), 2);
        Job job = Part014Tests.Analysed(m_model, pdf);
        bool stored = false;
        // The |= keeps the flag set once any Stored status has arrived, whatever statuses follow.
        m_host.Coordinator.UploadStatusChanged += (sender, e) => stored |= e.UploadStatus == SyveLor.Coordinator.UploadStatus.Stored;
        Print(job, m_model.m_printerRepository.Printers[0], true, false);

        UploaderHost.WaitFor(() => stored);
        string uploads = Path.Combine(m_host.Cloud, "uploads");
        // The package is opened as a zip archive from the first .pkg file in the uploads folder of
        // the cloud directory.
        using (var zip = ZipFile.OpenRead(Directory.GetFiles(uploads, "*.pkg")[0]))
        {
            // The manifest's root carries the package name given to the queue and lists the job
            // with its pages and the entry holding its file.
            XElement package = XElement.Load(zip.GetEntry(PackageUtils.ManifestEntry).Open());
            Assert.Equal("Site plan", (string)package.Attribute("name"));
            XElement packaged = Assert.Single(package.Elements("job"));
            Assert.Equal("plan.pdf", (string)packaged.Attribute("name"));
            Assert.Equal("ann@example.com", (string)packaged.Attribute("author"));
            Assert.Equal(2, packaged.Elements("page").Count());
            // The entry named by the job's file attribute must hold the printed PDF unchanged; a
            // text comparison is enough because Pdf writes plain text.
            Assert.Equal(File.ReadAllText(pdf), new StreamReader(zip.GetEntry((string)packaged.Attribute("file")).Open()).ReadToEnd());
            Assert.Equal("Job", XElement.Load(zip.GetEntry(PackageUtils.MetadataEntry).Open()).Name.LocalName);
        }
    }

    /// <summary>
    /// Prints the job on the cloud printer through the print queue; gives the print event once
    /// the uploader has seen it completed.
    /// </summary>
    string PrintOnCloud(Job job, RemotePrinter printer)
    {
        // Only Completed statuses are collected. The handler runs off the test thread, so the list
        // is guarded by its own lock. Each call attaches a new handler with a new list, so events
        // that earlier calls saw are not counted here.
        var completed = new List<string>();
        m_host.Coordinator.RemotePrintJobStatusChanged += (sender, e) =>
        {
            if (e.Status == RemotePrintJobStatus.Completed) lock (completed) completed.Add(e.EventId);
        };
        Print(job, printer, false, true);
        // Waits, with 60 passed as WaitFor's limit, until exactly one completion has been seen;
        // completed[0] is read after the wait.
        UploaderHost.WaitFor(() => { lock (completed) return completed.Count == 1; }, 60);
        return completed[0];
    }

    XElement EventInfo(string eventId)
    {
        // A GET request that carries both the session token and the user id token and is addressed
        // to a single event.
        var command = new RestApiCommand { Type = RestApiCommand.REQUEST_TYPE.GET, UseSessionToken = true };
        command.UseUserIDToken();
        command.EventID = eventId;
        string reply;
        // The request goes as XML through the proxy's web API call. The reply's event element is
        // returned, which is null when the reply has none.
        m_model.serverConnection.GetHeleniProxy().Account_WebAPIRequest(command.ToXML(), out reply);
        return XElement.Parse(reply).Element("event");
    }

    [Fact]
    public void RemotePrint_ListsTheCloudPrinters_PrintsALocalJobWithItsTicket()
    {
        ServerConnection connection = SignedIn(Part014Tests.Start());
        // The cloud lists exactly one printer, with id p1 and friendly name Plotter.
        RemotePrinterDesc cloudPrinter = Assert.Single(new RemotePrinterFinder(connection.GetHeleniProxy()).GetPrinterList());
        Assert.Equal("p1", cloudPrinter.ID);
        Assert.Equal("Plotter", cloudPrinter.FriendlyName);
        Job job = Part014Tests.Analysed(m_model, Part014Tests.Pdf(Part014Tests.NewFolder(), 1));

        XElement printed = EventInfo(PrintOnCloud(job, new RemotePrinter(cloudPrinter)));
        Assert.Equal("COMPLETED", (string)printed.Element("jobStatus"));
        // printTicket holds an XML document as text, so it is parsed again before its Copies
        // element is read.
        XElement ticket = XElement.Parse((string)printed.Element("printTicket"));
        Assert.Equal("1", (string)ticket.Descendants("Copies").Single());

        // A small-format printer takes the simpler ticket.
        XElement small = XElement.Parse((string)EventInfo(PrintOnCloud(job, new RemotePrinter(cloudPrinter) { IsSmallFormatPrinter = true })).Element("printTicket"));
        // The expected ticket is built with the same class and compared as serialised text, so
        // element order and whitespace must match as well.
        Assert.Equal(new Cpgprintticket(Cpgprintticket.SupportedPAges.Any, Cpgprintticket.Quality.Normal, 1, false).GetString(), small.ToString());
    }

    [Fact]
    public void EventLink_ListsTheEventsFilesFromTheCloud_DownloadsThemWithTheirPreviewsAsJobs()
    {
        ApplicationController controller;
        StartupModel model;
        MainWindowViewModel mainWindowVM = Part014ViewModelTests.Start(out controller, out model);
        // Mono's WCF client, called from a thread whose synchronization context is the dispatcher's,
        // at times waits for its reply until the call times out: the calls are made without it.
        SynchronizationContext.SetSynchronizationContext(null);
        ServerConnection connection = SignedIn(model);
        string pdf = Part014Tests.Pdf(Part014Tests.NewFolder(), 2);
        // The engine's end of analysis reaches the job through the dispatcher, as in the program.
        Job printed = model.packageRepository.Packages[0].JobRepository.AddNewFile(new InputFile(pdf, Path.GetFileName(pdf), false, InputFile.ScaleMode.AsSpecifiedByFile), "test");
        Part014ViewModelTests.PumpUntil(() => printed.State is JobStateReady);
        RemotePrinterDesc cloudPrinter = new RemotePrinterFinder(connection.GetHeleniProxy()).GetPrinterList()[0];
        string eventId = PrintOnCloud(printed, new RemotePrinter(cloudPrinter));

        // The link carries the id of the remote print just made. ProcessCommandLine asks the
        // uploader for the event's files and adds them as jobs.
        CommandApplicationBase command = new CommandLineParser(controller, connection.GetHeleniProxy()).Parse("hpeps://server/event/print/" + eventId);
        controller.ProcessCommandLine(command);
        Assert.True(mainWindowVM.IsAppStartedFromWeb);
        JobRepository jobs = model.packageRepository.Packages[0].JobRepository;
        // The fetched job is the last one added, after the printed one.
        Job fetched = jobs.Jobs.Last();
        Assert.IsType<RemoteJob>(fetched);
        Assert.Equal("plan.pdf", fetched.JobName);
        Part014ViewModelTests.PumpUntil(() => fetched.State is JobStateReady && fetched.JobPages.Count == 2);
        Assert.Equal(File.ReadAllText(pdf), File.ReadAllText(fetched.Path));
        // The file was selected in the event: its pages come checked, so it can be printed.
        Part014ViewModelTests.PumpUntil(() => mainWindowVM.PackageTreeViewModel.Packages[0].Jobs.Last().JobPages.Count == 2);
        Assert.True(mainWindowVM.PackageTreeViewModel.Packages[0].Jobs.Last().JobPages.All(page => page.IsChecked));

        var downloader = new JobDownloader(connection.GetHeleniProxy());
        // Previews for the fetched file's two pages download. Asking for three fails at the end,
        // as the file has only two pages.
        Assert.True(downloader.DownloadAllPreviewFilesSync(((RemoteJob)fetched).FileID, 2));
        Assert.Equal(2, downloader.PreviewPaths.Count);
        // The second preview must be byte for byte the thumbnail the engine made for the printed
        // job's second page.
        Assert.Equal(File.ReadAllBytes(printed.JobPages[1].ThumbPath), File.ReadAllBytes(downloader.PreviewPaths[1]));
        Assert.False(downloader.DownloadAllPreviewFilesSync(((RemoteJob)fetched).FileID, 3));
    }
}
