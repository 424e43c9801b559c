/*
 * Runs the uploader against UploaderHost's service. The first test turns the traces setting on
 * only for startup, waits for the traces window, signs in and checks the logged request and
 * response, with the password masked. The second drives WebApiCommander directly to check that
 * CancelUpload after an upload has already ended, successfully or not, does not stop the next
 * package from being announced.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ObvaTo;
using Xunit;

public class Part017Tests : IDisposable
{
    readonly UploaderHost m_host = new UploaderHost();

    public void Dispose() { m_host.Dispose(); }

    [Fact]
    public void TracesWindow_ShowsTheRequestsWhenTracesAreOn()
    {
        // The setting is reset in finally right after Start, so it only affects this start and not
        // later hosts.
        UploaderHost.SetSetting("traces", 1);
        try { m_host.Start(); }
        finally { UploaderHost.SetSetting("traces", 0); }
        UploaderHost.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Name == "TracesWindow"));
        Form window = Application.OpenForms.Cast<Form>().Single(f => f.Name == "TracesWindow");
        try
        {
            Assert.True(window.Visible);
            m_host.SignIn("ann@example.com", "s3cret");
            // The text box belongs to the window's UI thread, so its text is read through Invoke.
            string traces = (string)window.Invoke((Func<string>)(() => window.Controls["textBoxTraces"].Text));
            Assert.Contains("POST http://" + m_host.ServiceUri + "/heleni/login", traces);
            Assert.Contains("password=******", traces);
            Assert.DoesNotContain("s3cret", traces);
            Assert.Contains("<entry key=\"userid\">u1</entry>", traces);
        }
        // Closing it only minimizes it, as for the user.
        finally { window.Invoke((Action)window.Dispose); }
    }

    [Fact]
    public void CancelUpload_AfterTheUploadEndedByItself_LeavesTheNextUploadGoing()
    {
        var commander = new WebApiCommander();
        string session, user;
        WebApiCommander.TaskCompletion completion;
        Assert.True(commander.Autenticate("ann@example.com", "s3cret", false, out session, out user, out completion));
        Assert.True(commander.AnnounceUpload(UploaderHost.Package("Plan", 100), out completion));
        commander.StartUpload(UploaderHost.Package("Plan", 100), false);
        Assert.True(commander.UploadSucessfull());
        // The upload already reported success, so this cancel has nothing left to stop.
        commander.CancelUpload(out completion);

        // The next package in the queue is announced in full.
        Assert.True(commander.AnnounceUpload(UploaderHost.Package("Next", 100), out completion), completion.ToString());

        // Nor does one that ended without sending a byte (its announce refused: not a package).
        string broken = System.IO.Path.GetTempFileName();
        // GetTempFileName creates an empty file, which the service refuses to announce.
        Assert.False(commander.AnnounceUpload(broken, out completion));
        commander.StartUpload(UploaderHost.Package("Plan", 100), false);
        Assert.False(commander.UploadSucessfull());
        commander.CancelUpload(out completion);
        Assert.True(commander.AnnounceUpload(UploaderHost.Package("Next", 100), out completion), completion.ToString());
    }
}
