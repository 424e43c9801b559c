using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EldaRel;
using ViewModel;
using Xunit;
using Upload = SyveLor.Coordinator.UploadStatus;
using Print = SyveLor.Coordinator.PrintStatus;

/// <summary>
/// The window controller of the tests: records what the view models ask it to show.
/// </summary>
class Controller : IWindowController
{
    public readonly List<string> Calls = new List<string>();

    void Record(string call) { lock (Calls) Calls.Add(call); }

    public bool Called(string call) { lock (Calls) return Calls.Contains(call); }

    public void Start(IHistoryManagerViewModel historyManagerViewModel) { Record("Start"); }
    public void ShowHistoryManager() { Record("ShowHistoryManager"); }
    public void ShowHistory(string userName, string sessionToken) { Record("ShowHistory"); }
    public void ShowAbout() { Record("ShowAbout"); }
    public void ShowSignIn(IHistoryManagerViewModel historyManagerViewModel) { Record("ShowSignIn"); }
    public void ShowCancelAllUploadsDialog() { Record("ShowCancelAllUploadsDialog"); }
    public void ShowUpdateDialog(object updateMgr, ApplicationSettings applicationSettings, string appDataDir, string userAgent) { Record("ShowUpdateDialog"); }
    public bool ShowYesNoDialog(string stringResourceKey) { Record("ShowYesNoDialog"); return true; }
    public void ShowForgotPassword() { Record("ShowForgotPassword"); }
    public void ShowNewToEPrint() { Record("ShowNewToEPrint"); }
    public void ShowBalloonDialog(BalloonStatus status, IUploadViewModel uploadVM) { Record("ShowBalloonDialog " + status + " " + uploadVM.FileName); }
    public void ShowEmailActivationSucess() { Record("ShowEmailActivationSucess"); }
    public void ShowEmailActivationFailed() { Record("ShowEmailActivationFailed"); }
}

/// <summary>
/// The view models of the newer uploader (018) on the program's core, against the cloud stand-in.
/// </summary>
public class Part018Tests : IDisposable
{
    readonly UploaderHost m_host = new UploaderHost();
    readonly Controller m_controller = new Controller();
    readonly HistoryManagerViewModel m_historyManager;

    public Part018Tests()
    {
        m_host.StartProgram(m_controller);
        m_historyManager = m_host.Program.HistoryManager;
        Assert.True(m_controller.Called("Start"));
    }

    public void Dispose() { m_host.Dispose(); }

    void SignIn(string user, string password)
    {
        m_historyManager.SignInCommand.Execute(new LoginInformation { UserName = user, Password = password, SessionExpires = true });
    }

    IUploadViewModel Listed(string name)
    {
        IUploadViewModel upload = null;
        UploaderHost.WaitFor(() => (upload = m_historyManager.Uploads.ToArray().FirstOrDefault(u => u.FileName == name)) != null);
        return upload;
    }

    [Fact]
    public void HistoryManager_SignsIn_FollowsAnUploadAndItsRemotePrint_CancelsAllAfterTheYesNo()
    {
        SignIn("ann@example.com", "s3cret");
        UploaderHost.WaitFor(() => m_historyManager.IsUserLogged);
        Assert.False(m_historyManager.SignInCommand.CanExecute(null));

        new UploaderService().Repository_PrintJob(UploaderHost.Package("Elevation", 20000), "p1", "<ticket><copies>1</copies></ticket>");
        IUploadViewModel printed = Listed("Elevation");
        Assert.True(printed.IsRemotePrint);
        UploaderHost.WaitFor(() => printed.PrintStatus == Print.SentToPrinter, 60);
        Assert.True(printed.BytesUploaded >= printed.FileSize && printed.FileSize > 0);
        Assert.Equal("Plotter", printed.RemotePrinterName);
        Assert.True(m_controller.Called("ShowBalloonDialog SentToPrint Elevation"));

        new UploaderService().Repository_SubmitPackageToUpload(UploaderHost.Package("Big plan", 8000000));
        IUploadViewModel big = Listed("Big plan");
        UploaderHost.WaitFor(() => big.UploadStatus == Upload.InProgress);
        m_historyManager.ShowCancelAllUploadsCommand.Execute(null);
        Assert.True(m_controller.Called("ShowCancelAllUploadsDialog"));
        // Yes, in the dialog.
        m_historyManager.CancelAllCommand.Execute(null);
        UploaderHost.WaitFor(() => big.UploadStatus == Upload.Cancelled);
    }

    [Fact]
    public void HistoryManager_RetriesAndRemovesAFailedUpload_ResendsTheActivationMailOfAnUnverifiedUser()
    {
        // Over the user's quota, the upload fails at its announce.
        SignIn("tom@example.com", "pw");
        UploaderHost.WaitFor(() => m_historyManager.IsUserLogged);
        new UploaderService().Repository_SubmitPackageToUpload(UploaderHost.Package("Too big", 5000));
        IUploadViewModel upload = Listed("Too big");
        UploaderHost.WaitFor(() => m_controller.Called("ShowBalloonDialog UploadFailed Too big"));
        Assert.Equal(Upload.Failed, upload.UploadStatus);
        var statuses = new List<Upload>();
        ((System.ComponentModel.INotifyPropertyChanged)upload).PropertyChanged += (s, e) => { if (e.PropertyName == "UploadStatus") lock (statuses) statuses.Add(upload.UploadStatus); };
        Assert.True(upload.RetryUploadCommand.CanExecute(null));
        upload.RetryUploadCommand.Execute(null);
        UploaderHost.WaitFor(() => { lock (statuses) return statuses.Contains(Upload.Pending) && statuses.Last() == Upload.Failed; });
        upload.RemoveUploadCommand.Execute(null);
        UploaderHost.WaitFor(() => m_historyManager.Uploads.Count == 0);

        m_historyManager.SignOutCommand.Execute(null);
        UploaderHost.WaitFor(() => !m_historyManager.IsUserLogged && m_historyManager.SignInCommand.CanExecute(null));
        SignIn("new@example.com", "pw");
        UploaderHost.WaitFor(() => m_historyManager.IsSignInNotVerified);
        m_historyManager.ResendActivationEmail.Execute(null);
        UploaderHost.WaitFor(() => m_controller.Called("ShowEmailActivationSucess"));
        Assert.Equal("new@example.com\n", File.ReadAllText(Path.Combine(m_host.Cloud, "uploads", "activation-mails.txt")));
    }
}
