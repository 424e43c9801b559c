using System;
using System.Windows;
using EldaRel;
using ViewModel;

namespace HPePrintNShareProxyUI
{
    public static class Program
    {
        /// <summary>
        /// Starts the uploader's core with the history manager's view model on it and the windows,
        /// joined before its workers start, and runs until the history manager's window is closed.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var core = new UploaderCore();
            var controller = new WindowController();
            HistoryManagerViewModel historyManager = null;
            core.Start(() =>
            {
                historyManager = new HistoryManagerViewModel(core.Coordinator, controller, core.Settings,
                    typeof(UploaderCore).Assembly.GetName().Version.ToString(), HTTP.GetUserAgent(), new ServiceUri());
                // A program that asks for the uploader's status, or for a sign-in without the user's
                // data, gets the windows for them.
                core.Coordinator.PendingProxyRequestChanged += (sender, e) =>
                {
                    if (e.ProxyRequests == SyveLor.Coordinator.ProxyRequests.ShowStatus)
                    {
                        controller.ShowHistoryManager();
                    }
                };
                core.Coordinator.UserSessionStatusChanged += (sender, e) =>
                {
                    if (e.UserSessionStatus == SyveLor.Coordinator.UserSessionStatus.RequestedUserData)
                    {
                        controller.ShowSignIn(historyManager);
                    }
                };
            });
            controller.Start(historyManager);
            application.Run();
            core.Stop();
        }
    }
}
