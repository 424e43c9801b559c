/*
 * Runs a tray-resident status window for a background uploader. The constructor starts repository,
 * account and uploader workers that all share one Coordinator, and a WinForms timer then polls
 * that Coordinator on the UI thread. On each tick it reads the requests and states the workers
 * leave there (show window, credentials needed, session phase, upload phase and progress) and
 * turns them into label text, the cancel button and the progress bar. It also writes the user's
 * choices back: credentials, cancel requests and close requests. Shutdown takes two steps: the
 * Close menu item asks the Coordinator to close the session, and a later tick that sees the close
 * completed stops the workers and closes the form.
 */
#region Using directives

using AlviVo;
using SyveLor;
using FenroNor;
using GalriRix.Utils;
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WebAPIClient;

#endregion

namespace GalriRix
{
    public partial class UploadDialog : Form
    {
        private const int CP_NOCLOSE_BUTTON = 0x200;

        // Window state control
        private class FormVisualState
        {
             /// <summary>
             /// The form being managed; this helper only moves, shows and hides it.
             /// </summary>
             private UploadDialog dlg;
             /// <summary>
             /// Captured once in the constructor, so every later positioning uses this size rather
             /// than the form's current one.
             /// </summary>
             private System.Drawing.Size OriginalSize;

             public FormVisualState(UploadDialog dlg)
             {
                this.dlg = dlg;
                this.OriginalSize = dlg.Size;
             }

             public void SetRightBottomPosition()
             {
                // Only the working area's size is used, not its origin. With a 1920x1040 area and
                // a 400x300 form, X = 1920 - 400 - 5 = 1515 and Y = 1040 - 300 - 5 = 735.
                System.Drawing.Rectangle size = SystemInformation.WorkingArea;
                int XPos = size.Size.Width - OriginalSize.Width - 5;
                int YPos = SystemInformation.WorkingArea.Size.Height - this.OriginalSize.Height - 5;
                dlg.Location = new System.Drawing.Point(XPos, YPos);
             }

            public void ShowDialog()
            {
                // Repositioning and Show run only when the form is hidden, minimized or maximized.
                // An already normal, visible window is just brought to the front.
                if (!dlg.Visible || dlg.WindowState != System.Windows.Forms.FormWindowState.Normal)
                {
                     SetRightBottomPosition();
                     dlg.Show();
                     dlg.WindowState = FormWindowState.Normal;

                     // Dummy check to verify it's within visible boundaries.
                     // This doesn't fix the right-off screen situation but at least avoids mixing multi-monitor position status (this is important!!!)
                     if ( (dlg.Left > System.Windows.Forms.SystemInformation.WorkingArea.Size.Width) ||
                          (dlg.Top > System.Windows.Forms.SystemInformation.WorkingArea.Size.Height) )
                     {
                          // Left and Top are checked against the working area's width and height.
                          // For example, a Left of 2500 on a 1920-wide area resets the window to
                          // the top-left corner.
                          ProxyLogs.LogMessage("Main Dialog", "Main window being displayed outside of desktop size. Resetting....");
                          dlg.Left = 0;
                          dlg.Top = 0;
                     }
                }
                // Called even when nothing was repositioned, so a show request also raises a
                // window that sits behind others.
                SetForegroundWindow(dlg.Handle);
            }

            public void HideDialog()
            {
                // Only hides the form; it stays alive, so timerWatch keeps polling while the
                // window is in the tray.
                dlg.Hide();
            }
        }

        /// <summary>
        /// Root folder for packages under the user's Personal folder; it is created in the
        /// constructor and handed to PackageViewer.
        /// </summary>
        string m_PackagesFolder;

        /// <summary>
        /// The three workers are built with the same Coordinator by ref, started in the constructor
        /// and stopped by the tick once the session close completes.
        /// </summary>
        AlviVo.RepositoryInterface m_RepositoryAPI;
        AlviVo.AccountInterface    m_AccountAPI;
        FenroNor.UploaderProcess      m_Uploader;
        SyveLor.Coordinator         m_ProxyCoordinator;
        /// <summary>
        /// Set only by the Close menu item; it lets UploadDialog_FormClosing allow a real close
        /// instead of turning it into a hide.
        /// </summary>
        private bool m_bShuttingDown = false;

