using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using AlviVo;
using DorleRa;
using EldaRel;
using FenroNor;
using ObvaTo;
using SyveLor;

namespace HPePrintNShareProxyUI
{
    /// <summary>
    /// The uploader without its windows: the coordinator with the web API, the session kept at
    /// the last sign-in, the service that other programs call, the workers and the metrics. It
    /// touches no WPF type, so it runs where WPF does not; the view model of the history manager
    /// is made with the windows (Program).
    /// </summary>
    public class UploaderCore
    {
        private readonly List<InterfaceWorker> m_workers = new List<InterfaceWorker>();
        private ServiceHost m_serviceHost;

        public ICoordinator Coordinator;
        public ApplicationSettings Settings;
        public EldaRel.MetricsUploader MetricsUploader;

        /// <summary>
        /// Starts the core; joinWindows runs before its service and workers, so the windows see all
        /// that the core tells and asks from its first pass.
        /// </summary>
        public void Start(Action joinWindows = null)
        {
            ConfigRegistry.InitDefaultValues();
            Coordinator = new Coordinator();
            Coordinator.SetWebApi(new WebApiCommander());
            string userName, userId, sessionToken;
            if (ConfigRegistry.GetCurrentSession(out userName, out userId, out sessionToken))
            {
                IWebApiCommander commander;
                Coordinator.GetWebApiForInfo(out commander);
                commander.RestoreSession(userId, sessionToken);
                Coordinator.SetUserInfo(userName, "", false);
                Coordinator.SetUserSessionInfo(userId, sessionToken);
            }

            string settingsFile = Path.Combine(Path.GetDirectoryName(ConfigRegistry.GetEpsSettingsFilePath()), "UploaderSettings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            string cloud = (ConfigRegistry.GetSslDisabled() ? "http://" : "https://") + ConfigRegistry.GetServiceUri();
            var settings = Settings = new ApplicationSettings(settingsFile, string.Empty, cloud + "/heleni/metrics");
            UploaderService.ApplicationSettings = settings;
            UploaderService.UploaderCoordinator = Coordinator;
            if (joinWindows != null)
            {
                joinWindows();
            }
            m_serviceHost = new ServiceHost(typeof(UploaderService));
            m_serviceHost.AddServiceEndpoint(typeof(IUploaderService), ConfigRegistry.GetUploaderServiceBinding(), ConfigRegistry.GetUploaderServiceAddress());
            m_serviceHost.Open();

            m_workers.Add(new AccountInterface(ref Coordinator));
            m_workers.Add(new UploaderInterface(Coordinator));
            var remotePrintMonitor = new RemotePrintMonitor(Coordinator);
            Coordinator.SetRemotePrintMonitor(remotePrintMonitor);
            m_workers.Add(remotePrintMonitor);
            m_workers.Add(new PrinterDetector());
            // The workers tell of their end on a pool thread, not on this one (the web API's trace
            // window made it a window thread): Stop waits for that end after the windows are gone.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            foreach (InterfaceWorker worker in m_workers)
            {
                worker.Run();
            }
            SynchronizationContext.SetSynchronizationContext(context);
            MetricsUploader = new EldaRel.MetricsUploader(Coordinator, new Metrics.WebMetricDestination(settings.MetricsUploadURL, HTTP.GetUserAgent()));
            if (Coordinator.GetCipValue())
            {
                MetricsUploader.StartMetricsUploader();
            }
        }

        /// <summary>
        /// Closes the service and waits for the workers to end their current pass; the printer
        /// detector, which sleeps a minute between its scans and shares nothing with the others,
        /// ends after its sleep.
        /// </summary>
        public void Stop()
        {
            MetricsUploader.CancelMetricsUploader();
            m_serviceHost.Close();
            foreach (InterfaceWorker worker in m_workers)
            {
                worker.Stop();
            }
            foreach (InterfaceWorker worker in m_workers)
            {
                while (worker.Running && !(worker is PrinterDetector))
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
