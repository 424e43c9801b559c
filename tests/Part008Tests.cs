/*
 * Drives the uploader program end to end inside the test process: sign-in, uploads, the package
 * viewer, single-instance start, and the registry channels through which other programs command
 * it. CyriZoRun builds one run: it seeds the registry and a local HTTP server from a temporary
 * users file, starts the web-API shell from the program's folder, and shows the upload dialog,
 * while a WinForms timer answers every sign-in dialog and message box. Tests wait by pumping this
 * thread's messages until a condition holds. Dispose must come last: it closes through the tray
 * handler, shuts the helper down and restores folder and context.
 */
extern alias CyriZo;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Coordinator = CyriZo::SyveLor.Coordinator;
using Status = CyriZo::SyveLor.Coordinator.UserSessionStatus;
using Upload = CyriZo::SyveLor.Coordinator.UploadStatus;

/// <summary>
/// CyriZo.exe as its Main joins it, in this process: the cloud stand-in on a free port, the
/// settings pointing at it, the helper ObvaToShell.exe started from the program's folder by
/// WebAPIShell, the coordinator and the upload dialog with its workers. The test pumps the
/// dialog's messages and plays the user on the dialogs that open.
/// </summary>
sealed class CyriZoRun : IDisposable
{
    /// <summary>
    /// Four folders above the test assembly is the repository root; the constructor makes the
    /// program's build folder under it the working folder while the shell starts.
    /// </summary>
    public static readonly string Folder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(CyriZoRun).Assembly.Location), "../../../../008_GalriRix/bin/Debug/net48"));
    public static readonly string Storage = UploaderHost.Storage;
    public readonly CloudServer.Server Server;
    public readonly StringWriter ServerLog = new StringWriter();
    /// <summary>
    /// Shared with the dialog, which gets it by ref; tests read session and upload state from it.
    /// </summary>
    public Coordinator Coordinator = new Coordinator();
    public readonly Form Dialog;
    /// <summary>
    /// Used for the next sign-in dialog only: PlayTheUser puts the right password back after
    /// filling it in, so setting a wrong one makes exactly one attempt fail.
    /// </summary>
    public string Password = "s3cret";
    public bool RememberMe;
    readonly object m_shell;
    /// <summary>
    /// Ticks every 100 ms on this thread, so it only answers dialogs while the test pumps messages.
    /// </summary>
    readonly System.Windows.Forms.Timer m_user = new System.Windows.Forms.Timer { Interval = 100 };
    /// <summary>
    /// Captured before the constructor clears it, so Dispose can restore it.
    /// </summary>
    readonly SynchronizationContext m_testContext = SynchronizationContext.Current;
    readonly string m_testDirectory = Environment.CurrentDirectory;

    public CyriZoRun()
    {
        // Each run starts from empty storage and no saved channel or account keys; the users file
        // holds one verified user with one contact.
        UploaderHost.DeleteStorage();
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Fabrikam", false);
        string cloud = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cloud);
        File.WriteAllText(Path.Combine(cloud, "users.xml"), "<users><user name='ann@example.com' password='s3cret' id='u1' verified='true'><contact name='Bob' email='bob@example.com' /></user></users>");
        // Port 0 lets the system choose a free loopback port; the listener is stopped at once so
        // the server can bind that number.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string server = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // Log writes are synchronized because the server writes from its own threads while tests
        // read the log with ToString.
        Server = new CloudServer.Server(Path.Combine(cloud, "users.xml"), Path.Combine(cloud, "uploads")) { Log = TextWriter.Synchronized(ServerLog) };
        Server.Start("http://" + server + "/");
        SetServer(server);

        // The dialog's workers post their completion to the dialog's thread, not to the test's.
        SynchronizationContext.SetSynchronizationContext(null);
        // The working folder is switched before the shell is created and put back in Dispose.
        Environment.CurrentDirectory = Folder;
        Assembly cyrizo = typeof(Coordinator).Assembly;
        // The shell type is found by name and created with its non-public constructor allowed.
        m_shell = Activator.CreateInstance(cyrizo.GetType("WebAPIClient.WebAPIShell"), true);
        // Init reports failure text through its by-ref argument; reflection copies it back into
        // init[0], which becomes the assertion message.
        object[] init = { "" };
        Assert.True((bool)m_shell.GetType().GetMethod("Init").Invoke(m_shell, init), (string)init[0]);
        // GetCommander hands the commander back the same way, through commander[0].
        object[] commander = { null };
        m_shell.GetType().GetMethod("GetCommander").Invoke(m_shell, commander);
        var webApi = (CyriZo::WebAPIClient.WebAPICommander)commander[0];
        webApi.SetCertificate(Path.Combine(Folder, "helenica.pem"));
        Coordinator.SetWebAPI(ref webApi);
        m_user.Tick += PlayTheUser;
        m_user.Start();
        Dialog = new CyriZo::GalriRix.UploadDialog(ref Coordinator);
        Dialog.Show();
    }

    /// <summary>
    /// The server the uploader names (its own setting) and the web-API client's plain http.
    /// </summary>
    public static void SetServer(string server)
    {
        // The uploader's server setting is written first and InitDefaultValues is called only
        // afterwards; the http flag, a DWord of 1, goes under a second key for the web-API client.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Velvito-Calmelix\HPrintUploader"))
            key.SetValue("Default-ServerURL", server);
        EldaRel.ConfigRegistry.InitDefaultValues();
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MellaDor\HPrintUploader"))
            key.SetValue("http", 1, RegistryValueKind.DWord);
    }

    void PlayTheUser(object sender, EventArgs e)
    {
        // Copied to an array because closing a message box changes Application.OpenForms while it
        // is walked.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
        {
            // Each sign-in dialog gets the user, the current password and the remember-me choice,
            // and is accepted by setting DialogResult, which ends its modal loop.
            if (form is CyriZo::GalriRix.AutenticationDlg)
            {
                form.Controls["textBoxUserName"].Text = "ann@example.com";
                form.Controls["textBoxPassword"].Text = Password;
                ((CheckBox)form.Controls["checkBoxRememberMe"]).Checked = RememberMe;
                Password = "s3cret";
                form.DialogResult = DialogResult.OK;
            }
            else if (form.GetType().Name == "MessageBoxForm")
            {
                // Message boxes are dismissed unread; tests check the dialog's labels instead.
                form.Close();
            }
        }
    }

    public T Control<T>(string name) where T : Control
    {
        // Nested controls are searched too; an unknown name throws on [0] rather than giving null.
        return (T)Dialog.Controls.Find(name, true)[0];
    }

    public Upload Upload()
    {
        // Only the status is returned; completion and package are filled by GetUploadInfo and
        // dropped.
        Upload status = 0;
        CyriZo::SyveLor.Coordinator.UploadTaskCompletion completion = 0;
        string package = "";
        Coordinator.GetUploadInfo(ref status, ref completion, ref package);
        return status;
    }

    public void Pump(Func<bool> until, int seconds = 60, int stepMs = 20)
    {
        // The condition is checked before each wait, so one that already holds returns at once;
        // with the defaults it is polled about every 20 ms for up to 60 s, and a timeout fails the
        // test through Assert.
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!until())
        {
            Assert.True(DateTime.Now < end, "timed out");
            // DoEvents runs the dialog's and the timer's messages on this thread; without it
            // worker completions and the user's answers never arrive.
            Application.DoEvents();
            Thread.Sleep(stepMs);
        }
    }

    public void Click(string menuItem)
    {
        // Menu and button handlers are private instance methods, found by name and called with a
        // null sender and empty event args as a click would.
        Dialog.GetType().GetMethod(menuItem, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Dialog, new object[] { null, EventArgs.Empty });
    }

    public static string NewPackage(string name, int bytes)
    {
        // The package is a zip holding a manifest that names one job and the job file 1.plt,
        // stored uncompressed so the file grows with bytes; the cancel test uses 60,000,000 bytes
        // so its upload is still running when Cancel is pressed.
        string package = Path.Combine(Path.GetTempPath(), name + ".pkg");
        using (var zip = new ZipArchive(new FileStream(package, FileMode.Create), ZipArchiveMode.Create))
        {
            using (var manifest = new StreamWriter(zip.CreateEntry("package.xml").Open()))
                manifest.Write("<package name='" + name + "'><job name='" + name + ".plt' author='' file='1.plt' /></package>");
            using (Stream job = zip.CreateEntry("1.plt", CompressionLevel.NoCompression).Open())
                job.Write(new byte[bytes].Select((b, i) => (byte)(i * 7919 >> 3)).ToArray(), 0, bytes);
        }
        return package;
    }

    /// <summary>
    /// A peer program's command on one of the uploader's channels (AccountIPC, RepositoryIPC):
    /// posted with the pending status, answered with Ok (1) or ProcessFailed (2) and a result.
    /// </summary>
    public string Peer(string channel, string command, out int status, params string[] parameters)
    {
        // Each channel is a key under the user's hive: Params are joined with newlines, Return is
        // cleared and Command set, and Status 0 is written last to mark the request pending.
        string path = @"Software\Fabrikam\SolvoDexUploader\" + channel;
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
        {
            key.SetValue("Params", string.Join("\n", parameters));
            key.SetValue("Return", "");
            key.SetValue("Command", command);
            key.SetValue("Status", 0, RegistryValueKind.DWord);
        }
        int answered = 0;
        // Pumped so the uploader in this process can take and answer the request; a Status that is
        // missing or not a DWord reads as 0 and keeps the wait going.
        Pump(() =>
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                answered = key.GetValue("Status") is int s ? s : 0;
            return answered != 0;
        });
        status = answered;
        // Return is read only once Status is nonzero, e.g. status 2 with Return "1" when nobody is
        // signed in.
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            return (string)key.GetValue("Return");
    }

    /// <summary>
    /// This run's helper, known by its sandbox (HOME): the machine is shared with other runs.
    /// </summary>
    public static Process Helper()
    {
        // The trailing NUL matches the separator of /proc/<id>/environ, so HOME=/a matches the
        // entry HOME=/a but not HOME=/ab.
        string home = "HOME=" + Environment.GetEnvironmentVariable("HOME") + "\0";
        // A helper is a mono-sgen process that loaded ObvaToShell.exe; a process that exited or
        // cannot be read throws and counts as no match, and null means none was found.
        return Process.GetProcessesByName("mono-sgen").FirstOrDefault(p =>
        {
            try { return p.Modules.Cast<ProcessModule>().Any(m => m.ModuleName == "ObvaToShell.exe") && File.ReadAllText("/proc/" + p.Id + "/environ").Contains(home); }
            catch (Exception) { return false; }
        });
    }

    /// <summary>
    /// The tray menu's Close: the session is closed, the workers stop, the dialog closes; then, as
    /// Main ends, the helper is shut down.
    /// </summary>
    public void Dispose()
    {
        try
        {
            // The dialog may already be disposed; then only the helper is shut down.
            if (!Dialog.IsDisposed)
            {
                // A contacts update that ends after the close request would write over it.
                Pump(() => Coordinator.GetUserSessionStatus() != Status.RequestedContactsUpdate);
                // The same handler the tray menu's Close runs.
                Click("closeToolStripMenuItem_Click");
                Pump(() => Dialog.IsDisposed);
            }
            // ShutDown follows the dialog's disposal, as at the end of Main; a false result fails
            // the test.
            Assert.True((bool)m_shell.GetType().GetMethod("ShutDown").Invoke(m_shell, null));
        }
        finally
        {
            // Runs even when a step above fails or times out: the timer and server are stopped and
            // the test's context and working folder put back.
            m_user.Dispose();
            Server.Stop();
            SynchronizationContext.SetSynchronizationContext(m_testContext);
            Environment.CurrentDirectory = m_testDirectory;
        }
    }
}

