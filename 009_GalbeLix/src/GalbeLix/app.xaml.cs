using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SolvoDex;
using SolvoDex.Model;
using SolvoDex.ViewModel;
using System.Globalization;
using System.Threading;
using SolvoDex.Utils;

namespace GalbeLix {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Commit baseline")]
    public partial class App : Application {
        private HPIPLink m_hpip;
        private string solvoDexAppDataDir;
        MainWindowViewModel m_mainViewModel;

        public App() {
            // The app must not shut down when the splash or update windows close before the main
            // window exists; OnStartup switches this later.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            // Init app UI language based on the language supported by both SolvoDex and the host OS
            // In this context, UI language also equals to the locale to the host OS
            // For simplicity, we use intermediate arrays to store supported languages instead of using 
            // resource file keys/values.
            string supportedLanguages = ConfigMgr.Instance.ReadString("/Config/Values/LocSupportedLangs");
            // Supported codes are ';'-separated two-letter names, e.g. "de;fr". Unlisted languages
            // fall back to en-US.
            string[] arrLangs = supportedLanguages.Split(';');
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string twoLetterLangName = culture.TwoLetterISOLanguageName;

            CultureInfo newCulture;
            // English is forced to en-US whether or not it is listed.
            if (twoLetterLangName == "en") {
                //special case: setting culture to "en-XX" causes operating system to call back this app for resources.
                //Thus we had to set it to the default "en-US" culture to make it work.
                newCulture = new CultureInfo("en-US");
            //Note: We only support 2 types of regions for Chinese: Simplified Chinese and Tranditional Chinese
            } else if (twoLetterLangName == "es" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("es-ES");
            } else if (twoLetterLangName == "de" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("de-DE");
            } else if (twoLetterLangName == "fr" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("fr-FR");
            } else if (twoLetterLangName == "it" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("it-IT");
            } else if (twoLetterLangName == "pt" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("pt-BR");
            } else if (twoLetterLangName == "ja" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("ja-JP");
            } else if (twoLetterLangName == "ru" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("ru-RU");
            } else if (twoLetterLangName == "ko" && arrLangs.Contains(twoLetterLangName)) {
                newCulture = new CultureInfo("ko-KR");
            } else if (twoLetterLangName == "zh" && arrLangs.Contains(twoLetterLangName)) {
                // Chinese maps to Simplified unless the parent culture is reported as "CHT"; a
                // missing parent or any other name also gives zh-cn.
                if (culture.Parent == null) {
                    newCulture = new CultureInfo("zh-cn");
                } else {
                    if (culture.Parent.ThreeLetterWindowsLanguageName == "CHS") {
                        newCulture = new CultureInfo("zh-cn");
                    } else if (culture.Parent.ThreeLetterWindowsLanguageName == "CHT") {
                        newCulture = new CultureInfo("zh-tw");
                    } else {
                        newCulture = new CultureInfo("zh-cn");
                    }
                }
            } else {
                //default to English US if unknown culture name for the host C++ system
                newCulture = new System.Globalization.CultureInfo("en-US");
            }

            // Only the UI culture changes, so number and date formatting keep the system culture.
            Thread.CurrentThread.CurrentUICulture = newCulture;
        }

