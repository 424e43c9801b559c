/*
 * Tests the model alone, with no view models. Start writes EngineXml where the engine reads its
 * configuration, builds a StartupModel in a new data folder, and starts its analyzers and
 * printers. The tests then drive settings, file analysis, printers and discovery, the print queue,
 * saving copies, CSV import, firmware transfer and command tickets. NewFolder, Start, Pdf,
 * Analysed and FreePort are shared with the other test classes, whose models are built the same
 * way. Each start resets the engine and rewrites its file, so printers deleted or added by one
 * test do not reach the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using AppDataWrapperNS;
using SolvoDex.Model;
using SolvoDex.Model.Contacts;
using SolvoDex.Model.FirmwareUpgrade;
using Xunit;

/// <summary>
/// The print app's model (SolvoDexMVVM) as its StartupModel joins it, on the imaging-engine
/// stand-in: two printers, one network device, the standard rolls and a sheet size.
/// </summary>
public class Part014Tests
{
    /// <summary>
    /// Read by the engine at start. The first printer has rolls numbered 1, 2 and 4 (the second
    /// loaded but not ready, the fourth a sheet), 5 mm margins and a stacker; the view-model
    /// fit-to-roll test turns those margins into 914.4 − 10 = 904.4 mm. The second printer is
    /// small-format and user-added, so it can be deleted. The device is found only by discovery, at
    /// its address or host name, and the paper lines give the roll and the A4 sheet that the tests
    /// look up by name.
    /// </summary>
    const string EngineXml = @"<engine>
  <printer name='Plotter' driver='DJ T1300 PS' model='T1300' id='printerid:1' sn='SN-1' fw='FW-1' url='http://127.0.0.1/plotter' alive='true'
           maxWidth='914.4' outputBin='true' stacker='4'>
    <medium number='1' type='Bond' width='36' loaded='true' ready='true' />
    <medium number='2' type='Photo' width='25' loaded='true' ready='false' />
    <medium number='4' type='Bond' width='8.27' loaded='true' sheet='true' />
    <margins sheet='false' left='5' top='5' right='5' bottom='5' units='3' />
    <source id='Sheet' roll='false' units='3' minWidth='100' minLength='100' maxWidth='300' maxLength='450' />
  </printer>
  <printer name='Office' driver='Office PCL' model='Office' id='printerid:2' smallFormat='true' erasable='true' user='true' />
  <device name='DesignJet Z' address='127.0.0.9' host='dj-z.example' sn='SN-9' fw='FW-9' id='printerid:9' connection='3' />
  <paper model='' type='ROLL' standard='ANSI' size='36 inch roll' number='0' width='914.4' units='3' />
  <paper model='T1300' type='SHEET' standard='ISO' size='A4' paperType='Bond' number='3' width='210' height='297' units='3' />
</engine>";

    internal static string NewFolder()
    {
        // A GUID in N format gives a new 32-hex-digit name on each call, so no two calls share a
        // folder; the folders are not deleted afterwards.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// The model as the program starts it, in a data folder of its own; the program's view models
    /// join it before the engine and the printers start.
    /// </summary>
    internal static StartupModel Start(Action<StartupModel> joinViewModels = null)
    {
        // The engine is reset and its file overwritten before the model is built, so a printer
        // deleted or discovered by an earlier test is not read back.
        HPIP.Engine.Reset();
        Directory.CreateDirectory(HPIP.Engine.Folder);
        File.WriteAllText(HPIP.Engine.FileName, EngineXml);
        var model = new StartupModel(NewFolder());
        // CreateModel and CreateModelObjects must come first, because the callback reads the
        // repositories, connection and settings they make.
        model.CreateModel();
        model.CreateModelObjects();
        if (joinViewModels != null)
        {
            joinViewModels(model);
        }
        // The analyzers and the printer manager start only after the callback, so handlers it
        // attaches see the first analyses and printer states.
        model.InitAnalyzers();
        model.InitPrinterMgr();
        return model;
    }

    internal static string Pdf(string folder, int pages)
    {
        string file = Path.Combine(folder, "plan.pdf");
        // Writes a text-only PDF. Object 1 is the Pages node with a 595 × 842-point box, about 210
        // × 297 mm at 25.4/72 mm a point, and then one Page object per page, numbered from 2:
        // pages = 2 gives Range(2, 2), objects 2 and 3. The name is always plan.pdf, so a second
        // call on the same folder overwrites the first.
        File.WriteAllText(file, "%PDF-1.4\n1 0 obj << /Type /Pages /MediaBox [0 0 595 842] >> endobj\n"
            + string.Concat(Enumerable.Range(2, pages).Select(i => i + " 0 obj << /Type /Page >> endobj\n")));
        return file;
    }

    /// <summary>
    /// Adds a file to the package's jobs and waits for the engine's analysis.
    /// </summary>
    internal static Job Analysed(StartupModel model, string file)
    {
        var analysed = new ManualResetEvent(false);
        JobRepository jobs = model.packageRepository.Packages[0].JobRepository;
        // JobAnalyzed is attached inside JobAdded, which fires for the file before AddNewFile
        // returns, so the handler is in place before the analysis can end. The JobAdded handler
        // stays on the repository, so later files set the already-set event too.
        jobs.JobAdded += (s, e) => e.Job.JobAnalyzed += (s2, e2) => analysed.Set();
        Job job = jobs.AddNewFile(new InputFile(file, Path.GetFileName(file), false, InputFile.ScaleMode.AsSpecifiedByFile), "test");
        Assert.True(analysed.WaitOne(10000));
        return job;
    }

    [Fact]
    public void Settings_AreSavedAndReadBackWithCustomSizesQuickSetsAndCulture()
    {
        StartupModel model = Start();
        ApplicationSettings settings = model.appSettings;
        Assert.False(settings.ShowJIS);
        settings.ShowJIS = true;
        // Units[1] is the inch unit, as the read-back checks.
        settings.CurrentUnit = settings.Units[1];
        model.paperRepository.SaveCustomPaper(new Paper("Poster", Paper.PaperStandard.ANSI, 500, 700));
        // The same name saved twice leaves one custom size, the later one (750 high), and it is
        // stored with the CUSTOM standard whatever standard it was given.
        model.paperRepository.SaveCustomPaper(new Paper("Poster", Paper.PaperStandard.ANSI, 500, 750));
        settings.AddQuickSet(new QuickSet { Name = "Draft" });

        // A second ApplicationSettings on the same file shows the changes were written to it.
        var again = new ApplicationSettings(Path.Combine(model.hPrintAppDataDir, SolvoDex.Constants.SettingsFile), null);
        Assert.True(again.ShowJIS);
        Assert.Same(again.Units[1], again.CurrentUnit);
        Assert.Equal(Unit.Standard.INCH, again.CurrentUnit.UnitStandard);
        Paper poster = Assert.Single(again.CustomSizes);
        Assert.Equal(Paper.PaperStandard.CUSTOM, poster.Standard);
        Assert.Equal(750, poster.cy);
        Assert.Equal("Draft", Assert.Single(again.QuickSets).Name);
        // A delete through a PaperRepository over the re-read settings reaches the file as well,
        // as a third read shows.
        Assert.True(new PaperRepository(again).DeleteCustomPaper("Poster"));
        Assert.Empty(new ApplicationSettings(Path.Combine(model.hPrintAppDataDir, SolvoDex.Constants.SettingsFile), null).CustomSizes);

        // The thread's cultures are saved here and restored in finally, since SetCulture changes
        // them for the thread that later tests run on.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
        try
        {
            settings.SetCulture("de-DE");
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            settings.SetCulture("sv-SE");
            // After sv-SE the formatting culture reads en-US, as asserted.
            Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }
    }

    [Fact]
    public void AddedFile_IsAnalysedIntoPagesWithTheirSettings()
    {
        StartupModel model = Start();
        string pdf = Pdf(NewFolder(), 2);
        // The second page has a box of its own (A3 across); the first inherits the pages' A4.
        File.WriteAllText(pdf, File.ReadAllText(pdf).Replace("/Type /Pages", "/Type /Pages /Kids [2 0 R 3 0 R]")
            .Replace("2 0 obj << /Type /Page", "2 0 obj << /Type /Page /Parent 1 0 R").Replace("3 0 obj << /Type /Page", "3 0 obj << /Type /Page /MediaBox [0 0 1191 842]"));
        Job job = Analysed(model, pdf);
        Assert.IsType<JobStateReady>(job.State);
        Assert.True(job.IsJobAnalyzed);
        Assert.Equal(Job.JobType.JobType_PDF, job.Type);
        Assert.Equal(2, job.JobPages.Count);
        Assert.Equal(210, job.JobPages[0].Size.cx, 0);
        Assert.Equal(420, job.JobPages[1].Size.cx, 0);
        Assert.Equal(1, job.JobPages[1].PageSettings.Copies);
        Assert.Equal(100, job.JobPages[1].PageSettings.Scale);
        Assert.Equal(210, job.JobPages[0].PageSettings.PaperWidth, 0);
        Assert.Equal(EQualityW.Normal, job.JobPages[0].PageSettings.PrintQuality.Quality);
        Assert.Equal(600, job.JobSettings.Resolution);
        // FindJob on the package looks the job up by JobID and returns the very same instance.
        Assert.Same(job, model.packageRepository.Packages[0].FindJob(job.JobID));

        // A file the engine cannot read stays in analysis.
        var failed = new ManualResetEvent(false);
        // The engine reports the failure through onJobErrorEventHandler rather than JobAnalyzed,
        // so Analysed cannot be used to wait for it.
        model.m_hpip.m_pAppData.onJobErrorEventHandler += (j, ok) => failed.Set();
        string missing = Path.Combine(NewFolder(), "gone.pdf");
        Job broken = model.packageRepository.Packages[0].JobRepository.AddNewFile(new InputFile(missing, "gone.pdf", false, InputFile.ScaleMode.AsSpecifiedByFile), "test");
        Assert.True(failed.WaitOne(10000));
        Assert.IsType<JobStateAnalyzing>(broken.State);
        Assert.Empty(broken.JobPages);
    }

    [Fact]
    public void Printers_ListStatusMediaDiscoveryAndRolls()
    {
        StartupModel model = Start();
        IPrinter plotter = model.m_printerRepository.Printers[0];
        // Only the engine's two printers are listed; the device becomes a printer only once
        // discovery commits it.
        Assert.Equal(new[] { "Plotter", "Office" }, model.m_printerRepository.Printers.Select(p => p.FriendlyName));
        // Office has smallFormat set in the engine file and comes out as SmallFormatPrinter.
        Assert.IsType<SmallFormatPrinter>(model.m_printerRepository.Printers[1]);
        Assert.Equal("T1300", plotter.ModelName);
        Assert.Equal("FW-1", plotter.FWVersion);
        Assert.Equal("SN-1", plotter.SerialNumber);
        Assert.True(plotter.CheckIsAlive());
        // Office has no alive attribute, and its check fails.
        Assert.False(model.m_printerRepository.Printers[1].CheckIsAlive());
        List<PaperSource> loaded = plotter.PaperSourceList;
        Assert.Equal("36 inch roll", loaded[0].SizeName);
        Assert.False(loaded[0].IsWidthNotSupported);
        // The second loaded roll is marked as unsupported in width and not ready.
        Assert.True(loaded[1].IsWidthNotSupported);
        Assert.False(loaded[1].Ready);
        // The sheet source gives the manual-feed list its one size, A4.
        Assert.Equal("A4", Assert.Single(plotter.ManualFeedList).SizeName);

        var discoverer = new Discoverer(model.m_printerRepository);
        var worker = new BackgroundWorker { WorkerReportsProgress = true };
        Assert.Equal("DesignJet Z", discoverer.RunDiscovery(IPAddress.Parse("127.0.0.9"), worker).FriendlyName);
        // Discovery by address answers only at the device's address; any other address gives null.
        Assert.Null(discoverer.RunDiscovery(IPAddress.Parse("127.0.0.8"), worker));
        Assert.Equal("SN-9", discoverer.RunDiscovery("dj-z.example", worker).SerialNumber);
        DriverlessPrinter found = Assert.Single(discoverer.RunGlobal(worker));
        // Commit adds the found device, and the repository shows it only after Refresh, as the
        // third printer.
        Assert.True(discoverer.Commit(found));
        model.m_printerRepository.Refresh();
        Assert.Equal("FW-9", model.m_printerRepository.Printers[2].FWVersion);

        // RollRepository lists the standard rolls, and the 36 inch roll is 914.4 mm wide.
        PaperSource roll = new RollRepository().RollSizes.Single(r => r.SizeName == "36 inch roll");
        Assert.Equal(914.4, roll.WidthMM, 1);
        Assert.Equal(EMediaSourceType.Roll, roll.MediaSourceType);
    }

    [Fact]
    public void PrintQueue_PrintsTwoPagesToALocalPrinterAndSavesToFile()
    {
        StartupModel model = Start();
        Job job = Analysed(model, Pdf(NewFolder(), 2));
        foreach (Page page in job.JobPages)
        {
            page.PageSettings.Copies = 2;
        }
        // The second page turned, set to A2 and on the printer's second roll.
        job.JobPages[1].PageSettings.Rotation = 90;
        // PaperSourceList[1] is the roll numbered 2, which the ticket reports as roll=2.
        job.JobPages[1].PageSettings.PaperSource = model.m_printerRepository.Printers[0].PaperSourceList[1];
        job.JobPages[1].PageSettings.PrintSize = new PrintSize("ISO A2", Paper.PaperStandard.ISO_A, 420, 594, PrintSize.EType.REAL);
        var manager = new JobManager();
        // An AutoResetEvent resets itself when WaitOne returns, so the same event serves the save
        // run below.
        var done = new AutoResetEvent(false);
        manager.JobCompleted += (s, e) => done.Set();
        var data = new JobManager.PrintingJobData(model.m_hpip.m_pAppData, model.m_printerRepository.Printers[0], null,
            model.serverConnection.GetHeleniProxy(), "Package", "ann", false, false, false, null);
        data.Add(new JobManager.JobsPagesData(job, job.JobPages));
        manager.Queue(data);
        manager.Run();
        Assert.True(done.WaitOne(10000));
        string spooled = Path.Combine(HPIP.Engine.Folder, "spool", "Plotter", job.JobID + "_plan.pdf");
        Assert.True(File.Exists(spooled));
        string[] ticket = File.ReadAllLines(spooled + ".ticket");
        // Three ticket lines for two pages; the last one, index 2, carries the second page's
        // copies, rotation, size in mm and roll.
        Assert.Equal(3, ticket.Length);
        Assert.Contains("copies=2", ticket[2]);
        Assert.Contains("rotation=90", ticket[2]);
        Assert.Contains("size=420x594", ticket[2]);
        Assert.Contains("roll=2", ticket[2]);
        Assert.IsType<JobStateReady>(job.State);

        string folder = NewFolder();
        // No engine data, printer or proxy: the ninth argument true, together with a folder, saves
        // the job's file there instead of printing it.
        var save = new JobManager.PrintingJobData(null, null, null, null, "Package", "ann", false, false, true, folder);
        save.Add(new JobManager.JobsPagesData(job, job.JobPages));
        manager.Queue(save);
        manager.Run();
        Assert.True(done.WaitOne(10000));
        // The saved copy keeps the source name plan.pdf and the source's content.
        Assert.Equal(File.ReadAllText(job.Path), File.ReadAllText(Path.Combine(folder, "plan.pdf")));
    }

    [Fact]
    public void LocalCopyAndCsvImport()
    {
        StartupModel model = Start();
        Job job = Analysed(model, Pdf(NewFolder(), 1));
        string folder = NewFolder();
        // Execute copies each job's file into the folder and returns true.
        Assert.True(model.saveCopy.Execute(new List<Job> { job }, folder));
        Assert.True(File.Exists(Path.Combine(folder, "plan.pdf")));
        // A folder that does not exist makes Execute return false.
        Assert.False(model.saveCopy.Execute(new List<Job> { job }, Path.Combine(folder, "none")));

        // The column indexes are zero-based and the header row is skipped. The row with no email
        // column is left out, as the expected list shows.
        var importer = new CSVContactsImporter
        {
            Reader = new StringReader("First,Last,Email\nAnn,Lee,ann@example.com\nBob,Roe\nCid,Poe,cid@example.com\n"),
            HasHeader = true, FirstNameRow = 0, LastNameRow = 1, EmailRow = 2
        };
        Assert.True(importer.Parse());
        Assert.Equal(new[] { "Ann Lee ann@example.com", "Cid Poe cid@example.com" },
                     importer.GetContacts().Select(c => c.FirstName + " " + c.LastName + " " + c.Email));
    }

    internal static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port. The listener stops at once, and only
        // the number is returned for another listener to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void Firmware_IsDownloadedWithItsHashCheckedAndUploadedToThePrinterPort()
    {
        // 300 000 bytes, each i × 7 cut to a byte by the cast.
        byte[] firmware = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
        // The MD5 of the body as 32 uppercase hex digits, with BitConverter's hyphens removed.
        string md5 = BitConverter.ToString(MD5.Create().ComputeHash(firmware)).Replace("-", "");
        int httpPort = FreePort();
        var http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
        http.Start();
        // Serves the same body for any path until the listener stops. GetContext then throws
        // HttpListenerException, which is swallowed so the loop can see IsListening false; the
        // thread is a background thread, so it cannot keep the process alive.
        new Thread(() =>
        {
            while (http.IsListening)
            {
                try
                {
                    HttpListenerContext context = http.GetContext();
                    context.Response.ContentLength64 = firmware.Length;
                    context.Response.OutputStream.Write(firmware, 0, firmware.Length);
                    context.Response.Close();
                }
                catch (HttpListenerException) { }
            }
        }) { IsBackground = true }.Start();

        // Runs one download into a new MemoryStream with the given hash and waits up to 10 s for
        // the completion callback; progress reports are ignored.
        Func<string, FirmwareDownloadResult> download = hash =>
        {
            FirmwareDownloadResult result = null;
            var finished = new ManualResetEvent(false);
            new FirmwareDownload(new MemoryStream(), new RealWebRequest(new Uri("http://127.0.0.1:" + httpPort + "/fw.plt"), "test"), hash)
                .StartDownloadAsync(r => { result = r; finished.Set(); }, p => { });
            Assert.True(finished.WaitOne(10000));
            return result;
        };
        // The first download is checked against a hash the test expects not to match.
        Assert.False(download("00000000000000000000000000000000").IsDownloadedCorrectly);
        FirmwareDownloadResult downloaded = download(md5);
        http.Stop();
        // Only a download whose hash matched is marked correct, and its Stream is what is uploaded
        // next.
        Assert.True(downloaded.IsDownloadedCorrectly);

        // Plays the printer's port: one accepted connection, read to its end.
        var printer = new TcpListener(IPAddress.Loopback, 0);
        printer.Start();
        var received = new MemoryStream();
        // CopyTo returns once the uploader closes the connection, so a completed Join shows that
        // every byte was read.
        var reader = new Thread(() => { using (TcpClient client = printer.AcceptTcpClient()) client.GetStream().CopyTo(received); });
        reader.Start();
        bool? uploaded = null;
        var sent = new ManualResetEvent(false);
        new FirmwareUpload(downloaded.Stream, new TCPSocket("127.0.0.1", ((IPEndPoint)printer.LocalEndpoint).Port))
            .StartUploadAsync(ok => { uploaded = ok; sent.Set(); }, p => { });
        Assert.True(sent.WaitOne(10000));
        Assert.True(reader.Join(10000));
        printer.Stop();
        Assert.True(uploaded);
        // The printer received exactly the bytes that were downloaded.
        Assert.Equal(firmware, received.ToArray());
    }

    [Fact]
    public void Commands_ReadThePlugInTicketAndAPackageIntoFilesToAdd()
    {
        string folder = NewFolder();
        string pdf = Pdf(folder, 1);
        string ticket = Path.Combine(folder, "hpip2input.tmp");
        // true marks the file for deletion after printing, as the parsed InputFile shows.
        Assert.True(new SolvoDex.HPIPUtility().GenerateHPIPTicket(folder, new List<string> { pdf }, "Plotter", true, ticket));
        var command = new CommandXml(ticket);
        Assert.True(command.Parse());
        InputFile file = Assert.Single(command.JobList);
        Assert.Equal(pdf, file.FileName);
        // The display name is the file name without its extension.
        Assert.Equal("plan", file.DisplayName);
        Assert.True(file.DeleteAfterPrinting);
        Assert.Equal("Plotter", command.TargetPrinter);
        Assert.Equal("AutoCAD", command.InvokingApplication);
        Assert.Equal("Plotter", CommandXml.GetTargetPrinterName(ticket));
        // CommandXmlV does not accept this ticket.
        Assert.False(new CommandXmlV(ticket).Parse());

        var jobs = new List<HeleniEvent.JobToUpload> { new HeleniEvent.JobToUpload { JobName = "Ground floor", Path = pdf } };
        // CreatePrintPackage returns the path of the package file, which holds the listed job
        // files and the metadata entry.
        string package = PackageUtils.CreatePrintPackage(jobs, "Site plan", "Plotter", "ann", PackageUtils.CreateMetadataFileName("Site plan", "<Job />"));
        var packageCommand = new CommandPackage(package, null);
        Assert.True(packageCommand.Parse());
        // Parse reads the package, and Process extracts the job's file to a path of its own whose
        // content matches the source.
        Assert.True(packageCommand.Process());
        InputFile packaged = Assert.Single(packageCommand.JobList);
        Assert.Equal("Ground floor", packaged.DisplayName);
        Assert.Equal(File.ReadAllText(pdf), File.ReadAllText(packaged.FileName));
        // A ticket file is not accepted as a package.
        Assert.False(new CommandPackage(ticket, null).Parse());
    }
}
