using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Metrics;
using SolvoDex.Controllers;
using SolvoDex.Utils;

namespace SolvoDex.Model
{
    /// <summary>
    /// Builds the print app's model, in the order the program starts it: the settings
    /// (CreateModel), the model's objects (CreateModelObjects), then, once the window shows, the
    /// engine's analyzer, the printer list, the server connection and the metrics.
    /// </summary>
    public class StartupModel
    {
        public string hPrintAppDataDir;
        public IMetric metric;
        public ApplicationSettings appSettings;
        public HPIPLink m_hpip;
        public PackageRepository packageRepository;
        public PaperRepository paperRepository;
        public ServerConnection serverConnection;
        public PrinterRepository m_printerRepository;
        public LocalCopy saveCopy;
        public IUserAgent userAgent;
        public ApplicationController m_applicationController;

        private IMetricUploader m_metricsUploader;

        /// <summary>
        /// An empty folder name means the application's folder of the user's application data
        /// (MellaDor\ and the configured name).
        /// </summary>
        public StartupModel(string appDataDir)
        {
            hPrintAppDataDir = appDataDir;
        }

        public void CreateModel()
        {
            if (string.IsNullOrEmpty(hPrintAppDataDir))
            {
                hPrintAppDataDir = SolvoDexDirUtils.GetSolvoDexAppDataDir();
            }
            Directory.CreateDirectory(hPrintAppDataDir);
            metric = new Metric(Path.Combine(hPrintAppDataDir, "Metrics"));
            appSettings = new ApplicationSettings(Path.Combine(hPrintAppDataDir, Constants.SettingsFile), metric);
        }

        public void CreateModelObjects()
        {
            m_hpip = new HPIPLink(hPrintAppDataDir);
            serverConnection = new ServerConnection(new ProxyWrapper());
            packageRepository = new PackageRepository();
            packageRepository.AddNewPackage(new Package("New Package", DateTime.Now.ToString(CultureInfo.CurrentCulture),
                                                         new JobRepository(m_hpip, serverConnection.GetHeleniProxy())));
            paperRepository = new PaperRepository(appSettings);
            m_printerRepository = new PrinterRepository(new PrinterManager(), paperRepository);
            saveCopy = new LocalCopy();
            userAgent = new RealUserAgent(new RealUuid(hPrintAppDataDir), new RealHash(), ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName"),
                                          typeof(StartupModel).Assembly.GetName().Version.ToString(), Environment.OSVersion.VersionString,
                                          Environment.Is64BitOperatingSystem, CultureInfo.CurrentUICulture.Name);
        }

        public void InitAnalyzers()
        {
            m_hpip.Init();
        }

        public void InitPrinterMgr()
        {
            m_printerRepository.Init();
        }

        public void InitServerConnection()
        {
            serverConnection.Init();
        }

        /// <summary>
        /// With metrics enabled, the metrics of the days before today are sent to the metrics
        /// address and deleted once sent; metrics older than a week are deleted unsent.
        /// </summary>
        public void InitializeMetricsSubsystem()
        {
            metric.IsEnabled = appSettings.EnableMetrics ?? false;
            if (!metric.IsEnabled || string.IsNullOrEmpty(appSettings.MetricsUploadURL))
            {
                return;
            }
            var files = new DirectoryInfo(((Metric)metric).Folder).GetFiles().Where(file => file.CreationTime.Date < DateTime.Today).ToList();
            foreach (FileInfo file in files.Where(file => file.CreationTime < DateTime.Today.AddDays(-Constants.MaxDaysMetrics)))
            {
                file.Delete();
            }
            MetricsUploader.MetricInfo[] metrics = files.Where(file => file.Exists)
                .Select(file => new MetricsUploader.MetricInfo { FileName = file.FullName, CreationTime = file.CreationTime, Stream = file.OpenRead() })
                .ToArray();
            m_metricsUploader = new MetricsUploader(new WebMetricDestination(appSettings.MetricsUploadURL, userAgent.UserAgent), metrics);
            m_metricsUploader.MetricSent += (sender, e) =>
            {
                if (e.SentSuccesfully)
                {
                    File.Delete(e.FileName);
                }
            };
            m_metricsUploader.Upload();
        }

        public void CancelMetricsUpload()
        {
            if (m_metricsUploader != null)
            {
                m_metricsUploader.CancelUpload();
            }
        }
    }
}