        private FormVisualState m_formVisualState;

        // Used to force dialog popup when we get a 2nd instance
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Polls the Coordinator in a fixed order: show request, credential prompt, session text,
        /// upload text and controls, pending count, repaint, then the close check. The login dialog
        /// is modal, so the rest of this tick waits until the user answers it.
        /// </summary>
        private void timerWatch_Tick(object sender, EventArgs e)
        {
            SyveLor.Coordinator.ProxyRequests requestStatus = SyveLor.Coordinator.ProxyRequests.None;
            // requestStatus is preset to None and filled in by ref.
            m_ProxyCoordinator.GetProxyRequest(ref requestStatus);
            if (requestStatus == SyveLor.Coordinator.ProxyRequests.ShowStatus)
            {
                m_formVisualState.ShowDialog();
                 // Cleared after showing, so the next tick does not show the window again.
                 m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.None);
            }

            // Gather User Session Status ( user text )
            SyveLor.Coordinator.UserSessionStatus sessionStatus = m_ProxyCoordinator.GetUserSessionStatus();
            if (sessionStatus == SyveLor.Coordinator.UserSessionStatus.RequestedUserData)
            {
                // Moving the status off RequestedUserData before the modal dialog opens keeps this
                // branch from running again. It also tells the workers that a prompt is open.
                m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestUserDataInProgress);
                // Mono's timer does not tick again while its Tick handler runs the dialog, so the
                // sign-in is marked as coming from the uploader here too.
                m_ProxyCoordinator.SetLoginFromUploader(true);

