/*
 * Implements the IWindowController the core calls to show the uploader's windows, dialogs and
 * cloud pages. Start must run first, because it stores the history manager view model that the
 * other windows bind to and read AppName from. Every call that touches WPF goes through
 * OnUiThread, which uses Dispatcher.Invoke. That blocks the calling thread until the UI work,
 * including a modal dialog, finishes. Cloud pages open in the default browser through
 * Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using EldaRel;
using ViewModel;

namespace HPePrintNShareProxyUI
{
    /// <summary>
    /// Opens the uploader's windows for its view models. The core calls it from its workers'
    /// threads, so each call is handed to the application's thread.
    /// </summary>
    public class WindowController : IWindowController
    {
        private IHistoryManagerViewModel m_historyManager;
        private HistoryManagerWindow m_historyManagerWindow;

        private static T OnUiThread<T>(Func<T> show)
        {
            // Returns the delegate's result to the calling thread, such as the Yes or No of a
            // dialog.
            return Application.Current.Dispatcher.Invoke(show);
        }

        private static void OnUiThread(Action show)
        {
            Application.Current.Dispatcher.Invoke(show);
        }

        /// <summary>
        /// The cloud's pages are under the address of its service.
        /// </summary>
        private static void OpenCloudPage(string page)
        {
            // The scheme follows the SSL setting of ConfigRegistry, and the page path is appended
            // to the service address.
            Process.Start((ConfigRegistry.GetSslDisabled() ? "http://" : "https://") + ConfigRegistry.GetServiceUri() + page);
        }

        public void Start(IHistoryManagerViewModel historyManagerViewModel)
        {
            m_historyManager = historyManagerViewModel;
            ShowHistoryManager();
        }

        public void ShowHistoryManager()
        {
            OnUiThread(() =>
            {
                // One history manager window is kept and shown again on later calls; closing it
                // shuts the whole application down.
                if (m_historyManagerWindow == null)
                {
                    m_historyManagerWindow = new HistoryManagerWindow { DataContext = m_historyManager };
                    m_historyManagerWindow.Closed += (sender, e) => Application.Current.Shutdown();
                }
                m_historyManagerWindow.Show();
                m_historyManagerWindow.Activate();
            });
        }

        /// <summary>
        /// The user's history is on the cloud's site, signed in with the session of the uploader.
        /// </summary>
        public void ShowHistory(string userName, string sessionToken)
        {
            string url;
            new UploaderService().Account_GetLoginURL(out url);
            // The browser opens only when the service gives back a non-empty address.
            if (url.Length > 0)
            {
                Process.Start(url);
            }
        }

        public void ShowAbout()
        {
            // Modal and owned by the history manager window, so it stays above that window.
            OnUiThread(() => new AboutWindow { DataContext = m_historyManager, Owner = m_historyManagerWindow }.ShowDialog());
        }

        public void ShowSignIn(IHistoryManagerViewModel historyManagerViewModel)
        {
            OnUiThread(() => new SignInWindow(historyManagerViewModel).Show());
        }

        public void ShowCancelAllUploadsDialog()
        {
            // The question is asked first; CanExecute is then checked on the calling thread, and
            // only Execute is moved to the UI thread.
            if (ShowYesNoDialog("Cancel all the uploads?") && m_historyManager.CancelAllCommand.CanExecute(null))
            {
                OnUiThread(() => m_historyManager.CancelAllCommand.Execute(null));
            }
        }

        public void ShowUpdateDialog(object updateMgr, ApplicationSettings applicationSettings, String appDataDir, String userAgent)
        {
            OnUiThread(() => MessageBox.Show("Updates are published at " + applicationSettings.UpdateInfoURL, m_historyManager.AppName));
        }

        /// <summary>
        /// The message is the application's resource of that key, or the key itself.
        /// </summary>
        public bool ShowYesNoDialog(string stringResourceKey)
        {
            // Only the Yes button gives true.
            return OnUiThread(() => MessageBox.Show(Application.Current.TryFindResource(stringResourceKey) as string ?? stringResourceKey,
                m_historyManager.AppName, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
        }

        public void ShowForgotPassword()
        {
            OpenCloudPage("/forgotpassword");
        }

        public void ShowNewToEPrint()
        {
            OpenCloudPage("/public/createfreeaccount");
        }

        public void ShowBalloonDialog(BalloonStatus status, IUploadViewModel uploadVM)
        {
            OnUiThread(() =>
            {
                var balloon = new BalloonWindow { DataContext = new BalloonWindowViewModel(m_historyManager, status, uploadVM.FileName, uploadVM.RemotePrinterName) };
                // Placed near the lower right corner of the work area, which is the screen without
                // the taskbar: 300 units from its right edge and 120 from its bottom.
                balloon.Left = SystemParameters.WorkArea.Right - 300;
                balloon.Top = SystemParameters.WorkArea.Bottom - 120;
                balloon.Show();
            });
        }

        public void ShowEmailActivationSucess()
        {
            OnUiThread(() => MessageBox.Show("The activation e-mail has been sent again.", m_historyManager.AppName));
        }

        public void ShowEmailActivationFailed()
        {
            OnUiThread(() => MessageBox.Show("The activation e-mail could not be sent.", m_historyManager.AppName));
        }
    }
}