public class Part008Tests
{
    /// <summary>
    /// Reads one value of the KeyIPC channel; null means the key does not exist, and an existing
    /// key without the value gives an empty string from Convert.ToString.
    /// </summary>
    static string IPC(string value)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fabrikam\SolvoDexUploader\KeyIPC"))
            return key == null ? null : Convert.ToString(key.GetValue(value));
    }

    [Fact]
    public void Start_OneCopy_OnlyWithTheCertificate_StartsTheHelperWithTheServer()
    {
        // No helper of this sandbox may be running before the program starts.
        Assert.Null(CyriZoRun.Helper());
        // The program is copied to a fresh folder so its certificate can be added there without
        // touching the build output.
        string copy = Path.Combine(Path.GetTempPath(), "CyriZo-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(copy);
        foreach (string file in Directory.GetFiles(CyriZoRun.Folder)) File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
        // Cleared so any command seen later was posted by these launches.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Fabrikam", false);
        CyriZoRun.SetServer("127.0.0.1:9");
        var start = new ProcessStartInfo("mono", "CyriZo.exe") { WorkingDirectory = copy, UseShellExecute = false };

        // Without its certificate it says so and starts nothing.
        using (Process refused = Process.Start(start))
        {
            // After four seconds the program must still be running yet have posted no command.
            Thread.Sleep(4000);
            Assert.False(refused.HasExited);
            Assert.Null(IPC("Command"));
            refused.Kill();
        }

        File.WriteAllText(Path.Combine(copy, "helenica.pem"), "");
        using (Process first = Process.Start(start))
        {
            try
            {
                // Polls up to 300 × 100 ms, 30 s in all, for the certificate to be passed on; the
                // path is expected with a backslash separator.
                for (int i = 0; i < 300 && IPC("Command") != "SetCertificate"; i++) Thread.Sleep(100);
                Assert.Equal(copy + @"\helenica.pem", IPC("Params"));
                Assert.NotNull(CyriZoRun.Helper());
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MellaDor\HPrintUploader"))
                    Assert.Equal("127.0.0.1:9", key.GetValue("Default-ServerURL"));

                // A second launch must exit within 15 s while the first keeps running: only one
                // copy runs.
                using (Process second = Process.Start(start))
                {
                    Assert.True(second.WaitForExit(15000));
                }
                Assert.False(first.HasExited);
            }
            finally
            {
                // The program and its helper are killed even when an assertion failed.
                first.Kill();
                CyriZoRun.Helper()?.Kill();
            }
        }
    }

    [Fact]
    public void SignIn_FromTheDialog_WrongPasswordShowsItsMessage_RememberMe_SignOut_ShutsTheHelperDown()
    {
        using (var run = new CyriZoRun())
        {
            // The first sign-in dialog gets the wrong password; PlayTheUser answers the next one
            // with the right password.
            run.Password = "wrong";
            run.RememberMe = true;
            run.Coordinator.RequestSignIn();
            // The server rejects the first attempt before the dialog shows its message.
            run.Pump(() => run.ServerLog.ToString().Contains("BadAuthentication"));
            run.Pump(() => run.Control<Label>("textBoxUserSessionStatus").Text == "Invalid user name or password");
            // The credentials are asked again, and this time they are right.
            run.Pump(() => run.Coordinator.IsUserLogged());
            run.Pump(() => run.Control<Label>("textBoxUserSessionStatus").Text == "Signed in as ann@example.com");
            // With remember-me checked, the user name is saved under the uploader's settings key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Velvito-Calmelix\HPrintUploader"))
                Assert.Equal("ann@example.com", key.GetValue("Default-User"));

            // Sign-out is requested by setting the session status; the server logs the logout
            // under the id u1 from users.xml.
            run.Coordinator.SetUserSessionStatus(Status.RequestedSignOut);
            run.Pump(() => run.Coordinator.GetUserSessionStatus() == Status.SignOutSucess);
            Assert.Contains("/heleni/u1/logout", run.ServerLog.ToString());
            Assert.False(run.Coordinator.IsUserLogged());
            // The helper outlives sign-out; only Dispose's ShutDown stops it, checked a second
            // later.
            Assert.NotNull(CyriZoRun.Helper());
        }
        Thread.Sleep(1000);
        Assert.Null(CyriZoRun.Helper());
    }

    [Fact]
    public void Package_IsAnnouncedUploadedWithProgressCompletedAndListed_CancelStopsIt()
    {
        using (var run = new CyriZoRun())
        {
            run.Coordinator.RequestSignIn();
            run.Pump(() => run.Coordinator.IsUserLogged());
            // Copying a package into storage is enough to start its upload once a user is signed
            // in.
            File.Copy(CyriZoRun.NewPackage("Site plan", 300000), Path.Combine(CyriZoRun.Storage, "a.pkg"));
            // The upload is over when the uploaded list appears; the server must have seen
            // announce, upload and complete, and the package has left storage.
            run.Pump(() => File.Exists(Path.Combine(CyriZoRun.Storage, @"Uploaded/uploaded.txt")));
            string log = run.ServerLog.ToString();
            Assert.Contains("/announceupload", log);
            Assert.Contains("/upload ->", log);
            Assert.Contains("/complete ->", log);
            Assert.False(File.Exists(Path.Combine(CyriZoRun.Storage, "a.pkg")));
            // Each line of the list starts with package name and user, separated by semicolons.
            Assert.StartsWith("Site plan;ann@example.com;", File.ReadAllText(Path.Combine(CyriZoRun.Storage, @"Uploaded/uploaded.txt")));
            run.Pump(() => run.Control<Label>("textBoxUploadStatus").Text == "Uploaded successfully Site plan");

            // Cancel, pressed as the upload starts, stops it on the server.
            File.Copy(CyriZoRun.NewPackage("Big plan", 60000000), Path.Combine(CyriZoRun.Storage, "b.pkg"));
            // Polled every millisecond so Cancel is pressed while the upload is in progress.
            run.Pump(() => run.Upload() == Upload.ExecuteProgress, 60, 1);
            run.Click("buttonCancelUpload_Click");
            run.Pump(() => run.ServerLog.ToString().Contains("/cancel ->"));
            run.Pump(() => run.Control<Label>("textBoxUploadStatus").Text == "Successfully cancelled Big plan");
            Assert.False(File.Exists(Path.Combine(CyriZoRun.Storage, "b.pkg")));
        }
    }

    [Fact]
    public void PackageViewer_ListsPendingAndUploaded_DeletesTheCurrentOrAll()
    {
        // No run is built: the viewer works on storage alone, seeded here directly.
        UploaderHost.DeleteStorage();
        Directory.CreateDirectory(Path.Combine(CyriZoRun.Storage, "Uploaded"));
        foreach (string name in new[] { "one", "two", "three" })
        {
            File.Copy(CyriZoRun.NewPackage(name, 10), Path.Combine(CyriZoRun.Storage, name + ".pkg"), true);
            // The 1.1 s gaps give the packages distinct times; the pending list expects one, two,
            // three, not the alphabetical one, three, two.
            Thread.Sleep(1100);
        }
        // One uploaded record, name;user;time, which the viewer lists as "name from user at time".
        File.WriteAllText(Path.Combine(CyriZoRun.Storage, @"Uploaded/uploaded.txt"), "Site plan;ann@example.com;12/14/2026 11:00:00\n");
        var coordinator = new Coordinator();
        // The viewer takes coordinator and uploader process by ref; the queue dialog is marked
        // open as if opened from the dialog.
        var uploader = new CyriZo::FenroNor.UploaderProcess(ref coordinator);
        coordinator.SetQueueDialogOpenStatus(true);
        using (var viewer = new CyriZo::GalriRix.PackageViewer(CyriZoRun.Storage, ref coordinator, ref uploader))
        {
            viewer.Show();
            var pending = (ListBox)viewer.Controls["listBoxPending"];
            Assert.Equal(new[] { "one.pkg", "two.pkg", "three.pkg" }, pending.Items.Cast<string>());
            Assert.Equal(new[] { "Site plan from ann@example.com at 12/14/2026 11:00:00" }, ((ListBox)viewer.Controls["listBoxUploaded"]).Items.Cast<string>());
            ((Button)viewer.Controls["buttonDeleteCurrent"]).PerformClick();
            Assert.Equal(new[] { "two.pkg", "three.pkg" }, pending.Items.Cast<string>());
            ((Button)viewer.Controls["buttonDeleteAll"]).PerformClick();
            Assert.Empty(pending.Items);
            Assert.Empty(Directory.GetFiles(CyriZoRun.Storage, "*.pkg"));
            viewer.Close();
        }
        // Closing the viewer marks the queue dialog closed again in the coordinator.
        Assert.False(coordinator.IsQueueDialogOpen());
    }

    [Fact]
    public void PeerChannels_Account_SignInCurrentUserContactsSignOut_Repository_ShowUploadStatus()
    {
        using (var run = new CyriZoRun())
        {
            int status;
            // Signed out, GetCurrentUserLogged fails with status 2 and returns "1".
            Assert.Equal("1", run.Peer("AccountIPC", "GetCurrentUserLogged", out status));
            Assert.Equal(2, status);
            // The parameters reach the channel as two lines, user then password.
            run.Peer("AccountIPC", "SignIn", out status, "ann@example.com", "s3cret");
            Assert.Equal(1, status);
            run.Pump(() => run.Coordinator.IsUserLogged());
            Assert.Equal("ann@example.com", run.Peer("AccountIPC", "GetCurrentUserLogged", out status));
            // A second sign-in while already signed in returns "3".
            Assert.Equal("3", run.Peer("AccountIPC", "SignIn", out status, "ann@example.com", "s3cret"));

            // The contacts file is removed so the query must write it anew from the server's
            // contact list.
            string contacts = Path.Combine(CyriZoRun.Storage, @"Contacts/contacts.xml");
            File.Delete(contacts);
            // A network change makes the uploader hand the helper the proxy settings again.
            CyriZo::WebAPIClient.WebAPICommander webApi = null;
            Assert.True(run.Coordinator.GetWebAPI(ref webApi));
            Assert.True(webApi.SetProxy());
            run.Coordinator.ReleaseWebAPI();
            Thread.Sleep(16000);
            run.Peer("AccountIPC", "QueryForContacts", out status);
            Assert.Equal(1, status);
            Assert.Contains("bob@example.com", File.ReadAllText(contacts));

            // Hidden so that ShowUploadStatus can be seen to show it again.
            run.Dialog.Hide();
            run.Peer("RepositoryIPC", "ShowUploadStatus", out status);
            Assert.Equal(1, status);
            run.Pump(() => run.Dialog.Visible);

            // Sign-out through the channel also removes the contacts file and leaves nobody signed
            // in.
            run.Peer("AccountIPC", "SignOut", out status);
            run.Pump(() => run.Coordinator.GetUserSessionStatus() == Status.SignOutSucess);
            Assert.False(File.Exists(contacts));
            Assert.Equal("1", run.Peer("AccountIPC", "GetCurrentUserLogged", out status));
        }
    }
}