                // Prefilled with the stored user name.
                AutenticationDlg login = new AutenticationDlg(ConfigRegistry.geUserName());
                if (login.ShowDialog() == DialogResult.OK)
                {
                    // Only the user name can be persisted, and only when RememberMe is checked;
                    // the password goes to the Coordinator alone.
                    m_ProxyCoordinator.SetUserInfo(login.GetUserName(), login.GetPassword());
                    if (login.RememberMe())
                    {
                        ConfigRegistry.setDefaultUserName(login.GetUserName());
                    }
                    // RequestedSignIn hands the sign-in to the workers; the not-logged branch
                    // below then shows the "in progress" text.
                    m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignIn);
                }
                else
                {
                    // Cancelling maps to the "not signed in" text on this or a later tick.
                    m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestUserDataCancelled);
                }
            }
            // Starts from the label's current text. Any status that no case below matches leaves
            // the text unchanged; an empty label becomes "not signed in".
            string strText = textBoxUserSessionStatus.Text;
            if (strText.Length == 0)
            {
                strText = ProxyResources.GetString( "IDS_NOT_SIGNED_IN" );
            }
            
            string userID = "";
            string strPassword = "";
            // Only userID is used, to build the "signed in as" text.
            m_ProxyCoordinator.GetUserInfo(ref userID, ref strPassword);
            
            if ( m_ProxyCoordinator.IsUserLogged() )
            {
                // Clearing the flag once logged in means later sign-in failures re-prompt only if
                // the flag is set again, at 353 or 412.
                m_ProxyCoordinator.SetLoginFromUploader(false);
                switch (m_ProxyCoordinator.GetUserSessionStatus())
                {
                    // The three SignOut cases deliberately keep whatever text the label already
                    // had.
                    case Coordinator.UserSessionStatus.SignOutWrongUserID:
                        break;

                    case Coordinator.UserSessionStatus.SignOutTimeOut:
                        break;

                    case Coordinator.UserSessionStatus.SignOutInternalError:
                        break;

                    case Coordinator.UserSessionStatus.RequestCloseSession:
                    case Coordinator.UserSessionStatus.CloseSessionCompleted:
                        strText = ProxyResources.GetString("IDS_CLOSING_SESSION");
                        break;

                    default:
                        // Any other status while logged in shows the IDS_SIGNED_IN_AS text, a
                        // space, then the user ID, e.g. "... user42".
                        strText = ProxyResources.GetString( "IDS_SIGNED_IN_AS" ) + " " + userID;
                        SetSignedState();
                        break;
               }
            }
            else
            {
                Coordinator.UserSessionStatus eUserStatus = m_ProxyCoordinator.GetUserSessionStatus();
                switch (eUserStatus)
                {
                    case Coordinator.UserSessionStatus.RequestUserDataInProgress:
                        // Keeps the flag set while a credential prompt is open, so a failure from
                        // that attempt is routed back to the prompt.
                        m_ProxyCoordinator.SetLoginFromUploader( true );
                        break;
                    case Coordinator.UserSessionStatus.RequestUserDataCancelled:
                    case Coordinator.UserSessionStatus.RequestCloseSession:
                    case Coordinator.UserSessionStatus.SignOutSucess:
                    case Coordinator.UserSessionStatus.SignOutWrongUserID:
                    case Coordinator.UserSessionStatus.SignOutInternalError:
                    case Coordinator.UserSessionStatus.CloseSessionCompleted:
                        strText = ProxyResources.GetString("IDS_NOT_SIGNED_IN");
                        break;
                    case Coordinator.UserSessionStatus.RequestedSignIn:
                        strText = ProxyResources.GetString("IDS_SIGNED_IN_IN_PROGRESS");
                        break;
                    case Coordinator.UserSessionStatus.RequestedSignOut:
                        strText = ProxyResources.GetString("IDS_SIGNED_OUT_IN_PROGRESS");
                        break;
                    case Coordinator.UserSessionStatus.SignInWrongCredentials:
                        strText = ProxyResources.GetString("IDS_INVALID_USERNAME_OR_PASSWORD");
                        break;
                    case Coordinator.UserSessionStatus.SignInTimeOut:
                    case Coordinator.UserSessionStatus.SignOutTimeOut:
                        strText = ProxyResources.GetString("IDS_TIME_OUT_COMMUNICATING_WITH_SERVER");
                        break;
                    case Coordinator.UserSessionStatus.SignInInternalError:
                        strText = ProxyResources.GetString("IDS_UNABLE_TO_CONNECT_TO_LIBRARY");
                        break;
                    case Coordinator.UserSessionStatus.SignInProgress:
                        strText = ProxyResources.GetString("IDS_SIGNING_IN");
                        break;
                    case Coordinator.UserSessionStatus.SignOutProgress:
                        strText = ProxyResources.GetString("IDS_SIGNING_OUT");
                        break;
               }

               // Only these three sign-in failures qualify. When the attempt came from this
               // dialog, setting RequestedUserData makes the next tick open the login dialog again
               // instead of letting the workers retry.
               if (eUserStatus == Coordinator.UserSessionStatus.SignInTimeOut ||
                   eUserStatus == Coordinator.UserSessionStatus.SignInInternalError ||
                   eUserStatus == Coordinator.UserSessionStatus.SignInWrongCredentials)
               {
                   if (m_ProxyCoordinator.IsLoggedFromUploader())
                   {
                       // DO NOT retry autentication, because it may cause an account lockout. Let the user try again.
                       m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedUserData);
                   }
               }
               // Called for every not-logged tick, after the text has been chosen.
               SetUnsignedState();
            }

            // Written once per tick, after both branches, so the text seen is always the last one
            // chosen.
            textBoxUserSessionStatus.Text = strText;

            // Gather Upload status ( user text , enable/disable cancel button, update progress bar  )
            {
                // Stays empty while the upload status is Idle, so the upload label is cleared. The
                // button and the bar then keep the visibility they last had.
                string UploadText = string.Empty;
                Coordinator.UploadStatus eUploadStatus = Coordinator.UploadStatus.Idle;
                Coordinator.UploadTaskCompletion eUploadCompletion = Coordinator.UploadTaskCompletion.Success;
                string currPackage = "";
                m_ProxyCoordinator.GetUploadInfo(ref eUploadStatus, ref eUploadCompletion, ref currPackage);
                if (eUploadStatus != Coordinator.UploadStatus.Idle)
                {
                    bool bShowCancel = false;
                    bool bShowProgress = false;
                    // Only ExecuteProgress shows the cancel button and the progress bar; every
                    // other non-idle status hides them.
                    switch (eUploadStatus)
                    {
                        case Coordinator.UploadStatus.GettingPackageName:
                            UploadText = ProxyResources.GetString("IDS_PREPARING_TO_UPLOAD");
                            break;
                        case Coordinator.UploadStatus.AnnounceProgress:
                            UploadText = ProxyResources.GetString("IDS_UPLOADING") + " " + currPackage;
                            break;
                        case Coordinator.UploadStatus.AnnounceFailure:
                            UploadText = ProxyResources.GetString("IDS_UPLOAD_CANCELLED_SIGN_OUT_RETRY");
                            break;
                        case Coordinator.UploadStatus.ExecuteProgress:
                            bShowCancel = true;
                            bShowProgress = true;
                            UploadText = ProxyResources.GetString( "IDS_UPLOADING" ) + " " + currPackage;
                            break;
                        case Coordinator.UploadStatus.ExecuteFailure:
                            UploadText = ProxyResources.GetString("IDS_UPLOAD_INTERRUPTED_CHECK_INTERNET");
                            break;
                        case Coordinator.UploadStatus.CompleteProgress:
                            UploadText = ProxyResources.GetString("IDS_VERIFYING_UPLOAD");
                            break;
                        case Coordinator.UploadStatus.CompleteFailure:
                            UploadText = ProxyResources.GetString("IDS_AN_ERROR_OCCURRED_RETRY_LATER");
                            break;
                        case Coordinator.UploadStatus.CompleteSuccess:
                            UploadText = ProxyResources.GetString("IDS_UPLOADED_SUCCESSFULLY") + " " + currPackage;
                            break;
                        case Coordinator.UploadStatus.CancelProgress:
                            UploadText = ProxyResources.GetString("IDS_CANCELLING_UPLOAD_FOR") + " [" + currPackage + "]";
                            break;
                        case Coordinator.UploadStatus.CancelFailure:
                            UploadText = ProxyResources.GetString("IDS_SUCCESSFULLY_CANCELLED") + " " + currPackage;
                            break;
                        case Coordinator.UploadStatus.CancelSuccess:
                            UploadText = ProxyResources.GetString("IDS_SUCCESSFULLY_CANCELLED") + " " + currPackage;
                            break;
                    }

                    if (bShowCancel)
                    {
                        // Visible and Enabled change only on a transition, not on every tick.
                        if (!buttonCancelUpload.Visible)
                        {
                            buttonCancelUpload.Visible = true;
                            buttonCancelUpload.Enabled = true;
                        }
                    }
                    else
                    {
                        if (buttonCancelUpload.Visible)
                        {
                            buttonCancelUpload.Visible = false;
                            buttonCancelUpload.Enabled = false;
                        }
                    }

                    if (bShowProgress)
                    {
                        if (!progressBarUpload.Visible)
                        {
                            progressBarUpload.Visible = true;
                            progressBarUpload.Enabled = true;
                        }

                        try
                        {
                            // Rounds to the nearest integer: 42.6 + 0.5 = 43.1 gives 43, and 42.4
                            // + 0.5 = 42.9 gives 42.
                            progressBarUpload.Value = (int)(Convert.ToDouble(m_ProxyCoordinator.GetUploadProgress()) + 0.5);
                        }
                        catch ( Exception)
                        {
                            // Reached if the conversion fails or the rounded value falls outside
                            // the bar's Minimum..Maximum range, which makes the Value setter
                            // throw.
                            progressBarUpload.Value = 0;
                        }
                    }
                    else
                    {
                        if (progressBarUpload.Visible)
                        {
                            progressBarUpload.Visible = false;
                            progressBarUpload.Enabled = false;
                        }
                    }
                }
                // Written even when Idle, which blanks the label.
                textBoxUploadStatus.Text = UploadText;
            }

            // Gather pending uploads count
            int nPending = PendingUploads.GetNumber();
            // Refreshed on every tick, whatever the session or upload state.
            textBoxPendingUploads.Text = nPending.ToString();

            // Repaints the invalidated areas now rather than waiting for the next paint message.
            this.Update();

            // The status is read again here because the login dialog or the workers may have
            // changed it earlier in this tick.
            if (m_ProxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.CloseSessionCompleted)
            {
                // When close session has finished, then stop the worker threads
                m_RepositoryAPI.Stop();
                m_AccountAPI.Stop();
                m_Uploader.Stop();
                // Stopping the timer ensures no later tick repeats these Stop calls.
                timerWatch.Stop();
                // Hide the tray icon first: left visible, its finalizer runs after the display is gone.
                DaldeMexUploadTrayIcon.Visible = false;
                // Goes through UploadDialog_FormClosing; the close is allowed there because the
                // Close menu item set m_bShuttingDown.
                Close();
            }
        }

        /// <summary>
        /// The order matters: controls first, then the visual state that captures their size, then
        /// defaults, folders and workers, and finally the timer and the network handler, which both
        /// rely on the workers.
        /// </summary>
        public UploadDialog(ref Coordinator proxyCoordinator)
        {
            InitializeComponent();
            // Must come after InitializeComponent so that OriginalSize is the designer size.
            m_formVisualState = new FormVisualState(this);

            m_bShuttingDown = false;

            this.MaximizeBox = false;

            // Adopt corporate colors
            progressBarUpload.ForeColor = System.Drawing.Color.FromArgb(38, 121, 181);
            progressBarUpload.Style = ProgressBarStyle.Continuous;

            // Sets config defaults before any later read, such as ConfigRegistry.geUserName in the
            // tick.
            ConfigRegistry.InitDefaultValues();

            m_ProxyCoordinator = proxyCoordinator;

            // Ensure packages folder exists
            m_PackagesFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage";
            // The root folder is checked and created first; the Uploaded subfolder below it
            // follows.
            if (!System.IO.Directory.Exists(m_PackagesFolder))
            {
                System.IO.Directory.CreateDirectory(m_PackagesFolder);
            }
            string strFolder = m_PackagesFolder + "\\Uploaded";
            if (!System.IO.Directory.Exists(strFolder))
            {
                System.IO.Directory.CreateDirectory(strFolder);
            }

            AssemblyName myAssemblyName = Assembly.GetExecutingAssembly().GetName();
            // Appends major.minor.build to the tray tooltip, e.g. "vers. 2.1.7".
            DaldeMexUploadTrayIcon.Text = DaldeMexUploadTrayIcon.Text + " vers. " + myAssemblyName.Version.ToString(3);

            // Start our worker thread
            m_RepositoryAPI = new AlviVo.RepositoryInterface(ref m_ProxyCoordinator);
            m_AccountAPI = new AlviVo.AccountInterface(ref m_ProxyCoordinator);
            m_Uploader = new FenroNor.UploaderProcess(ref m_ProxyCoordinator);
            // The workers start before the timer, so the first tick already finds them running.
            m_RepositoryAPI.Run();
            m_AccountAPI.Run();
            m_Uploader.Run();
            timerWatch.Start();

            // Subscribed last, once m_Uploader exists, since the handler reads it.
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
        }

        /// <summary>
        /// Decides whether any real link is up. If one is and the uploader has stopped, it prepares
        /// the web API and restarts the uploader.
        /// </summary>
        void NetworkChange_NetworkAddressChanged(object sender, System.EventArgs e)
        {
             bool bConnectionAvailable = false;

             // First, see if there's connection available
             NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
             foreach (NetworkInterface network in networkInterfaces)
             {
                // Filter out loopback and tunnel interfaces.
                if (network.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                    network.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;

                // A link counts only if it is Up and has both received and sent bytes; the first
                // such interface ends the search.
                if ( network.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    try
                    {
                            IPv4InterfaceStatistics s = network.GetIPv4Statistics();
                            if (s.BytesReceived > 0 && s.BytesSent > 0)
                            {
                                 bConnectionAvailable = true;
                                 break;
                            }
                    }
                    catch (Exception e2)
                    {
                         // A failure on one interface is logged, and the loop moves on to the
                         // next.
                         ProxyLogs.LogMessage("Network address change event", "Exception calling GetIPv4Statistics " + e2.Message);
                    }
                }
             }

             if ( bConnectionAvailable == false )
             {
                   // Losing the connection is only logged; the uploader is not stopped here.
                   ProxyLogs.LogMessage("Network address change event", "Network connection lost");
             }
             else
             {
                 // Isn't Uploader running?
                 if ( !m_Uploader.Running )
                 {
                       ProxyLogs.LogMessage("Network address change event", "Network connection available and uploader stopped. Restarting it");
                       WebAPICommander pApi = null;
                       // GetWebAPI fills pApi by ref. A true result is paired with ReleaseWebAPI
                       // below.
                       bool bCreated = m_ProxyCoordinator.GetWebAPI(ref pApi);
                       if (bCreated)
                       {
                            if (!pApi.SetProxy())
                            {
                                // When SetProxy returns false, CkeckAlive is called up to 30 times
                                // in a row with no delay, stopping at the first true.
                                for (int retries = 30; (pApi.CkeckAlive() == false) && (retries > 0); retries--)
                                {}
                            }
                            m_ProxyCoordinator.ReleaseWebAPI();
                       }

                       // The uploader is restarted whether or not the web API could be obtained.
                       m_Uploader.Run();
                 }
             }
        }

        void SetSignedState()
        {
        }

        void SetUnsignedState()
        {
        }

        private void DaldeMexUploadTrayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Same entry point as the Status menu item and the Coordinator show request.
            m_formVisualState.ShowDialog();
        }

        //
        // Dummy routine to avoid nasty flickering when displaying the dialog for the first time
        //
        private void MainDialog_Shown(object sender, EventArgs e)
        {
            // While this looks like nonsense, this fixes the initial flickering, that is caused by the delay caused by the first "deriedance"
            m_formVisualState.HideDialog();
        }

        /// <summary>
        /// Wired to the Status menu item in the designer.
        /// </summary>
        private void restoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_formVisualState.ShowDialog();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Set before the message box, so a close that arrives while the box is open is not
            // turned into a hide.
            m_bShuttingDown = true;
            string strText;
            strText = ProxyResources.GetString("IDS_UPLOAD_PROCESS_STOPPED");
            MessageBox.Show(strText, "Document Share Uploader");
            // The tick shows "closing session" while this is pending, then shuts down once the
            // status reaches CloseSessionCompleted.
            m_ProxyCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestCloseSession);
        }

        private void uploadHistoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Make sure there's not already a queue dlg open
            if (!m_ProxyCoordinator.IsQueueDialogOpen())
            {
                // The viewer shares the packages folder, the Coordinator and the uploader with
                // this form.
                PackageViewer viewer = new PackageViewer(m_PackagesFolder, ref m_ProxyCoordinator, ref m_Uploader);          // Open queue dlg
                viewer.Show();
                // Marked open right after Show, so a second click does not open another viewer.
                m_ProxyCoordinator.SetQueueDialogOpenStatus(true);
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AssemblyName myAssemblyName = Assembly.GetExecutingAssembly().GetName();
            string strTitle = "Document Share Uploader";
            string strVersion = ProxyResources.GetString("IDS_VERSION");
            // The resource text is followed directly by major.minor.build.
            string strMessage = strVersion + myAssemblyName.Version.ToString(3);
            MessageBox.Show(strMessage, strTitle);
        }

        private void queueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Make sure there's not already a queue dlg open
            if (!m_ProxyCoordinator.IsQueueDialogOpen())
            {
                PackageViewer viewer = new PackageViewer(m_PackagesFolder, ref m_ProxyCoordinator, ref m_Uploader);          // Open queue dlg
                viewer.Show();
                m_ProxyCoordinator.SetQueueDialogOpenStatus(true);
            }
        }

        private void buttonCancelUpload_Click(object sender, EventArgs e)
        {
            // Only records the request; the workers act on it, and the tick then shows the cancel
            // statuses.
            m_ProxyCoordinator.SetUploadCancelRequest();
        }

        private void UploadDialog_Load(object sender, EventArgs e)
        {
            // Manual start position makes the form keep the Location set by
            // SetRightBottomPosition.
            this.StartPosition = FormStartPosition.Manual;
            m_formVisualState.SetRightBottomPosition();
        }

        private void UploadDialog_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // A user close, such as the window's close button, is cancelled and turned into a
            // hide, unless the Close menu item has started a shutdown.
            if ((e.CloseReason == CloseReason.UserClosing) && !m_bShuttingDown)
            {
                e.Cancel = true;
                m_formVisualState.HideDialog();
            }
        }

    }
}
