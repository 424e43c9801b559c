using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using GalbeLix;
using GalbeLix.FirmwareUpgrade;
using Newtonsoft.Json.Linq;
using SolvoDex.Model;
using SolvoDex.Model.FirmwareUpgrade;
using SolvoDex.ViewModel.Firmware;
using Xunit;

/// <summary>
/// The print app (GalbeLix, WPF): the parts of its jobs that need no WPF at run time, through the
/// program's own classes as App and TurboTajFirmwareUpdateService join them.
/// </summary>
public class Part011Tests
{
    /// <summary>
    /// The start-up's update check: the installed drivers and this version are posted to the
    /// settings' update URL; a newer version offered there is an update, the current one is not.
    /// </summary>
    [Fact]
    public void UpdateCheck_OffersANewerVersionAndNoneWhenCurrent()
    {
        string folder = Part014Tests.NewFolder();
        string url = "http://127.0.0.1:" + Part014Tests.FreePort() + "/";
        File.WriteAllText(Path.Combine(folder, "settings.xml"), "<ApplicationSettingsData><UpdateInfoURL>" + url + "version</UpdateInfoURL></ApplicationSettingsData>");
        var settings = new ApplicationSettings(Path.Combine(folder, "settings.xml"), new Metric(Path.Combine(folder, "Metrics")));
        Version current = typeof(JSONUpdateMgr).Assembly.GetName().Version;
        string offered = null;
        JObject posted = null;
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    posted = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    byte[] reply = Encoding.UTF8.GetBytes(new JObject { ["Version"] = offered, ["Uri"] = url + "offer" }.ToString());
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
        }) { IsBackground = true }.Start();
        var printers = new List<JSONPrinterInfo> { new JSONPrinterInfo { PrinterModel = "DJ T1300 PS", DriverVersion = DriverUtils.ConvertDriverVersion(0x0001000200030004).ToString() } };

        offered = new Version(current.Major, current.Minor, current.Build, current.Revision + 1).ToString();
        JSONUpdateMgrResponse newer = new JSONUpdateMgr().IsNewVersionAvailable(printers, settings, "test agent");
        offered = current.ToString();
        JSONUpdateMgrResponse same = new JSONUpdateMgr().IsNewVersionAvailable(printers, settings, "test agent");
        http.Stop();

        Assert.True(newer.UpdateAvailable);
        Assert.Equal(url + "offer", newer.Uri);
        Assert.False(same.UpdateAvailable);
        Assert.Equal(current.ToString(), (string)posted["Version"]);
        Assert.Equal("1.2.3.4", (string)posted["Printers"][0]["DriverVersion"]);
        Assert.Null(new JSONUpdateMgr().IsNewVersionAvailable(printers, settings, "test agent"));
    }

    /// <summary>
    /// The wizard's window and pages as the controller sees them (the program's are WPF's).
    /// </summary>
    class Window : INavigationWindow
    {
        public bool Shown, Closed;
        public IWindow WindowOwner { get; set; }
        public WindowStartupLoc WindowStartupLoc { get; set; }
        public object DataContext { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public object Content { get; set; }
        public bool? ShowDialog() { Shown = true; return null; }
        public void Close() { Closed = true; }
    }

    class Page : ICancelPage
    {
        public string Name;
        public object DataContext { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public IFirmwareUpgradeController Controller { get; set; }
    }

    class Internet : IInternetChecker
    {
        public bool IsConnectedToInternet { get; set; }
    }

    /// <summary>
    /// The firmware upgrade wizard: without the internet it goes to the no-connection page, whose
    /// cancel asks and can be left; with it the firmware is downloaded from the server, its hash
    /// checked, and the upload page comes. (The upload view model's end asks WPF's CommandManager
    /// to requery, which is not here: the upload itself is the next test's.)
    /// </summary>
    [Fact]
    public void FirmwareUpgrade_WalksTheWizardFromNoConnectionToTheUploadPage()
    {
        SynchronizationContext.SetSynchronizationContext(new Part014ViewModelTests.DispatcherContext(Dispatcher.CurrentDispatcher));
        byte[] firmware = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        string md5 = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(firmware)).Replace("-", "");
        var http = new HttpListener();
        string url = "http://127.0.0.1:" + Part014Tests.FreePort() + "/";
        http.Prefixes.Add(url);
        http.Start();
        http.BeginGetContext(Part014ViewModelTests.Serve, new object[] { http, firmware });

        var stream = new MemoryStream();
        var internet = new Internet();
        var download = new FirmwareDownloadViewModel(new FirmwareDownload(stream, new RealWebRequest(new Uri(url + "fw.plt"), "test"), md5), internet);
        var upload = new FirmwareUploadViewModel(new FirmwareUpload(stream, new TCPSocket("127.0.0.1", 9100)));
        var owner = new Window { Top = 100, Left = 100, Height = 600, Width = 800 };
        var window = new Window { WindowOwner = owner };
        var controller = new FirmwareUpgradeController(download, upload, window,
            () => new Page { Name = "download", Height = 200, Width = 300 }, () => new Page { Name = "upload", Height = 200, Width = 300 },
            () => new Page { Name = "cancel", Height = 200, Width = 300 }, () => new Page { Name = "no connection", Height = 200, Width = 300 });
        download.Controller = controller;
        upload.Controller = controller;
        Func<string> page = () => ((Page)window.Content).Name;

        controller.DownloadFirmwareCommand.Execute(null);
        Assert.True(window.Shown);
        Assert.Equal(new[] { "download", "300", "350" }, new[] { page(), window.Top.ToString(), window.Left.ToString() });
        download.DownloadCommand.Execute(null);
        Assert.Equal(ControllerState.NoConnection, controller.State);
        controller.CancelNoConnectionCommand.Execute(null);
        Assert.Equal("cancel", page());
        Assert.False(controller.UploadFirmwareCommand.CanExecute(null));
        controller.NoConnectionCommand.Execute(null);
        Assert.Equal("no connection", page());

        internet.IsConnectedToInternet = true;
        controller.DownloadFirmwareCommand.Execute(null);
        Part014ViewModelTests.PumpUntil(() => controller.State == ControllerState.UploadingFirmware);
        Assert.Equal("upload", page());
        http.Stop();
        Assert.Equal(firmware, stream.ToArray());
        Assert.False(controller.FirmwareUpgradeProcessCompletedSuccesfully);
    }

    /// <summary>
    /// The firmware goes to port 9100 of a driverless printer (a listener here); that of a printer
    /// that is not driverless goes through its queue (DriverSocket, on the spooler's stand-in); a
    /// printer that the spooler does not have cannot be opened.
    /// </summary>
    [Fact]
    public void FirmwareUpload_GoesToThePrintersPortOrThroughItsQueue()
    {
        var printer = new TcpListener(IPAddress.Loopback, 0);
        printer.Start();
        var received = new MemoryStream();
        var closed = new ManualResetEvent(false);
        printer.BeginAcceptTcpClient(result =>
        {
            using (TcpClient client = printer.EndAcceptTcpClient(result)) client.GetStream().CopyTo(received);
            closed.Set();
        }, null);
        byte[] sent = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        bool? toPort = null;
        new FirmwareUpload(new MemoryStream(sent), new TCPSocket("127.0.0.1", ((IPEndPoint)printer.LocalEndpoint).Port)).StartUploadAsync(ok => toPort = ok, progress => { });
        Part014ViewModelTests.PumpUntil(() => toPort != null);
        Assert.True(toPort);
        Assert.True(closed.WaitOne(10000));
        printer.Stop();
        Assert.Equal(sent, received.ToArray());

        string config = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".config", "Win32");
        Directory.CreateDirectory(config);
        File.WriteAllText(Path.Combine(config, "winspool.txt"), "printer\tPlotter\tHP DesignJet T1300 PS\tUSB001\t0\t1.0.0.0\n");
        byte[] firmware = Enumerable.Range(0, 100000).Select(i => (byte)(i * 3)).ToArray();
        bool? uploaded = null;
        new FirmwareUpload(new MemoryStream(firmware), new DriverSocket("Plotter")).StartUploadAsync(ok => uploaded = ok, progress => { });
        Part014ViewModelTests.PumpUntil(() => uploaded != null);

        Assert.True(uploaded);
        Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(config, "spool", "Plotter")));
        Assert.False(new DriverSocket("Elsewhere").Open());
    }
}
