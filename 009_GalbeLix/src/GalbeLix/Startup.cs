using System;
using System.Net;
using SolvoDex;
using SolvoDex.ViewModel;
using Microsoft.VisualBasic.ApplicationServices;
using SolvoDex.Model;
using System.Xml;
using System.Reflection;
using SolvoDex.Utils;

namespace GalbeLix {
  /// <summary>
  /// Entry point wrapper that keeps the application single-instance. The first launch creates
  /// and runs the application object; later launches pass their command line to the running instance.
  /// </summary>
  public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase {
    private App app;
    public SingleInstanceApplicationWrapper() {
      this.IsSingleInstance = true;
    }

    protected override bool OnStartup(StartupEventArgs e) {
      // First time app is launched
      this.app = new App();
      app.Run();
      return false;
    }

    protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e) {
      // Subsequent launches
      if (0 < e.CommandLine.Count) {
        // Pass the first command line argument to the running instance.
        app.ProcessCommandLine(e.CommandLine[0]);
      }
    }
  }

  public class Startup {
    [STAThread]
    public static void Main(string[] args) {
      SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
      wrapper.Run(args);
    }
  }

  public sealed class UpdateMgr {
    private UpdateMgr()
    { }

    private static readonly UpdateMgr instance = new UpdateMgr();

    public static UpdateMgr Instance
    {
      get
      {
        return instance;
      }
    }

    public string latestVersionText { get; set; }
    public Version latestVersion { get; set; }
    public string latestVersionURL { get; set; }
    public string currentVersionText { get; set; }
    public Version currentVersion { get; set; }
    public string whatsNewText { get; set; }

    public bool IsNewVersionAvailable(ApplicationSettings appsettings) {
      // get version info from the configured URL
      string verURL = ConfigMgr.Instance.ReadString("/Config/Values/VersionInfoUrl");
      // Reads the version XML straight from the configured URL; DTDs are ignored.
      XmlTextReader vReader = new XmlTextReader(verURL);
      vReader.DtdProcessing = DtdProcessing.Ignore;
      XmlDocument vDoc = new XmlDocument();

      bool error = false;
      XmlNode xmlnode;

      try {
        vDoc.Load(vReader);
        xmlnode = vDoc.SelectSingleNode("product/version");
        latestVersionText = xmlnode.InnerText;
        latestVersion = new Version(latestVersionText);
        xmlnode = vDoc.SelectSingleNode("product/URL");
        latestVersionURL = xmlnode.InnerText;
        whatsNewText = vDoc.SelectSingleNode("product/whatsnew").InnerText;
      } catch (WebException ex) {
          System.Diagnostics.Trace.WriteLine("Error downloading the version info XML: " + ex.ToString());
          error = true;
      } catch (Exception ex) {
          System.Diagnostics.Trace.WriteLine("Error reading the version info XML: " + ex.ToString());
          error = true;
      }

      if (error) {
        return false;
      }

      // get current version number
      Assembly asm = Assembly.GetEntryAssembly();
      currentVersion = asm.GetName().Version;
      currentVersionText = asm.GetName().Version.ToString();

      if (currentVersion < latestVersion) {
        // new version found
        return true;
      } else {
        // version is up to date
        return false;
      }
    }
  }
}