        /// <summary>
        /// Only logs; it does not stop the process from terminating.
        /// </summary>
        private static void MyHandler(object sender, UnhandledExceptionEventArgs args) {
            Exception e = (Exception)args.ExceptionObject;
            System.Diagnostics.Trace.WriteLine("--> Unhandled Exception: " + e.Message);
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Ignore the exception and continue running.
            e.Handled = true;
            System.Diagnostics.Trace.WriteLine("--> Dispatcher Unhandled Exception: " + e.Exception.ToString());
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Refactoring startup paths is future work.")]
        protected override void OnStartup(StartupEventArgs e) {
            // The data folder and log must exist first, because later startup failures are written
            // to the trace log.
            solvoDexAppDataDir = CreateSolvoDexAppDataDir();
            InitializeAppLogging(solvoDexAppDataDir);

            // Handle uncaught exceptions
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);

            // Handle uncaught UI exceptions
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // Create invisible window
            var invisibleWindow = new Window() {
                AllowsTransparency = true,
                Background = System.Windows.Media.Brushes.Transparent,
                WindowStyle = WindowStyle.None,
                Top = 0, Left = 0,
                Width = 1, Height = 1,
                ShowInTaskbar = false
            };
            // Gives the startup message boxes an owner window before the main window exists.
            invisibleWindow.Show();
            try {
                base.OnStartup(e);

                // Show the splash screen
                string splashScreenFile = ConfigMgr.Instance.ReadString("/Config/Values/SplashScreenFile");
                var splashScreen = new SplashScreen(splashScreenFile);
                splashScreen.Show(true);

                this.InitializeHPIP(this.solvoDexAppDataDir);
                CreateUIServices();

                // Create a new package repository. Packages will reference pages defined in the HP IP document library.
                PackageRepository packageRepository = new PackageRepository();
                Package package = new Package("New Package", "Today - Now");
                packageRepository.AddNewPackage(package);

                //--- init application settings ---
                String appSettingsFile = System.IO.Path.Combine(this.m_hpip.m_solvoDexAppDataDir, "settings.xml");
                ApplicationSettings appSettings = new ApplicationSettings(appSettingsFile);

                // Check for new app versions
                if (appSettings.AskUserAboutUpdates.Value == true) {
                    // Cleared before asking, so the question is asked only once even when the
                    // dialog is dismissed without Yes or No.
                    appSettings.AskUserAboutUpdates = false;
                    MessageBoxResult result = MessageBox.Show(invisibleWindow, Constants.getLiteralString("litCheckNewVersion"), ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName"), MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes) {
                        appSettings.CheckForUpdates = true;
                        appSettings.CheckForUpdatesInOneWeek = false;
                    } else if (result == MessageBoxResult.No) {
                        appSettings.CheckForUpdates = false;
                        appSettings.CheckForUpdatesInOneWeek = false;
                    }
                }

                // Check for updates on startup, or once a week if so configured
                if (appSettings.CheckForUpdates.Value || (appSettings.CheckForUpdatesInOneWeek.Value && (appSettings.LastTimeCheckForUpdates + new TimeSpan(7, 0, 0, 0)) < DateTime.Now)) {
                    UpdateMgr um = UpdateMgr.Instance;
                    bool newVersionAvailable = um.IsNewVersionAvailable(appSettings);
                    string latestVerURL = um.latestVersionURL;
                    string latestVerText = um.latestVersionText;
                    if (newVersionAvailable == true) {
                        var newVersionDialog = new NewVersionAvailable(appSettings);
                        newVersionDialog.ShowDialog();
                    }
                }

                PaperRepository paperRepo = new PaperRepository(appSettings);
                ServerConnection sc = new ServerConnection();
                this.m_mainViewModel = new MainWindowViewModel(packageRepository, paperRepo, this.m_hpip, sc, appSettings);

                // Create the main window for the view model
                var window = new MainWindow(this.m_mainViewModel);

                EventHandler handler = null;
                // The handler removes itself before closing, so a repeated RequestClose cannot
                // close and dispose twice.
                handler = (d2, e2) => {
                    this.m_mainViewModel.RequestClose -= handler;
                    window.Close();
                    this.m_mainViewModel.Dispose();
                };
                this.m_mainViewModel.RequestClose += handler;
                window.DataContext = this.m_mainViewModel;

                window.Show();

                // From now on the application ends when its last window closes
                this.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
                invisibleWindow.Close();

                // Perform command line processing for startup case (the case where SolvoDex is started from a command line).
                if (e.Args.Length > 0) {
                    this.ProcessCommandLine(e.Args[0]);
                }
            }
            catch (Exception ex) {
                Trace.WriteLine("");
                Trace.WriteLine("Error initializing HP IP: " + ex.ToString());
                MessageBox.Show(invisibleWindow, "Error starting application: " + ex.ToString(), "Fabrikam ePrint & Share", MessageBoxButton.OK, MessageBoxImage.Error);
                invisibleWindow.Close();
                // Exit code 1 reports the startup failure.
                Shutdown(1);
            }
        }

        private static void CreateUIServices() {
            var locator = SolvoDex.Services.ServiceLocator.Instance;
            locator.AddService<SolvoDex.Services.IMessageBoxService>(new MessageBoxService());
            locator.AddService<SolvoDex.Services.IAddFileDialogService>(new AddFileDialogService());
            locator.AddService<SolvoDex.Services.ILiteralStringLocator>(new LiteralStringLocator());
        }

        private static void InitializeAppLogging(String solvoDexAppDataDir) {
            string appLogFileName = System.IO.Path.Combine(solvoDexAppDataDir, "application.log");
            Trace.Listeners.Add(new TextWriterTraceListener(appLogFileName));
            Trace.AutoFlush = true;

            Trace.WriteLine("");
            Trace.WriteLine(">>>>>>>>>>>>>>>>>>>>>> Starting Fabrikam ePrint & Share at " + DateTime.Now);
        }

        private void InitializeHPIP(String solvoDexAppDataDir) {
            try {
                this.m_hpip = new HPIPLink(solvoDexAppDataDir);
            }
            catch (Exception ex) {
                Trace.WriteLine("\nError initializing HP IP: " + ex.ToString());
                // Rethrown so OnStartup's catch reports the error and shuts down.
                throw;
            }
        }

        /// <summary>
        /// Constructs the full solvoDex Application Data folder path in the following format:
        /// <User Profile or remote profile root>\Application Data\MellaDor\solvoDex
        /// </summary>
        /// <returns>Fully qualified path string solvoDexAppDataDir.</returns>
        private static String CreateSolvoDexAppDataDir() {
            // Get the common OS path for user related application data (aka profile root or Application Data)
            // N.B. This works for both remote and local profiles.
            string osAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Append vendor name
            string osAppDataDir = System.IO.Path.Combine(osAppDataFolder, "MellaDor");

            // Ensure top folder exists
            System.IO.Directory.CreateDirectory(osAppDataDir);

            // Read app data dir name ("solvoDex")
            string productName = ConfigMgr.Instance.ReadString("/Config/Values/SolvoDexAppDataDir");

            // Construct complete path to data folder
            string solvoDexAppDataDir = System.IO.Path.Combine(osAppDataDir, productName);

            // Ensure app data folder exists
            System.IO.Directory.CreateDirectory(solvoDexAppDataDir);

            return solvoDexAppDataDir;
        }

        public void ProcessCommandLine(String commandLine) {
            m_mainViewModel.ProcessCommandLine(commandLine);
        }

        [Conditional("DEBUG")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Method should be removed from final product.")]
        private void LoadPackageListFromXML(Package package) {
        }
    }
}
