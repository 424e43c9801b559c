using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using SolvoDex.Model;
using SolvoDex.Utils;

namespace GalbeLix
{
    /// <summary>
    /// A printer driver installed on this computer, as the update check reports it.
    /// </summary>
    public class JSONPrinterInfo
    {
        public string PrinterModel { get; set; }
        public string DriverVersion { get; set; }
    }

    /// <summary>
    /// The update check's answer: whether a newer version is offered, and the page that offers it.
    /// </summary>
    public class JSONUpdateMgrResponse
    {
        public bool UpdateAvailable { get; set; }
        public string Uri { get; set; }
    }

    /// <summary>
    /// Asks the update server of the settings (UpdateInfoURL; by default the configuration's
    /// /Config/Values/VersionInfoUrl) for the latest version: it posts the program's name, version and language and the installed drivers as
    /// JSON, and reads back the latest version and the page that offers it ({"Version", "Uri"}).
    /// A newer version than this program's is an update.
    /// </summary>
    public class JSONUpdateMgr
    {
        private class LatestVersion
        {
            public string Version { get; set; }
            public string Uri { get; set; }
        }

        /// <summary>
        /// Null when the server cannot be reached or its answer cannot be read.
        /// </summary>
        public JSONUpdateMgrResponse IsNewVersionAvailable(List<JSONPrinterInfo> printerList, ApplicationSettings appSettings, string userAgent)
        {
            string verURL = appSettings.UpdateInfoURL;
            Version currentVersion = typeof(JSONUpdateMgr).Assembly.GetName().Version;

            string request = JsonConvert.SerializeObject(new
            {
                Product = ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName"),
                Version = currentVersion.ToString(),
                Language = appSettings.Language,
                Printers = printerList
            });

            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("user-agent", userAgent);
                    client.Headers.Add("content-type", "application/json");
                    string reply = client.UploadString(verURL, request);

                    LatestVersion latest = JsonConvert.DeserializeObject<LatestVersion>(reply);
                    return new JSONUpdateMgrResponse
                    {
                        UpdateAvailable = currentVersion < new Version(latest.Version),
                        Uri = latest.Uri
                    };
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error checking for a new version: " + ex.ToString());
                return null;
            }
        }
    }
}
