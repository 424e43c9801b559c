/*
 * Starts the WPF application inside a single-instance wrapper. Main runs
 * SingleInstanceApplicationWrapper, whose OnStartup creates and runs App, and restarts the process
 * if App reports RestartApplication once Run returns. App.OnStartup builds the StartupModel,
 * registers services in ServiceLocator, may run an update check, then wires MainWindowViewModel,
 * ApplicationController and MainWindow together before starting analyzers, the printer manager,
 * the server connection and metrics. Command-line arguments are parsed into the shared _command
 * field by ProcessCommandLine and handed to the controller by SendCommandLine, and a second launch
 * routes its arguments to the same two calls on the running App.
 */
using System;
using System.Threading;
using System.Windows;
using SolvoDex.Controllers;
using SolvoDex.Model;
using SolvoDex.Services;
using SolvoDex.Utils;
using SolvoDex.ViewModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.VisualBasic.ApplicationServices;
using DorleRa;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Created in OnStartup and read later by SendCommandLine and by the close handler, which
        /// disposes it.
        /// </summary>
        private MainWindowViewModel m_mainViewModel;
        /// <summary>
        /// Copied from the view model's Restart flag when the controller asks to close, and read by
        /// the wrapper after Run returns.
        /// </summary>
        private bool m_restartApplication;
        private CommandLineParser _cmdParser;
        /// <summary>
        /// Holds the last parsed command, which SendCommandLine hands to the controller;
        /// SendCommandLine therefore needs a ProcessCommandLine call before it.
        /// </summary>
        private CommandApplicationBase _command;
        /// <summary>
        /// Created at the start of OnStartup; ServerConnection, App_Exit and the command methods
        /// all reach model objects through it.
        /// </summary>
        private StartupModel m_startupModel;
        private IpSplashScreen _splashScreen;

        public App()
        {
            // With OnExplicitShutdown, Run ends only when Shutdown is called, so closing the
            // temporary window, the splash screen or the main window does not by itself end the
            // application.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            m_restartApplication = false;

            this.Exit += new ExitEventHandler(App_Exit);
        }

        #region [ Event Handlers ]

        /// <summary>
        /// Stops the session watch and the value watch of the server connection; every link is
        /// null-checked because exit can happen before the model or its connection exists.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            if (m_startupModel != null && m_startupModel.serverConnection != null)
            {
                if (m_startupModel.serverConnection.UserSessionWatch != null)
                {
                    m_startupModel.serverConnection.UserSessionWatch.ShutDown();
                }

                if (m_startupModel.serverConnection.CipValueWatch != null)
                {
                    m_startupModel.serverConnection.CipValueWatch.ShutDown();
                }
            }
        }

        #endregion

        /// <summary>
        /// Guards the RestartApplication setter.
        /// </summary>
        private object restartApplicationLock = new object();

        #region [ Properties ]

        public bool RestartApplication
        {
            get { return m_restartApplication; }
            set
            {
                lock (restartApplicationLock)
                {
                    if (m_restartApplication != value)
                    {
                        m_restartApplication = value;
                    }
                }
            }
        }

        public ServerConnection ServerConnection
        {
            // Throws a NullReferenceException if read before OnStartup has created m_startupModel.
            get { return m_startupModel.serverConnection; }
        }
        #endregion

        #region [ Exception Handling ]

        /// <summary>
        /// Only logs the message; handling this AppDomain event does not stop the process from
        /// terminating.
        /// </summary>
        static void MyHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            System.Diagnostics.Trace.WriteLine("--> Unhandled Exception: " + e.Message);
        }

        /// <summary>
        /// Both paths set Handled, so every dispatcher exception is swallowed and the app keeps
        /// running; a Win32Exception with native code 0 is dropped silently, while every other
        /// exception is logged with its full text.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            System.ComponentModel.Win32Exception originalException = e.Exception as System.ComponentModel.Win32Exception;
            if (originalException != null && originalException.NativeErrorCode == 0)
            {
                e.Handled = true;   // Ignore the error and continue...
                return;
            }
            e.Handled = true;
            System.Diagnostics.Trace.WriteLine("--> Dispatcher Unhandled Exception: " + e.Exception.ToString());
        }

        #endregion
     
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // The UI culture is forced to en-US here; InitializeLocalization later applies the
            // saved language through SetCulture.
            Thread.CurrentThread.CurrentUICulture.ClearCachedData();
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            m_startupModel = new StartupModel("");

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(MyHandler);
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(OnDispatcherUnhandledException); 

            // A 1x1 transparent, borderless window with no taskbar entry, shown first; it owns the
            // error message box in the catch block and is closed once the main window is shown or
            // startup fails.
            Window dummyWindow = new Window()
            {
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                WindowStyle = WindowStyle.None,
                Top = 0,
                Left = 0,
                Width = 1,
                Height = 1,
                ShowInTaskbar = false
            };
                dummyWindow.Show();

            try
            {
                base.OnStartup(e);
             
                // The splash stays up while the model is built and the UI services are registered.
                ShowSplashScreen();
                
                m_startupModel.CreateModel();
                // Set right after CreateModel, which creates the metric object that MetricUI uses.
                MetricUI.Metric = m_startupModel.metric;

                // The culture is set before CreateModelObjects builds the objects that follow it.
                InitializeLocalization(m_startupModel.appSettings);
                m_startupModel.CreateModelObjects();

                // Must come before the ApplicationController is built, since that constructor
                // pulls IShutdownService from the locator.
                CreateUIServices();

                CloseSplashScreen();

                 // AutoUpdateCheck
                if ( m_startupModel.appSettings.CheckForUpdates.Value  || ( m_startupModel.appSettings.CheckForUpdatesInOneWeek.Value   
                    && (m_startupModel.appSettings.LastTimeCheckForUpdates + new TimeSpan(7,0,0,0)) < DateTime.Now ) )
                {
                    // The check runs when CheckForUpdates is on, or when the weekly check is on
                    // and the last check is over seven days old; for example, a last check eight
                    // days ago puts last plus seven days before now, so the check runs.
                    List<JSONPrinterInfo> printerList = new List<JSONPrinterInfo>();
                    IWinSpoolInterop winspool = new WinSpoolInterop();
                    // The spooler gives null when it has no printer.
                    PrinterInfo2[] arrayPrinters = winspool.EnumPrinters() ?? new PrinterInfo2[0];
                    // Only printers whose driver manufacturer string matches exactly
                    // (case-sensitive Equals) are collected, and drivers whose version cannot be
                    // converted are skipped, so the list sent may be empty.
                    foreach (PrinterInfo2 printer in arrayPrinters)
                    {
                        DRIVER_INFO_6 driverInfo = winspool.GetPrinterDriver(printer.pPrinterName);
                        if (driverInfo.pszMfgName != null && driverInfo.pszMfgName.Equals("HP"))
                        {
                            Version version = DriverUtils.ConvertDriverVersion(driverInfo.dwlDriverVersion);
                            if (version != null)
                            {
                                printerList.Add(new JSONPrinterInfo { PrinterModel = driverInfo.pName, DriverVersion = version.ToString() });
                            }
                        }
                    }

                    JSONUpdateMgr updateMgr = new JSONUpdateMgr();
                    JSONUpdateMgrResponse response = updateMgr.IsNewVersionAvailable(printerList, m_startupModel.appSettings, m_startupModel.userAgent.UserAgent);
                    if (response != null && response.UpdateAvailable)
                    {
                        WebAutoUpdate w = new WebAutoUpdate(m_startupModel.appSettings, response.Uri, m_startupModel.hPrintAppDataDir, m_startupModel.userAgent);
                        w.ShowDialog();		// Show in a blocking way so whole application will be shutdown if we have to.
                        // When the update dialog asks for shutdown, the main window is never built
                        // and the rest of startup is skipped.
                        if (w.ShutDown)
                        {
                            Shutdown();
                            return;
                        }
                    }
                }

                m_mainViewModel = new MainWindowViewModel(m_startupModel.packageRepository,
                                                          m_startupModel.paperRepository,
                                                          m_startupModel.m_hpip,
                                                          m_startupModel.serverConnection,
                                                          m_startupModel.appSettings,
                                                          m_startupModel.m_printerRepository,
                                                          m_startupModel.saveCopy,
                                                          m_startupModel.metric,
                                                          m_startupModel.userAgent,
                                                          null);

                // Uses the job repository of the first package; an empty package list throws,
                // which the catch block below reports as a startup error.
                m_startupModel.m_applicationController = new ApplicationController(
                    m_startupModel.packageRepository.Packages[0].JobRepository,
                    m_startupModel.m_hpip,
                    m_startupModel.serverConnection,
                    m_mainViewModel,
                    ServiceLocator.Instance.GetService<IShutdownService>());

                // The view model and controller need each other, so the controller is attached to
                // the view model only after both exist.
                m_mainViewModel.SetApplicationController(m_startupModel.m_applicationController);

                MainWindow window = new MainWindow(m_mainViewModel, m_startupModel.m_applicationController);

                // Only the first argument is used; it is parsed now but sent only after the server
                // connection is initialized, further down.
                if (e.Args.Length > 0)
                {
                    ProcessCommandLine(e.Args[0], m_startupModel.serverConnection);
                }

                // Create Services
                CreateChangeLanguageNotificationService(window);
                // Window-dependent services are registered only after MainWindow is constructed,
                // since each takes it as its parent.
                CreateUIWelcomeScreenService(window);
                CreateUITurboTajFirmwareUpdateService(window, m_startupModel.userAgent.UserAgent);
                CreateSmallFormatDiscoveryService(window);
                CreateUICIPScreenService(window);
                CreateOKDialogService(window);

                // Declared as null first so the lambda can refer to itself and unsubscribe.
                EventHandler requestCloseHandler = null;
                // Cancels metrics, unsubscribes so a repeated request does not close again, and
                // closes the window, which fires window_Closed; the Restart flag is copied before
                // the view model is disposed.
                requestCloseHandler = (sender, args) =>
                {
                    // Cancel the metric uploader.
                    m_startupModel.CancelMetricsUpload();

                    m_startupModel.m_applicationController.RequestClose -= requestCloseHandler;

                    window.Close();

                    this.RestartApplication = m_mainViewModel.Restart;
                    m_mainViewModel.Dispose();
                };
                this.m_startupModel.m_applicationController.RequestClose += requestCloseHandler;
                window.DataContext = m_mainViewModel;
                window.Closed += new EventHandler(window_Closed);
                window.Show();

                // The temporary window is closed only after the main window is visible.
                dummyWindow.Close();

                // These steps run after the main window is shown.
                m_startupModel.InitAnalyzers();
                m_startupModel.InitPrinterMgr();

                m_startupModel.InitServerConnection();
                // SendCommandLine relies on the _command parsed earlier in this method.
                if (e.Args.Length > 0)
                {
                    SendCommandLine();
                }

                if (m_startupModel.appSettings.ShowWelcomeDialog.Value)
                {
                    m_mainViewModel.ShowWelcomeDialog();
                }

                // Metrics start last, after the server connection and the welcome dialog.
                m_startupModel.InitializeMetricsSubsystem();
            }
            catch (Exception x)
            {
                // Any failure in the steps above is logged, shown in a box owned by the temporary
                // window, and ends the app with exit code 1.
                System.Diagnostics.Trace.WriteLine("");
                System.Diagnostics.Trace.WriteLine("Error initializing HP IP: " + x.ToString());

                MessageBox.Show(dummyWindow, "Error starting application: " + x.ToString(), "HP ePrint & Share", MessageBoxButton.OK, MessageBoxImage.Error);
                dummyWindow.Close();

                Shutdown(1);
            }
        }
        
        private void ShowSplashScreen()
        {
            _splashScreen = new IpSplashScreen();
            _splashScreen.Show();
        }
        
        private void CloseSplashScreen()
        {
            if (_splashScreen != null)
            {
                // Closing is queued at Background priority, so the splash stays open until the
                // dispatcher has handled the work queued at higher priority.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action) (() => _splashScreen.Close()));
            }
        }

        /// <summary>
        /// However the main window is closed, the controller is shut down.
        /// </summary>
        private void window_Closed(object sender, EventArgs e)
        {
            m_startupModel.m_applicationController.Shutdown();
        }

        #region [ Localization Support ]

        /// <summary>
        /// When no language is saved, the current culture is stored in the settings first, so
        /// SetCulture always gets a value.
        /// </summary>
        private void InitializeLocalization(ApplicationSettings appSettings)
        {
            if (string.IsNullOrEmpty(appSettings.Language))
            {
                string lang = appSettings.GetCurrentCulture();
                appSettings.Language = lang;
            }

            appSettings.SetCulture(appSettings.Language);
        }

        #endregion

        #region [ Services ]

        /// <summary>
        /// These services take no window, so they are registered before the main window exists.
        /// </summary>
        private static void CreateUIServices()
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<IMessageBoxService>(new MessageBoxService());
            serviceLocator.AddService<IAddFileDialogService>(new AddFileDialogService());
            serviceLocator.AddService<IFolderBrowserService>(new FolderBrowserService());
            serviceLocator.AddService<ILiteralStringLocator>(new LiteralStringLocator());
            serviceLocator.AddService<IShutdownService>(new ShutdownService());
        }

        private static void CreateChangeLanguageNotificationService(Window parent)
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<IChangeLanguageNotification>(new ChangeLanguageNotificationService(parent));
        }

        private static void CreateUIWelcomeScreenService(Window parent)
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<IWelcomeDialogService>(new WelcomeScreenService(parent));
        }

        private static void CreateUITurboTajFirmwareUpdateService(Window parent, string userAgent)
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<ITurboTajFirmwareUpdate>(new TurboTajFirmwareUpdateService(parent, userAgent));
        }

        private void CreateSmallFormatDiscoveryService(Window parent)
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<ISmallFormatDiscoveryService>(new SmallFormatDiscoveryService(parent));
        }        

        private static void CreateUICIPScreenService(Window parent)
        {
            ServiceLocator serviceLocator = ServiceLocator.Instance;

            serviceLocator.AddService<ICIPDialogService>(new CIPScreenService(parent));
        }
        
        private static void CreateOKDialogService(Window parent)
        {
             ServiceLocator serviceLocator = ServiceLocator.Instance;

             serviceLocator.AddService<IOKDialog>(new OKDialogService(parent));
        }

        #endregion
        
        #region [ Command Processing Services ]

        // May be called as soon as the first instance of the app.
        public void ProcessCommandLine(string commandLine, ServerConnection serverConnection)
        {
            // A new parser is made on each call, so each call overwrites the previous _command; it
            // is given the controller and the proxy from GetHeleniProxy.
            _cmdParser = new CommandLineParser(m_startupModel.m_applicationController, serverConnection.GetHeleniProxy());
            _command = _cmdParser.Parse(commandLine);
            // Records the invoking application from the parsed command as the user agent's current
            // referrer.
            m_startupModel.userAgent.CurrentReferrer = _command.InvokingApplication;
        }

        //May be called as soon as a 2nd instance of the app.
        public void SendCommandLine()
        {
            // Copies the invoking application to the view model before the controller handles the
            // command.
            m_mainViewModel.InvokingApplication = _command.InvokingApplication;
            m_startupModel.m_applicationController.ProcessCommandLine(_command);
        }

        #endregion
    }

     /// <summary>
     /// With IsSingleInstance set, later launches call OnStartupNextInstance in the first process
     /// instead of creating a second App.
     /// </summary>
     public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
         App _app;
         public SingleInstanceApplicationWrapper()
	     { 
              this.IsSingleInstance = true;
         }

         protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
         {
             _app = new App();
             // Run blocks until App shuts down, so RestartApplication is read only after the
             // application has ended.
             _app.Run();

             if( _app.RestartApplication )
             {
                 // Launches a new process for the restart.
                 System.Windows.Forms.Application.Restart();
             }

             // Returning false tells the base class not to run its own startup loop, since App.Run
             // has already finished.
             return false;
         }

         /// <summary>
         /// Forwards only the first argument of a later launch to the running App; a launch without
         /// arguments changes nothing.
         /// </summary>
         protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
         {
             if (e != null && e.CommandLine != null && 0 < e.CommandLine.Count)
             {
                 _app.ProcessCommandLine(e.CommandLine[0], _app.ServerConnection);
                 _app.SendCommandLine();
             }
         }
     }

     public class Startup
     {
         /// <summary>
         /// WPF requires the main thread to be single-threaded apartment.
         /// </summary>
         [STAThread]
         public static void Main(string[] args)
         {
             SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();

             // The base Run either calls OnStartup in this process or passes the arguments to the
             // instance already running.
             wrapper.Run(args);
         }
     }
}
