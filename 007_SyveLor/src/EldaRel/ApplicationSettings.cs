/*
 * Holds application settings in memory and persists them as XML in a single file. The constructor
 * loads the file if it exists, then fills any missing values with defaults, including two URLs
 * supplied by the caller. Each property setter writes the whole settings object back to the file
 * at once. Two flags remember which URLs came from the defaults. Serialize writes those URLs as
 * empty strings, which keeps the defaults out of the file and lets later runs use whatever
 * defaults they are given.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace EldaRel
{
    public class ApplicationSettings : IApplicationSettings
    {
        private string m_settingsFileName = null;
        /// <summary>
        /// Deserialize replaces this object wholesale when the file parses, so the defaults set on
        /// it in the constructor survive only when there is no readable file.
        /// </summary>
        private ApplicationSettingsData m_appSettingsData = new ApplicationSettingsData();
        private XmlSerializer m_xs = new XmlSerializer(typeof(ApplicationSettingsData));

        private string m_defaultUpdateUrl;
        private string m_defaultMetricsUrl;

        /// <summary>
        /// True while UpdateInfoURL holds the constructor's default rather than a value that was
        /// read from the file or set.
        /// </summary>
        private bool isDefaultVersionURL;
        private bool isDefaultMetricsURL;

        public ApplicationSettings(string settingsFileName, string defaultUpdateUrl, string defaultMetricsUrl)
        {
            this.m_settingsFileName = settingsFileName;
            this.m_defaultUpdateUrl = defaultUpdateUrl;
            this.m_defaultMetricsUrl = defaultMetricsUrl;
            this.m_appSettingsData.CheckForUpdates = true;
            this.m_appSettingsData.CheckForUpdatesInOneWeek = true;
            this.m_appSettingsData.DoNotUpload = false;
            this.m_appSettingsData.DisableAlerts = false;
            this.m_appSettingsData.lastTimeCheckUpdates = null;
            this.m_appSettingsData.UpdateInfoURL = string.Empty;
            this.m_appSettingsData.MetricsUploadURL = string.Empty;
            // Must run before the checks below, because a loaded file leaves a field null when its
            // element was absent.
            this.Deserialize();

            if (!this.m_appSettingsData.CheckForUpdates.HasValue)
            {
                this.m_appSettingsData.CheckForUpdates = true;
            }
            if (!this.m_appSettingsData.CheckForUpdatesInOneWeek.HasValue)
            {
                this.m_appSettingsData.CheckForUpdatesInOneWeek = true;
            }
            if (!this.m_appSettingsData.DoNotUpload.HasValue)
            {
                this.m_appSettingsData.DoNotUpload = false;
            }
            if (!this.m_appSettingsData.DisableAlerts.HasValue)
            {
                this.m_appSettingsData.DisableAlerts = false;
            }
            if (!this.m_appSettingsData.lastTimeCheckUpdates.HasValue)
            {
                this.m_appSettingsData.lastTimeCheckUpdates = null;
            }

            // A null or empty URL, whether from the file or because no file exists, is replaced by
            // the default and flagged. For example, a file holding an empty UpdateInfoURL yields
            // the default URL in memory, and saving writes the empty string again.
            if (this.m_appSettingsData.UpdateInfoURL == null || this.m_appSettingsData.UpdateInfoURL.Equals(string.Empty))
            {
                this.m_appSettingsData.UpdateInfoURL = this.m_defaultUpdateUrl;
                this.isDefaultVersionURL = true;
            }

            if (this.m_appSettingsData.MetricsUploadURL == null || this.m_appSettingsData.MetricsUploadURL.Equals(string.Empty))
            {
                this.m_appSettingsData.MetricsUploadURL = this.m_defaultMetricsUrl;
                this.isDefaultMetricsURL = true;
            }
        }

        public bool? CheckForUpdates
        {
            get { return this.m_appSettingsData.CheckForUpdates; }
            // Every setter rewrites the full file, so an IO error from File.Create surfaces from
            // the property assignment itself.
            set
            {
                this.m_appSettingsData.CheckForUpdates = value;
                this.Serialize();
            }
        }

        public bool? CheckForUpdatesInOneWeek
        {
            get { return this.m_appSettingsData.CheckForUpdatesInOneWeek; }
            set
            {
                this.m_appSettingsData.CheckForUpdatesInOneWeek = value;
                this.Serialize();
            }
        }

        public bool? DoNotUpload
        {
            get { return this.m_appSettingsData.DoNotUpload; }
            set
            {
                this.m_appSettingsData.DoNotUpload = value;
                this.Serialize();
            }
        }

        public bool? DisableAlerts
        {
            get { return this.m_appSettingsData.DisableAlerts; }
            set
            {
                this.m_appSettingsData.DisableAlerts = value;
                this.Serialize();
            }
        }

        public DateTime? LastTimeCheckForUpdates
        {
            get { return this.m_appSettingsData.lastTimeCheckUpdates; }
            set
            {
                this.m_appSettingsData.lastTimeCheckUpdates = value;
                this.Serialize();
            }
        }

        public string UpdateInfoURL
        {
            get { return this.m_appSettingsData.UpdateInfoURL; }
            set
            {
                this.m_appSettingsData.UpdateInfoURL = value;
                // An explicitly set URL is persisted as given, even if it equals the default.
                // Setting an empty string stores it empty, and the next load falls back to the
                // default again.
                this.isDefaultVersionURL = false;
                this.Serialize();
            }
        }

        public string MetricsUploadURL
        {
            get { return this.m_appSettingsData.MetricsUploadURL; }
            set
            {
                this.m_appSettingsData.MetricsUploadURL = value;
                this.isDefaultMetricsURL = false;
                this.Serialize();
            }
        }

        /// <summary>
        /// XmlSerializer reads and writes these public nullable fields, so an element missing from
        /// the file comes back as null.
        /// </summary>
        public class ApplicationSettingsData
        {
            public bool? CheckForUpdates;
            public bool? CheckForUpdatesInOneWeek;
            public bool? DoNotUpload;
            public DateTime? lastTimeCheckUpdates;
            public bool? DisableAlerts;
            public string UpdateInfoURL;
            public string MetricsUploadURL;
        }

        /// <summary>
        /// Blanks default URLs, writes the file, then restores them, so callers never see the empty
        /// values in memory.
        /// </summary>
        private void Serialize()
        {
            if (this.isDefaultVersionURL)
            {
                this.m_appSettingsData.UpdateInfoURL = string.Empty;
            }
            if (this.isDefaultMetricsURL)
            {
                this.m_appSettingsData.MetricsUploadURL = string.Empty;
            }

            // File.Create truncates any existing file, so the file reflects only the current
            // object.
            using (Stream fs = File.Create(this.m_settingsFileName))
            {
                this.m_xs.Serialize(fs, this.m_appSettingsData);
            }

            if (this.isDefaultVersionURL)
            {
                this.m_appSettingsData.UpdateInfoURL = this.m_defaultUpdateUrl;
            }
            if (this.isDefaultMetricsURL)
            {
                this.m_appSettingsData.MetricsUploadURL = this.m_defaultMetricsUrl;
            }
        }

        private void Deserialize()
        {
            // A missing file leaves the constructor's defaults in place.
            if (!File.Exists(this.m_settingsFileName))
            {
                return;
            }
            try
            {
                using (Stream fs = File.OpenRead(this.m_settingsFileName))
                {
                    // A malformed file makes XmlSerializer throw InvalidOperationException, which
                    // is swallowed so the defaults stay in use. Other exceptions, such as IO
                    // errors, propagate to the constructor.
                    this.m_appSettingsData = (ApplicationSettingsData)this.m_xs.Deserialize(fs);
                }
            }
            catch (System.InvalidOperationException)
            {
            }
        }
    }
}
