/*
 * Tests the uploader core end to end against a cloud server that runs in the test process.
 * UploaderHost writes a users file, starts the server on a free loopback port, points the registry
 * settings at it and starts a coordinator with its web API. Workers always start outside xunit's
 * synchronization context. Each test gets a new host and disposes it, which stops the workers, any
 * program core and the server. The tests sign in through the coordinator, submit packages through
 * UploaderService, run UploaderInterface workers and poll with WaitFor until the background passes
 * reach the state they assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using AlviVo;
using EldaRel;
using FenroNor;
using Microsoft.Win32;
using ObvaTo;
using SyveLor;
using Xunit;
using Status = SyveLor.Coordinator.UserSessionStatus;
using Upload = SyveLor.Coordinator.UploadStatus;
using Completion = SyveLor.Coordinator.UploadCompletion;

/// <summary>
/// The newer uploader core as its host joins it: the settings point at the cloud stand-in
/// (stubs/CloudServer) started here on a free port, one coordinator holds the web API, and the
/// workers run on it.
/// </summary>
sealed class UploaderHost : IDisposable
{
    /// <summary>
    /// The server reads these accounts from users.xml. The first is verified and holds two contacts
    /// and the printer p1. The second has quota='1000', so the 5000-byte package of the quota test
    /// exceeds it. The third is unverified and gives SignInNotVerified.
    /// </summary>
    public const string Users = @"<users>
  <user name='ann@example.com' password='s3cret' id='u1' verified='true'>
    <contact name='Bob' email='bob@example.com' />
    <contact name='Carla' email='carla@example.com' />
    <printer id='p1' name='Plotter' printSeconds='3' />
  </user>
  <user name='tom@example.com' password='pw' id='u2' verified='true' quota='1000' />
  <user name='new@example.com' password='pw' id='u3' verified='false' />
</users>";

    /// <summary>
    /// The uploader's local store lies under the Personal folder. Every host deletes it before it
    /// starts, and the quota test looks for its UploadQueue subfolder.
    /// </summary>
    public static readonly string Storage = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "HPrintJobsStorage");

    /// <summary>
    /// Started at the end of construction and stopped in Dispose.
    /// </summary>
    readonly CloudServer.Server m_server;
    /// <summary>
    /// Captured at construction and put back in Dispose, so a change of the current directory by
    /// the code under test does not reach the next test.
    /// </summary>
    readonly string m_directory = Environment.CurrentDirectory;
    /// <summary>
    /// Every worker started through Run is held here until StopWorkers stops it, waits for its end
    /// and clears the list.
    /// </summary>
    readonly List<InterfaceWorker> m_workers = new List<InterfaceWorker>();
    /// <summary>
    /// Replaced at each Start or StartProgram, so the tests must read it after the start they mean.
    /// It is a plain field because StartUploader passes it by ref to AccountInterface.
    /// </summary>
    public ICoordinator Coordinator;
    public readonly string ServiceUri;
    /// <summary>
    /// A unique temp folder per host that holds users.xml and the server's uploads; the metrics
    /// test reads uploads/metrics here.
    /// </summary>
    public readonly string Cloud = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Null until StartProgram. Dispose stops it only when it was set.
    /// </summary>
    public HPePrintNShareProxyUI.UploaderCore Program;

    // xunit runs the tests in an application domain of their own, which has no entry assembly; the
    // user agent reads the version of the program around it. Run once, the stand-in server's exe
    // (it only prints its usage) becomes that program. Each worker holds a pool thread for good,
    // and Mono's pool grows slowly: the web requests that wait on pool threads get enough.
    static UploaderHost()
    {
        if (Assembly.GetEntryAssembly() == null) AppDomain.CurrentDomain.ExecuteAssembly(typeof(CloudServer.Program).Assembly.Location);
        ThreadPool.SetMinThreads(32, 32);
    }

    /// <summary>
    /// The order matters: the storage is cleared and users.xml is written before the server reads
    /// it, and the server listens before the registry points the uploader at its address. The http
    /// setting defaults to 1. The kept session is deleted, so the first Start begins signed out.
    /// </summary>
    public UploaderHost(bool http = true)
    {
        DeleteStorage();
        Directory.CreateDirectory(Cloud);
        File.WriteAllText(Path.Combine(Cloud, "users.xml"), Users);
        ServiceUri = "127.0.0.1:" + FreePort();
        m_server = new CloudServer.Server(Path.Combine(Cloud, "users.xml"), Path.Combine(Cloud, "uploads"));
        m_server.Start("http://" + ServiceUri + "/");

        ConfigRegistry.InitDefaultValues();
        ConfigRegistry.SetDefaultServiceUri(ServiceUri);
        SetSetting("http", http ? 1 : 0);
        SetSetting("traces", 0);
        ConfigRegistry.DeleteCurrentSession();
        Start();
    }

    /// <summary>
    /// Binding port 0 lets the system pick an unused loopback port. The listener is read and
    /// stopped at once, so the number is free for the server or the uploader service to bind.
    /// </summary>
    public static int FreePort()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return port;
    }

    /// <summary>
    /// A start of the uploader program's core in place of this host's workers, its service at
    /// an http address of this machine; joinWindows runs where the program joins its windows.
    /// </summary>
    public void StartProgram(Action joinWindows = null)
    {
        // Each program start gets a new free port for its service address, written before the core
        // starts.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MellaDor\HPrintUploader"))
            key.SetValue("UploaderServiceAddress", "http://127.0.0.1:" + FreePort() + "/DesignjetUploadManager");
        // Here the host's own workers and any earlier program core end first. Coordinator then
        // takes the program's coordinator, so SignIn, WaitFor conditions and event handlers in the
        // tests act on the program.
        OutsideTestContext(() =>
        {
            StopWorkers();
            if (Program != null) Program.Stop();
            Program = new HPePrintNShareProxyUI.UploaderCore();
            Program.Start(joinWindows);
            Coordinator = Program.Coordinator;
        });
    }

    /// <summary>
    /// The workers of the last test may still be ending, and writing there.
    /// </summary>
    public static void DeleteStorage()
    {
        // The loop ends once the folder is gone. An IOException is caught only while attempt < 20,
        // with 250 ms between attempts, so about 5 s of retries pass before the 21st failure
        // propagates and fails the test.
        for (int attempt = 0; Directory.Exists(Storage); attempt++)
        {
            try { Directory.Delete(Storage, true); }
            catch (IOException) when (attempt < 20) { Thread.Sleep(250); }
        }
    }

    /// <summary>
    /// A start of the uploader: a new coordinator and web API, the session of the last start
    /// restored from the registry, the account worker running.
    /// </summary>
    public void Start()
    {
        // Calling it again acts as the uploader's next start. The registry still holds what the
        // last start kept.
        OutsideTestContext(StartUploader);
    }

    /// <summary>
    /// StopWorkers runs first, so the old account worker has ended before a new coordinator and web
    /// API replace it.
    /// </summary>
    void StartUploader()
    {
        StopWorkers();
        Coordinator = new Coordinator();
        Coordinator.SetWebApi(new WebApiCommander());
        string userName, userId, token;
        // A kept session restores the commander's token and the coordinator's user and session,
        // with an empty password and no expiry. Without one the uploader starts signed out.
        if (ConfigRegistry.GetCurrentSession(out userName, out userId, out token))
        {
            IWebApiCommander commander;
            Coordinator.GetWebApiForInfo(out commander);
            commander.RestoreSession(userId, token);
            Coordinator.SetUserInfo(userName, "", false);
            Coordinator.SetUserSessionInfo(userId, token);
        }
        // Every new UploaderService in the tests reaches the coordinator through this static, so
        // it must be set before the service is used.
        EldaRel.UploaderService.UploaderCoordinator = Coordinator;
        // The account worker is started through Run so the next start or Dispose stops it.
        Run(new AccountInterface(ref Coordinator));
    }

    /// <summary>
    /// Writes a DWord under the uploader's key; the host uses it for the http and traces switches.
    /// </summary>
    public static void SetSetting(string name, int value)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MellaDor\HPrintUploader"))
            key.SetValue(name, value, RegistryValueKind.DWord);
    }

    /// <summary>
    /// The worker is listed before it runs so StopWorkers always finds it. It is returned so a
    /// caller can keep a typed reference.
    /// </summary>
    public T Run<T>(T worker) where T : InterfaceWorker
    {
        m_workers.Add(worker);
        OutsideTestContext(worker.Run);
        return worker;
    }

    /// <summary>
    /// The uploader's background workers would make the test's synchronization context wait for
    /// their end before the test ends.
    /// </summary>
    public static void OutsideTestContext(Action action)
    {
        // The context is restored in finally, so the test goes on in its own context even when the
        // action throws.
        SynchronizationContext test = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(null);
        try { action(); }
        finally { SynchronizationContext.SetSynchronizationContext(test); }
    }

    /// <summary>
    /// Sign-in is asked of the account worker by setting the user info and then RequestedSignIn.
    /// The wait ends when the status has left both the request and the progress state, and the
    /// status it reached is returned, such as SignInSucess or SignInWrongCredentials.
    /// </summary>
    public Status SignIn(string user, string password, bool sessionExpires = false)
    {
        Coordinator.SetUserInfo(user, password, sessionExpires);
        Coordinator.SetUserSessionStatus(Status.RequestedSignIn);
        WaitFor(() => Coordinator.GetUserSessionStatus() != Status.RequestedSignIn && Coordinator.GetUserSessionStatus() != Status.SignInProgress);
        return Coordinator.GetUserSessionStatus();
    }

    public IWebApiCommander WebApi()
    {
        IWebApiCommander commander;
        Coordinator.GetWebApiForInfo(out commander);
        return commander;
    }

    /// <summary>
    /// The condition is checked before the deadline, so a condition that is already true returns at
    /// once. After that it is polled every 50 ms, and an assertion fails with "timed out" once the
    /// given seconds have passed. Conditions may have side effects, such as the repeated download
    /// requests.
    /// </summary>
    public static void WaitFor(Func<bool> condition, int seconds = 30)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// A print package in the shared package format (stubs/PackingLib): package.xml and one job.
    /// </summary>
    public static string Package(string name, int bytes)
    {
        // The package is a zip at a new temp path with package.xml and one job entry, 1.plt. The
        // job entry is stored without compression so the file grows with bytes, and the quota test
        // relies on that. The random data is seeded with the byte count, so equal sizes give equal
        // content.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pkg");
        using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
        {
            using (var manifest = new StreamWriter(zip.CreateEntry("package.xml").Open()))
                manifest.Write(new XElement("package", new XAttribute("name", name),
                    new XElement("job", new XAttribute("name", "Sheet 1"), new XAttribute("author", ""), new XAttribute("file", "1.plt"))));
            var data = new byte[bytes];
            new Random(bytes).NextBytes(data);
            using (Stream job = zip.CreateEntry("1.plt", CompressionLevel.NoCompression).Open())
                job.Write(data, 0, data.Length);
        }
        return file;
    }

    /// <summary>
    /// The uploader of the last start ends: its workers end their current pass.
    /// </summary>
    void StopWorkers()
    {
        // All workers are told to stop before any is waited for, so they end their passes at the
        // same time. Each then gets up to 30 s to stop running.
        foreach (InterfaceWorker worker in m_workers) worker.Stop();
        foreach (InterfaceWorker worker in m_workers) WaitFor(() => !worker.Running);
        m_workers.Clear();
    }

    /// <summary>
    /// Workers and the program core end before the server stops, so their last requests still reach
    /// it.
    /// </summary>
    public void Dispose()
    {
        StopWorkers();
        if (Program != null) Program.Stop();
        m_server.Stop();
        Environment.CurrentDirectory = m_directory;
    }
}

public class Part007Tests : IDisposable
{
    /// <summary>
    /// xunit makes a new class instance for each test, so every test gets a fresh host, storage and
    /// server, and Dispose ends them.
    /// </summary>
    readonly UploaderHost m_host = new UploaderHost();

    public void Dispose() { m_host.Dispose(); }

    [Fact]
    public void SignIn_KeepsTheSessionForTheNextStart_SignOutEndsItOnTheServer()
    {
        // The sign-in of the first account must succeed for the later steps to have a session to
        // keep.
        Assert.Equal(Status.SignInSucess, m_host.SignIn("ann@example.com", "s3cret"));
        Assert.True(m_host.Coordinator.IsUserLogged());
        string token = null, userId = null, user;
        // The session is kept just after the success is told.
        UploaderHost.WaitFor(() => ConfigRegistry.GetCurrentSession(out user, out userId, out token));
        Assert.Equal("u1", userId);

        // The next start signs in with the kept session alone.
        m_host.Start();
        // After the restart only the restored session is available, so a successful contact list
        // shows the kept token works.
        string contacts;
        WebApiCommander.TaskCompletion completion;
        Assert.True(m_host.WebApi().GetContactList(out contacts, out completion));
        Assert.Equal("Logged", new EldaRel.UploaderService().Account_GetCurrentUserLogged(out user));
        Assert.Equal("ann@example.com", user);

        // Sign-out goes through the service, and the coordinator's status and logged flag are
        // polled because the account worker acts on it.
        new EldaRel.UploaderService().Account_SignOut();
        UploaderHost.WaitFor(() => m_host.Coordinator.GetUserSessionStatus() == Status.SignOutSucess && !m_host.Coordinator.IsUserLogged());
        // The kept session is deleted last.
        string keptUser, keptId, keptToken;
        UploaderHost.WaitFor(() => !ConfigRegistry.GetCurrentSession(out keptUser, out keptId, out keptToken));
        // A commander built on its own over the same service address, with the constructor
        // arguments as given, restores the old user id and token. Its failing contact list shows
        // the server no longer accepts the token.
        var stale = new WebApiCommander(new ServiceRestApi.RestApi(m_host.ServiceUri, new ServiceRestApi.WebApi("", false, "", null), true));
        stale.RestoreSession(userId, token);
        Assert.False(stale.GetContactList(out contacts, out completion));
    }

    [Fact]
    public void SignIn_WrongPasswordUnverifiedAccountAndHttpsToAnHttpServer_GiveTheirStates()
    {
        string user;
        // A wrong password ends in SignInWrongCredentials and asks the proxy to show the status,
        // and the service reports it as "WrongCredentials".
        Assert.Equal(Status.SignInWrongCredentials, m_host.SignIn("ann@example.com", "wrong"));
        Coordinator.ProxyRequests request;
        m_host.Coordinator.GetProxyRequest(out request);
        Assert.Equal(Coordinator.ProxyRequests.ShowStatus, request);
        Assert.Equal("WrongCredentials", new EldaRel.UploaderService().Account_GetCurrentUserLogged(out user));

        Assert.Equal(Status.SignInNotVerified, m_host.SignIn("new@example.com", "pw"));
        Assert.Equal("NotVerified", new EldaRel.UploaderService().Account_GetCurrentUserLogged(out user));
        Assert.False(m_host.Coordinator.IsUserLogged());

        // With the http switch off the restarted uploader speaks https to a server that only
        // listens on http, and the sign-in ends in SignInInternalError.
        UploaderHost.SetSetting("http", 0);
        m_host.Start();
        Assert.Equal(Status.SignInInternalError, m_host.SignIn("ann@example.com", "s3cret"));
    }

    [Fact]
    public void UploadQueue_AnnouncesUploadsAndCompletesADroppedPackage_TheServerGivesItBack()
    {
        Assert.Equal(Status.SignInSucess, m_host.SignIn("ann@example.com", "s3cret"));
        var statuses = new List<Upload>();
        long progress = 0;
        // The events come from the worker's thread, so the list is locked on both sides. progress
        // keeps only the last byte count reported.
        m_host.Coordinator.UploadStatusChanged += (s, e) => { lock (statuses) statuses.Add(e.UploadStatus); };
        m_host.Coordinator.UploadProgressChanged += (s, e) => progress = e.BytesUploaded;
        string package = UploaderHost.Package("Site plan", 20000);
        // The package is queued before the upload worker runs, so its first pass finds it.
        new EldaRel.UploaderService().Repository_SubmitPackageToUpload(package);

        m_host.Run(new UploaderInterface(m_host.Coordinator));
        UploaderHost.WaitFor(() => { lock (statuses) return statuses.Contains(Upload.Stored); });
        string item = m_host.Coordinator.GetUploadItemList().Single(), name, fileUuid;
        m_host.Coordinator.GetUploadItemDisplayName(item, out name);
        m_host.Coordinator.GetUploadEventUuid(item, out fileUuid);
        Assert.Equal("Site plan", name);
        // The exact order of statuses is asserted, so a change in how many times a status is
        // raised breaks this test.
        Assert.Equal(new[] { Upload.Pending, Upload.InProgress, Upload.InProgress, Upload.Completed, Upload.Completed, Upload.Stored }, statuses.ToArray());
        // The bytes reported cover at least the whole package file.
        Assert.True(progress >= new FileInfo(package).Length);

        // The binary download of the generic web API requests gives the upload back.
        var service = new EldaRel.UploaderService();
        string result = null;
        UploaderHost.OutsideTestContext(() =>
        {
            // The userUUID and sessionToken elements are left empty in the request XML, and the
            // jobId is the event uuid of the stored upload. The answer XML gives the downloaded
            // file's path and original name, and the file is compared byte for byte and then
            // deleted.
            service.Account_WebAPIBinaryRequest("<request type='GET'><uri><userUUID /><command>downloadJob</command></uri><fields><sessionToken /><custom key='jobId' value='" + fileUuid + "' /></fields></request>");
            service.Account_WebAPIBinaryDownload(out result);
        });
        XElement download = XElement.Parse(result);
        string downloaded = (string)download.Element("file");
        Assert.EndsWith(".pkg", (string)download.Element("originalFileName"));
        Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes(downloaded));
        File.Delete(downloaded);
    }

    [Fact]
    public void UploadQueue_CancelledUpload_IsCancelledOnTheServer()
    {
        Assert.Equal(Status.SignInSucess, m_host.SignIn("ann@example.com", "s3cret"));
        var completions = new List<string>();
        m_host.Coordinator.UploadStatusChanged += (s, e) =>
        {
            // The cancel is requested from inside the handler the first time the upload is
            // InProgress. The 8,000,000-byte package keeps the transfer running while the cancel
            // is taken.
            lock (completions) completions.Add(e.UploadStatus + " " + e.UploadCompletion);
            if (e.UploadStatus == Upload.InProgress) m_host.Coordinator.RequestCancelForCurrentUpload();
        };
        new EldaRel.UploaderService().Repository_SubmitPackageToUpload(UploaderHost.Package("Big plan", 8000000));

        m_host.Run(new UploaderInterface(m_host.Coordinator));
        // The wait is for the local "Cancelled NotCompleted" entry; the other entries in the list
        // are then asserted.
        UploaderHost.WaitFor(() => { lock (completions) return completions.Contains("Cancelled NotCompleted"); });
        // Success: the server took the cancel of the announced upload.
        Assert.Contains("Cancelled Success", completions);
        Assert.DoesNotContain("Completed Success", completions);
        Assert.False(m_host.Coordinator.IsUploadCancelRequested());

        // Offline and back, the cancelled upload is not sent again.
        string item = m_host.Coordinator.GetUploadItemList().Single();
        // Saving the status, going offline and restoring it is a round trip that must not requeue
        // the item. The item's status is read afterwards and must still be Cancelled.
        m_host.Coordinator.SaveUserSessionStatus();
        m_host.Coordinator.SetUserSessionStatus(Status.OffLine);
        m_host.Coordinator.RestoreUserSessionStatus();
        Upload status;
        Completion completion;
        m_host.Coordinator.GetUploadInfo(item, out status, out completion);
        Assert.Equal(Upload.Cancelled, status);
    }

    [Fact]
    public void UploadQueue_OverTheUsersQuotaFailsAtTheAnnounce_AFileThatIsNoPackageIsNotQueued()
    {
        // This account has quota='1000', and the 5000-byte package is over it, so the announce
        // fails with QuotaExceeded.
        Assert.Equal(Status.SignInSucess, m_host.SignIn("tom@example.com", "pw"));
        new EldaRel.UploaderService().Repository_SubmitPackageToUpload(UploaderHost.Package("Too big", 5000));
        m_host.Run(new UploaderInterface(m_host.Coordinator));
        Upload status = Upload.Pending;
        Completion completion = Completion.NotCompleted;
        UploaderHost.WaitFor(() => m_host.Coordinator.GetUploadItemList().Length == 1
            && m_host.Coordinator.GetUploadInfo(m_host.Coordinator.GetUploadItemList()[0], out status, out completion)
            && status == Upload.Failed);
        Assert.Equal(Completion.QuotaExceeded, completion);

        // A plain text file with the package extension under a fixed temp name; each run
        // overwrites it.
        string notAPackage = Path.Combine(Path.GetTempPath(), "notes.pkg");
        File.WriteAllText(notAPackage, "plain text");
        new EldaRel.UploaderService().Repository_SubmitPackageToUpload(notAPackage);
        string queue = Path.Combine(UploaderHost.Storage, "UploadQueue");
        // Queue entries count what was accepted into storage. The 1.5 s sleep gives the worker a
        // pass to reject the file, after which the item list must still hold only the failed
        // upload and the log must hold the announce error.
        UploaderHost.WaitFor(() => Directory.Exists(queue) && Directory.GetFiles(queue).Length == 1);
        Thread.Sleep(1500);
        Assert.Single(m_host.Coordinator.GetUploadItemList());
        Assert.Contains("Announce Package could not be created", File.ReadAllText(ProxyLogs.LogPath()));
    }

    [Fact]
    public void RemotePrint_OfAnUploadedJob_IsFollowedToCompletion()
    {
        Assert.Equal(Status.SignInSucess, m_host.SignIn("ann@example.com", "s3cret"));
        // The monitor is given to the coordinator and run before the job is submitted, so it
        // follows the print from the start.
        var monitor = new RemotePrintMonitor(m_host.Coordinator);
        m_host.Coordinator.SetRemotePrintMonitor(monitor);
        var prints = new List<RemotePrintJobStatusChangedEventArgs>();
        m_host.Coordinator.RemotePrintJobStatusChanged += (s, e) => { lock (prints) prints.Add(e); };
        m_host.Run(monitor);

        // Submits the package as a print to printer p1 with a two-copy ticket. The upload worker
        // then uploads it and the monitor reports its states, allowed up to 60 s.
        new EldaRel.UploaderService().Repository_PrintJob(UploaderHost.Package("Elevation", 20000), "p1", "<ticket><copies>2</copies></ticket>");
        m_host.Run(new UploaderInterface(m_host.Coordinator));
        UploaderHost.WaitFor(() => { lock (prints) return prints.Any(p => p.Status == RemotePrintJobStatus.Completed); }, 60);

        // The first reported state is Processing, every event names the printer from the users
        // XML, and the last event carries the event uuid recorded on the upload item.
        Assert.Equal(RemotePrintJobStatus.Processing, prints[0].Status);
        Assert.All(prints, p => Assert.Equal("Plotter", p.RemotePrinterName));
        string item = m_host.Coordinator.GetUploadItemList().Single(), eventId;
        m_host.Coordinator.GetRemotePrintEventUuid(item, out eventId);
        Assert.Equal(eventId, prints.Last().EventId);

        // The same event through the generic web API request of the print app.
        string response;
        // The event id goes in the request's uri between the events and info commands, and the
        // answer's event/jobStatus must read COMPLETED.
        new EldaRel.UploaderService().Account_WebAPIRequest("<request type='POST'><uri><userUUID /><command>events</command><eventId>" + eventId + "</eventId><command>info</command></uri><fields><sessionToken /></fields></request>", out response);
        Assert.Equal("COMPLETED", (string)XElement.Parse(response).Element("event").Element("jobStatus"));
    }

    [Fact]
    public void ContactList_OfTheSignedInUser()
    {
        string contacts;
        WebApiCommander.TaskCompletion completion;
        // Before any sign-in there is no session, so the contact list request fails.
        Assert.False(m_host.WebApi().GetContactList(out contacts, out completion));
        Assert.Equal(Status.SignInSucess, m_host.SignIn("ann@example.com", "s3cret"));
        Assert.True(m_host.WebApi().GetContactList(out contacts, out completion));
        XElement response = XElement.Parse(contacts);
        Assert.Equal("2", (string)response.Element("totalResults"));
        // Both contacts of the users XML are returned in the order they appear in the file.
        Assert.Equal(new[] { "Bob", "Carla" }, response.Elements("entry").Select(e => (string)e.Element("displayName")));
    }

    [Fact]
    public void Settings_ApplicationSettingsKeepTheDefaultUrlsOut_CipValueFromTheFile_UserAgentWithAHashedAppId()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        // The two URLs passed in are defaults, and the assertion on the file shows a default is
        // never written when a setting is saved.
        var settings = new ApplicationSettings(file, "http://updates.invalid/", "http://metrics.invalid/");
        Assert.Equal(true, settings.CheckForUpdates);
        settings.DoNotUpload = true;
        Assert.DoesNotContain("updates.invalid", File.ReadAllText(file));

        // After the file is edited by hand, the saved UpdateInfoURL wins over the new default.
        // MetricsUploadURL was never saved, so it takes the new default until it is set, and after
        // that a third reader sees the set value.
        File.WriteAllText(file, File.ReadAllText(file).Replace("<UpdateInfoURL />", "<UpdateInfoURL>http://mine.invalid/</UpdateInfoURL>"));
        var reread = new ApplicationSettings(file, "http://other.invalid/", "http://metrics2.invalid/");
        Assert.Equal(true, reread.DoNotUpload);
        Assert.Equal("http://mine.invalid/", reread.UpdateInfoURL);
        Assert.Equal("http://metrics2.invalid/", reread.MetricsUploadURL);
        reread.MetricsUploadURL = "http://mymetrics.invalid/";
        Assert.Equal("http://mymetrics.invalid/", reread.MetricsUploadURL);
        Assert.Equal("http://mymetrics.invalid/", new ApplicationSettings(file, "http://other.invalid/", "http://metrics2.invalid/").MetricsUploadURL);
        EldaRel.UploaderService.ApplicationSettings = reread;
        Assert.True(new EldaRel.UploaderService().GetDoNotUpload());

        // The value is removed from the registry first, so the next read must come from the
        // settings file.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MellaDor\HPrintUploader"))
            key.DeleteValue("CipValue", false);
        string epsSettings = ConfigRegistry.GetEpsSettingsFilePath();
        Directory.CreateDirectory(Path.GetDirectoryName(epsSettings));
        File.WriteAllText(epsSettings, "<Settings><EnableMetrics>true</EnableMetrics></Settings>");
        try
        {
            Assert.True(ConfigRegistry.GetCipValue());
            File.WriteAllText(epsSettings, "<Settings><EnableMetrics>false</EnableMetrics></Settings>");
            // Once read, the value is kept in the registry.
            Assert.True(ConfigRegistry.GetCipValue());
        }
        finally { File.Delete(epsSettings); }

        string agent = HTTP.GetUserAgent();
        // The agent holds a four-part version, the Windows NT version, an optional x64 part, one
        // free field and an eight-character base64 value, which is how four bytes encode. It is
        // the same on each call and changes when the Uuid value under the other registry key
        // changes.
        Assert.Matches(@"^Designjet ePrintAndShare/\d+\.\d+\.\d+\.\d+ \( Windows NT \d+\.\d+; (x64; )?[^;]*; [A-Za-z0-9+/]{6}== \)$", agent);
        Assert.Equal(agent, HTTP.GetUserAgent());
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MellaDor\HPrint"))
            key.SetValue("Uuid", Guid.NewGuid().ToString());
        Assert.NotEqual(agent, HTTP.GetUserAgent());
    }

    [Fact]
    public void Program_ServesTheUploaderServiceToAWcfClient_AndRestoresTheKeptSessionAtTheNextStart()
    {
        // A package waits with nobody signed in: the first pass asks the windows for a sign-in,
        // even when they take their time to be made.
        string package = UploaderHost.Package("Site plan", 20000);
        // The package is queued before the program starts and nobody is signed in, so the
        // program's first pass has a reason to ask for user data.
        new EldaRel.UploaderService().Repository_SubmitPackageToUpload(package);
        bool signInAsked = false;
        m_host.StartProgram(() =>
        {
            Thread.Sleep(1000);
            // The callback sleeps before it subscribes, so the test sees RequestedUserData only if
            // the request is raised after the windows join.
            m_host.Program.Coordinator.UserSessionStatusChanged += (s, e) => signInAsked |= e.UserSessionStatus == Status.RequestedUserData;
        });
        UploaderHost.WaitFor(() => signInAsked);
        var prints = new List<RemotePrintJobStatus>();
        m_host.Coordinator.RemotePrintJobStatusChanged += (s, e) => { lock (prints) prints.Add(e.Status); };
        // The client uses the binding and address ConfigRegistry gives. A new channel is made
        // after each program start because the service address changes with it.
        Func<IUploaderService> connect = () => new System.ServiceModel.ChannelFactory<IUploaderService>(
            ConfigRegistry.GetUploaderServiceBinding(), ConfigRegistry.GetUploaderServiceAddress()).CreateChannel();
        IUploaderService client = connect();
        string user = null;
        client.Account_SignIn("ann@example.com", "wrong");
        UploaderHost.WaitFor(() => client.Account_GetCurrentUserLogged(out user) == "WrongCredentials");
        client.Account_SessionSignIn("ann@example.com", "s3cret", false);
        UploaderHost.WaitFor(() => client.Account_GetCurrentUserLogged(out user) == "Logged");
        Assert.Equal("ann@example.com", user);

        string fileUuid = null;
        UploaderHost.WaitFor(() => m_host.Coordinator.GetUploadItemList().Length == 1
            && m_host.Coordinator.GetUploadEventUuid(m_host.Coordinator.GetUploadItemList()[0], out fileUuid) && !string.IsNullOrEmpty(fileUuid));
        string download = null;
        // The download request is repeated until the answer is non-empty, because the stored
        // upload may not be downloadable at once.
        UploaderHost.WaitFor(() =>
        {
            client.Account_WebAPIBinaryRequest("<request type='GET'><uri><userUUID /><command>downloadJob</command></uri><fields><sessionToken /><custom key='jobId' value='" + fileUuid + "' /></fields></request>");
            client.Account_WebAPIBinaryDownload(out download);
            return download.Length > 0;
        });
        Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes((string)XElement.Parse(download).Element("file")));

        client.Repository_PrintJob(UploaderHost.Package("Elevation", 20000), "p1", "<ticket><copies>1</copies></ticket>");
        UploaderHost.WaitFor(() => { lock (prints) return prints.Contains(RemotePrintJobStatus.Completed); }, 60);
        string contacts;
        client.Account_WebAPIRequest("<request type='GET'><uri><userUUID /><command>contacts</command><command>@all</command></uri><fields /></request>", out contacts);
        Assert.Equal("2", (string)XElement.Parse(contacts).Element("totalResults"));

        // The next start signs in with the session kept at the sign-in.
        m_host.StartProgram();
        client = connect();
        UploaderHost.WaitFor(() => client.Account_GetCurrentUserLogged(out user) == "Logged");
        client.Account_SignOut();
        UploaderHost.WaitFor(() => client.Account_GetCurrentUserLogged(out user) == "SignedOut");
    }

    [Fact]
    public void Program_HandsThePrinterChangesToTheManager_PostsMetricsOnlyWhileAllowed()
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        Directory.CreateDirectory(Path.Combine(home, ".config/Win32"));
        // Printer lines give a name, a driver, a port, a number and a version, separated by tabs.
        // Port lines give the monitor of a port.
        File.WriteAllLines(Path.Combine(home, ".config/Win32/winspool.txt"), new[]
        {
            "printer\tDirect\tHP Designjet T120\tUSB001\t0\t1.0.0.0",
            "printer\tLegacy new\tHP Designjet T1300 HPGL2\tIP_1\t0\t61.123.2514.1",
            "printer\tLegacy old\tHP Designjet T2300 HPGL2\tIP_2\t0\t61.123.2514.0",
            "printer\tShared on monitor\tHP Designjet T520 24in\tDJ_1\t8\t1.0.0.0",
            "printer\tOther\tLaser 9\tUSB002\t0\t1.0.0.0",
            "port\tDJ_1\tHP Designjet Port Monitor",
            "port\tUSB001\tLocal Port"
        });
        string managed = Path.Combine(home, ".config/HPePSPrinterManager/printers.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(managed));
        // The manager's list starts with one name, and the program must rewrite it to exactly the
        // two names asserted below.
        File.WriteAllLines(managed, new[] { "Shared on monitor" });
        string metrics = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MellaDor", "IXVEVO Designjet Service Driver", "metrics");
        Directory.CreateDirectory(metrics);
        File.WriteAllText(Path.Combine(metrics, "a.xml"), "<a/>");
        File.WriteAllText(Path.Combine(metrics, "b.txt"), "not a metric");

        m_host.StartProgram();
        UploaderHost.WaitFor(() => File.ReadAllText(managed) == "Direct\nLegacy new\n");

        ((System.Timers.Timer)typeof(EldaRel.MetricsUploader).GetField("m_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_host.Program.MetricsUploader)).Interval = 1000;
        string received = Path.Combine(m_host.Cloud, "uploads", "metrics");
        // While metrics are allowed, .xml files are moved to the server's metrics uploads and
        // other files stay in place.
        m_host.Coordinator.SetCipValue(true);
        UploaderHost.WaitFor(() => !File.Exists(Path.Combine(metrics, "a.xml")));
        Assert.Equal("<a/>", File.ReadAllText(Path.Combine(received, "a.xml")));
        Assert.True(File.Exists(Path.Combine(metrics, "b.txt")));

        // Once metrics are disallowed, the whole local metrics folder is removed, c.xml included.
        // The server keeps only the file it received earlier.
        m_host.Coordinator.SetCipValue(false);
        File.WriteAllText(Path.Combine(metrics, "c.xml"), "<c/>");
        UploaderHost.WaitFor(() => !Directory.Exists(metrics));
        Assert.Equal(new[] { "a.xml" }, Directory.GetFiles(received).Select(Path.GetFileName));
    }
}
