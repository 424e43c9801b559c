/*
 * Holds the user's application settings in an ApplicationSettingsData object and mirrors that
 * object to an XML file. The constructor first sets defaults, then lays over them whatever
 * Deserialize reads from the file, then fills any remaining gaps from ConfigMgr and fixed values.
 * Each property setter and add/remove method writes its change into that object and calls
 * Serialize at once, so the file always holds the whole current state. Four endpoint values carry
 * isDefault flags, and Serialize writes those values out blank so the file keeps only values a
 * caller set. GetCurrentCulture and SetCulture map and apply thread cultures, checked against the
 * supported-language list in ConfigMgr.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Metrics;
using SolvoDex.Utils;
using System.Linq;

namespace SolvoDex.Model
{
    public class ApplicationSettings
    {
        /// <summary>
        /// Shared by all instances, with index 0 (mm) as the default. CurrentUnit is kept pointing
        /// at one of these objects, so callers can compare it against Units by reference.
        /// </summary>
        private static readonly ReadOnlyCollection<Unit> m_units = new ReadOnlyCollection<Unit>(new[]
                                                               {
                                                                   new Unit("mm", Unit.Standard.MM),
                                                                   new Unit("in", Unit.Standard.INCH)
                                                               });

        /// <summary>
        /// Read-only wrappers over the lists inside m_appSettingsData, built at the end of the
        /// constructor; Add and Remove calls on the underlying lists show through them.
        /// </summary>
        private ReadOnlyCollection<Paper> m_customSizes;
        private ReadOnlyCollection<QuickSet> m_QuickSets;

        /// <summary>
        /// Plain XML-serializable shape of the settings file. After a successful load, any element
        /// missing from the file takes the initializer or type default here, not the constructor's
        /// defaults: a missing ShowANSI reads back false and a missing nullable reads back null.
        /// That is why the constructor checks HasValue afterwards.
        /// </summary>
        public class ApplicationSettingsData
        {
            public string LocalCopyDirectory = string.Empty;
            public bool LocalCopy = false;
            public bool ShowANSI;
            public bool ShowISOA;
            public bool ShowISOB;
            public bool ShowArch;
            public bool ShowJIS;
            /// <summary>
            /// Never written to or read from the file, so EnableMetrics starts null on every
            /// construction until a caller sets it.
            /// </summary>
            [XmlIgnore]
            public Nullable<bool> EnableMetrics;
            public string MetricsUploadURL;
            public string TurboTajFWURL;
            public string TurboTajFWMD5Hash;
            public Nullable<bool> AskUserAboutUpdates;
            public Nullable<bool> DoNotAskUserForOnlineBackup;
            public Nullable<bool> CheckForUpdates;
            public Nullable<bool> CheckForUpdatesInOneWeek;
            public Nullable<DateTime> lastTimeCheckUpdates;
            public string UpdateInfoURL;
            public Nullable<bool> ShowWelcomeDialog;
            public string LastUsedPrinterId;
            public Nullable<bool> ApplySettingsToAllFiles;
            public string Language;
            /// <summary>
            /// Starts as the mm entry. A loaded file replaces this instance with a deserialized
            /// copy, which is why Deserialize looks the unit up again by UnitStandard.
            /// </summary>
            public Unit SelectedUnit = m_units[0];
            public List<Paper> CustomSizes = new List<Paper>();
            public List<QuickSet> QuickSets = new List<QuickSet>();
        }

        /// <summary>
        /// Deserialize replaces this object wholesale, so nothing may keep a reference to it from
        /// before the load.
        /// </summary>
        private ApplicationSettingsData m_appSettingsData = new ApplicationSettingsData();
        private String m_settingsFileName;
        private Unit m_currentUnitInList;

        /// <summary>
        /// One serializer is reused for both reading and writing the settings file.
        /// </summary>
        XmlSerializer m_xs = new XmlSerializer(typeof(ApplicationSettingsData));

        /// <summary>
        /// Each flag is true while its value came from ConfigMgr or a fixed default rather than
        /// from the file or a setter. Serialize blanks flagged values in the file, so a later load
        /// picks up the current default again.
        /// </summary>
        private bool isDefaultVersionURL, isDefaultMetricsURL, isDefaultTTAJFWURL, isDefaultTTAJFWHASH;

        private IMetric metric;
        public IMetric Metric
        {
            get { return metric; }
            set { metric = value; }
        }

        /// <summary>
        /// Leaves the file name, the metric and the collection wrappers unset; CustomSizes and
        /// QuickSets return null on such an instance.
        /// </summary>
        public ApplicationSettings() { }

        /// <summary>
        /// The order matters. Defaults are set first, Deserialize may then replace the whole data
        /// object, the HasValue and empty checks restore the defaults the file lacked, and only
        /// then are the wrappers built over the lists that were actually loaded.
        /// </summary>
        public ApplicationSettings(String settingsFileName, IMetric metric)
        {
            this.metric = metric;
            m_settingsFileName = settingsFileName;

            //Default value 
            m_appSettingsData.LocalCopy = false;
            m_appSettingsData.LocalCopyDirectory = "";
            m_appSettingsData.ShowANSI = true;
            m_appSettingsData.ShowISOA = true;
            // ShowArch, ShowISOB and ShowJIS default to true only for one particular AppSymbolName
            // read from ConfigMgr; otherwise they stay false.
            if (ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName").Equals("HPServiceDriver"))
            {
                m_appSettingsData.ShowArch = true;
                m_appSettingsData.ShowISOB = true;
                m_appSettingsData.ShowJIS = true;
            }
            m_appSettingsData.EnableMetrics = null;
            m_appSettingsData.MetricsUploadURL = "";
            m_appSettingsData.TurboTajFWURL = string.Empty;
            m_appSettingsData.TurboTajFWMD5Hash = string.Empty;
            m_appSettingsData.AskUserAboutUpdates = true;
            m_appSettingsData.DoNotAskUserForOnlineBackup = false;
            m_appSettingsData.CheckForUpdates = true;
            m_appSettingsData.CheckForUpdatesInOneWeek = true;
            m_appSettingsData.lastTimeCheckUpdates = null;
            m_appSettingsData.UpdateInfoURL = "";
            m_appSettingsData.ShowWelcomeDialog = true;
            m_appSettingsData.SelectedUnit = m_units[0];

            m_currentUnitInList = m_units[0]; // Use MM as default

            //deserialize the appSettingsData
            Deserialize();
            // A file with no value for a nullable setting deserializes it as null. These checks
            // put back the same defaults the constructor set before loading.
            if (!m_appSettingsData.AskUserAboutUpdates.HasValue)
            {
                m_appSettingsData.AskUserAboutUpdates = true;
            }
            if (!m_appSettingsData.DoNotAskUserForOnlineBackup.HasValue)
            {
                m_appSettingsData.DoNotAskUserForOnlineBackup = false;
            }
            if (!m_appSettingsData.CheckForUpdates.HasValue)
            {
                m_appSettingsData.CheckForUpdates = true;
            }
            if (!m_appSettingsData.CheckForUpdatesInOneWeek.HasValue)
            {
                m_appSettingsData.CheckForUpdatesInOneWeek = true;
            }
            if (!m_appSettingsData.lastTimeCheckUpdates.HasValue)
            {
                m_appSettingsData.lastTimeCheckUpdates = null;
            }
            if (!m_appSettingsData.ShowWelcomeDialog.HasValue)
            {
                m_appSettingsData.ShowWelcomeDialog = true;
            }
            if (!m_appSettingsData.ApplySettingsToAllFiles.HasValue)
            {
                m_appSettingsData.ApplySettingsToAllFiles = true;
            }
            // For this AppSymbolName the loaded value is overridden, so ApplySettingsToAllFiles is
            // true whatever the file holds.
            if (ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName").Equals("HPServiceDriver"))
            {
                m_appSettingsData.ApplySettingsToAllFiles = true;
            }
            // An empty or missing value means no caller set a URL. The current ConfigMgr value is
            // used and flagged as default, so Serialize will not save it. Example: the file holds
            // an empty UpdateInfoURL, so the config VersionInfoUrl is read here, used in memory,
            // and written back out as empty.
            if (m_appSettingsData.UpdateInfoURL == null
                || m_appSettingsData.UpdateInfoURL.Equals(string.Empty))
            {
                m_appSettingsData.UpdateInfoURL = ConfigMgr.Instance.ReadString("/Config/Values/VersionInfoUrl");
                isDefaultVersionURL = true;
            }
            if (m_appSettingsData.MetricsUploadURL == null
                || m_appSettingsData.MetricsUploadURL.Equals(string.Empty))
            {
                m_appSettingsData.MetricsUploadURL = ConfigMgr.Instance.ReadString("/Config/Values/MetricsUrl");
                isDefaultMetricsURL = true;
            }
            // Same scheme for the firmware location and its hash, but using fixed values instead
            // of config entries.
            if (string.IsNullOrEmpty(m_appSettingsData.TurboTajFWURL))
            {
                m_appSettingsData.TurboTajFWURL = "http://firmware-updates.example/TTfwupdate/INCR_TT_7.0.1.2.plt";
                isDefaultTTAJFWURL = true;
            }
            if (string.IsNullOrEmpty(m_appSettingsData.TurboTajFWMD5Hash))
            {
                m_appSettingsData.TurboTajFWMD5Hash = "99B3AFA47755C71F6026A126FD063C41";
                isDefaultTTAJFWHASH = true;
            }

            // Built after Deserialize so they wrap the loaded lists; built earlier, they would
            // wrap the default lists that Deserialize throws away.
            m_customSizes = new ReadOnlyCollection<Paper>(m_appSettingsData.CustomSizes);
            m_QuickSets = new ReadOnlyCollection<QuickSet>(m_appSettingsData.QuickSets);
        }

        /// <summary>
        /// This setter and those below store the value and rewrite the whole file through
        /// Serialize, so a failing file write surfaces as an exception from the setter.
        /// </summary>
        public bool LocalCopy
        {
            get { return m_appSettingsData.LocalCopy; }
            set
            {
                m_appSettingsData.LocalCopy = value;
                Serialize();
            }
        }

        public string LocalCopyDirectory
        {
            get { return m_appSettingsData.LocalCopyDirectory; }
            set
            {
                m_appSettingsData.LocalCopyDirectory = value;
                Serialize();
            }
        }

        public bool ShowANSI
        {
            get { return m_appSettingsData.ShowANSI; }
            set
            {
                m_appSettingsData.ShowANSI = value;
                Serialize();
            }
        }

        public bool ShowISOA
        {
            get { return m_appSettingsData.ShowISOA; }
            set
            {
                m_appSettingsData.ShowISOA = value;
                Serialize();
            }
        }

        public bool ShowISOB
        {
            get { return m_appSettingsData.ShowISOB; }
            set
            {
                m_appSettingsData.ShowISOB = value;
                Serialize();
            }
        }

        public bool ShowArch
        {
            get { return m_appSettingsData.ShowArch; }
            set
            {
                m_appSettingsData.ShowArch = value;
                Serialize();
            }
        }

        public bool ShowJIS
        {
            get { return m_appSettingsData.ShowJIS; }
            set
            {
                m_appSettingsData.ShowJIS = value;
                Serialize();
            }
        }

        /// <summary>
        /// A non-null value is also pushed to the metric when one is present. The value itself is
        /// never saved, because the field is XmlIgnore.
        /// </summary>
        public Nullable<bool> EnableMetrics
        {
            get { return m_appSettingsData.EnableMetrics; }
            set
            {
                m_appSettingsData.EnableMetrics = value;
                if(value.HasValue && metric != null)
                {
                    metric.IsEnabled = value.Value;
                }
                Serialize();
            }
        }

        /// <summary>
        /// Setting this or any other URL or hash clears its default flag, so the value is saved
        /// even if it equals the default. Setting it to empty saves empty, and the next
        /// construction falls back to the default again.
        /// </summary>
        public string MetricsUploadURL
        {
            get { return m_appSettingsData.MetricsUploadURL; }
            set
            {
                m_appSettingsData.MetricsUploadURL = value;
                isDefaultMetricsURL = false;
                Serialize();
            }
        }

        public string TurboTajFWUrl
        {
            get { return m_appSettingsData.TurboTajFWURL; }
            set
            {
                m_appSettingsData.TurboTajFWURL = value;
                isDefaultTTAJFWURL = false;
                Serialize();
            }
        }

        public string TurboTajFWMD5Hash
        {
            get { return m_appSettingsData.TurboTajFWMD5Hash; }
            set
            {
                m_appSettingsData.TurboTajFWMD5Hash = value;
                isDefaultTTAJFWHASH = false;
                Serialize();
            }
        }

        public Nullable<bool> AskUserAboutUpdates
        {
            get { return m_appSettingsData.AskUserAboutUpdates; }
            set
            {
                m_appSettingsData.AskUserAboutUpdates = value;
                Serialize();
            }
        }

        public Nullable<bool> DoNotAskUserForOnlineBackup
        {
            get { return m_appSettingsData.DoNotAskUserForOnlineBackup; }
            set
            {
                m_appSettingsData.DoNotAskUserForOnlineBackup = value;
                Serialize();
            }
        }

        public Nullable<bool> CheckForUpdates
        {
            get { return m_appSettingsData.CheckForUpdates; }
            set
            {
                m_appSettingsData.CheckForUpdates = value;
                Serialize();
            }
        }

        public Nullable<bool> CheckForUpdatesInOneWeek
        {
            get { return m_appSettingsData.CheckForUpdatesInOneWeek; }
            set
            {
                m_appSettingsData.CheckForUpdatesInOneWeek = value;
                Serialize();
            }
        }
        public Nullable<DateTime> LastTimeCheckForUpdates
        {
            get { return m_appSettingsData.lastTimeCheckUpdates; }
            set
            {
                m_appSettingsData.lastTimeCheckUpdates = value;
                Serialize();
            }
        }
        public Nullable<bool> ShowWelcomeDialog
        {
            get { return m_appSettingsData.ShowWelcomeDialog; }
            set
            {
                m_appSettingsData.ShowWelcomeDialog = value;
                Serialize();
            }
        }

        public Nullable<bool> ApplySettingsToAllFiles
        {
            get { return m_appSettingsData.ApplySettingsToAllFiles; }
            set
            {
                m_appSettingsData.ApplySettingsToAllFiles = value;
                Serialize();
            }
        }

        public string UpdateInfoURL
        {
            get { return m_appSettingsData.UpdateInfoURL; }
            set
            {
                m_appSettingsData.UpdateInfoURL = value;
                isDefaultVersionURL = false;
                Serialize();
            }
        }

        public string Language
        {
            get { return m_appSettingsData.Language; }
            set
            {
                m_appSettingsData.Language = value;
                Serialize();
            }
        }

        public ReadOnlyCollection<Unit> Units { get { return m_units; } }

        /// <summary>
        /// Stores the given object both as the in-memory current unit and in the saved data. The
        /// value is not checked against Units.
        /// </summary>
        public Unit CurrentUnit
        {
            get { return m_currentUnitInList; }
            set
            {
                m_currentUnitInList = value;
                m_appSettingsData.SelectedUnit = value;
                Serialize();
            }
        }

        /// <summary>
        /// Wrappers over the live lists. Changes go through the Add and Remove methods below, which
        /// also save the file.
        /// </summary>
        public ReadOnlyCollection<Paper> CustomSizes { get { return m_customSizes; } }
        public ReadOnlyCollection<QuickSet> QuickSets { get { return m_QuickSets; } }

        public string LastUsedPrinterId
        {
            get { return m_appSettingsData.LastUsedPrinterId; }
            set
            {
                m_appSettingsData.LastUsedPrinterId = value;
                Serialize();
            }
        }

        public void AddCustomSize(Paper paper)
        {
            m_appSettingsData.CustomSizes.Add(paper);
            Serialize();
        }

        /// <summary>
        /// Paper does not override Equals, so only that same object is removed. The file is
        /// rewritten even when nothing was removed.
        /// </summary>
        public bool RemoveCustomSize(Paper paper)
        {
            bool result = m_appSettingsData.CustomSizes.Remove(paper);
            Serialize();
            return result;
        }

        public void AddQuickSet(QuickSet quickset)
        {
            m_appSettingsData.QuickSets.Add(quickset);
            Serialize();
        }

        /// <summary>
        /// Returns false when the item was not in the list; the file is rewritten either way.
        /// </summary>
        public bool RemoveQuickSet(QuickSet quickset)
        {
            bool result = m_appSettingsData.QuickSets.Remove(quickset);
            Serialize();
            return result;
        }

        /// <summary>
        /// Writes the data with default-flagged values blanked, then restores them. File.Create
        /// truncates any existing file, and nothing here catches errors, so an I/O failure
        /// propagates to the caller.
        /// </summary>
        void Serialize()
        {
            if (isDefaultVersionURL)
            {
                m_appSettingsData.UpdateInfoURL = string.Empty;
            }
            if (isDefaultMetricsURL)
            {
                m_appSettingsData.MetricsUploadURL = string.Empty;
            }
            if (isDefaultTTAJFWURL)
            {
                m_appSettingsData.TurboTajFWURL = string.Empty;
            }
            if (isDefaultTTAJFWHASH)
            {
                m_appSettingsData.TurboTajFWMD5Hash = string.Empty;
            }

            // serializing the settings file
            using (Stream s = File.Create(m_settingsFileName)) m_xs.Serialize(s, m_appSettingsData);

            // Puts back the defaults blanked above. Without this, the getters would return empty
            // strings after the first save.
            if (isDefaultVersionURL)
            {
                m_appSettingsData.UpdateInfoURL = ConfigMgr.Instance.ReadString("/Config/Values/VersionInfoUrl");
            }
            if (isDefaultMetricsURL)
            {
                m_appSettingsData.MetricsUploadURL = ConfigMgr.Instance.ReadString("/Config/Values/MetricsUrl");
            }
            if (isDefaultTTAJFWURL)
            {
                m_appSettingsData.TurboTajFWURL = "http://firmware-updates.example/TTfwupdate/INCR_TT_7.0.1.2.plt";
            }
            if (isDefaultTTAJFWHASH)
            {
                m_appSettingsData.TurboTajFWMD5Hash = "99B3AFA47755C71F6026A126FD063C41";
            }
        }

        /// <summary>
        /// A missing file leaves the constructor defaults in place. XML that does not match
        /// ApplicationSettingsData raises InvalidOperationException, which is swallowed and also
        /// leaves the defaults. Other exceptions, such as access errors, are not caught.
        /// </summary>
        void Deserialize()
        {
            if (!File.Exists(m_settingsFileName)) return;

            try
            {
                using (Stream s = File.OpenRead(m_settingsFileName))
                {
                    // read data in from this file
                    m_appSettingsData = (ApplicationSettingsData)m_xs.Deserialize(s);

                    // Update the selected unit object with the one that's on the list so that changes in the list are reflected
                    Unit.Standard listSelectedItem = m_appSettingsData.SelectedUnit.UnitStandard;
                    // If no entry in m_units has the saved standard, m_currentUnitInList keeps the
                    // mm default set by the constructor.
                    foreach (Unit item in m_units)
                    {
                        if (item.UnitStandard == listSelectedItem)
                        {
                            m_currentUnitInList = item;
                            break;
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // this will happen if stream does not contain xml for the specific object
            }
        }

        /// <summary>
        /// Maps the thread's current culture to one of a fixed set of culture names by its
        /// two-letter language. English always gives en-US; any other language must also appear in
        /// the semicolon-separated LocSupportedLangs list, or the result is en-US. Example: de-AT
        /// with list "en;de" gives "de-DE", while fr-CA with the same list gives "en-US". Only the
        /// language counts, so pt-PT still gives pt-BR.
        /// </summary>
        public string GetCurrentCulture()
        {
            // Get the supported languages into a string array
            string[] supportedLanguages = ConfigMgr.Instance.ReadString("/Config/Values/LocSupportedLangs").Split(';');

            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            string currLanguage = cultureInfo.TwoLetterISOLanguageName;

            if (currLanguage == "en") return "en-US";
            else if (currLanguage == "es" && supportedLanguages.Contains<string>(currLanguage)) return "es-ES";
            else if (currLanguage == "de" && supportedLanguages.Contains<string>(currLanguage)) return "de-DE";
            else if (currLanguage == "fr" && supportedLanguages.Contains<string>(currLanguage)) return "fr-FR";
            else if (currLanguage == "it" && supportedLanguages.Contains<string>(currLanguage)) return "it-IT";
            else if (currLanguage == "pt" && supportedLanguages.Contains<string>(currLanguage)) return "pt-BR";
            else if (currLanguage == "ja" && supportedLanguages.Contains<string>(currLanguage)) return "ja-JP";
            else if (currLanguage == "ru" && supportedLanguages.Contains<string>(currLanguage)) return "ru-RU";
            else if (currLanguage == "ko" && supportedLanguages.Contains<string>(currLanguage)) return "ko-KR";
            else if (currLanguage == "pl" && supportedLanguages.Contains<string>(currLanguage)) return "pl-PL";
            else if (currLanguage == "zh" && supportedLanguages.Contains<string>(currLanguage))
            {
                // Chinese is split by the parent culture's Windows language code: CHT gives zh-tw,
                // while CHS, a missing parent or any other code gives zh-cn.
                if (cultureInfo.Parent == null) { return "zh-cn"; }

                if (cultureInfo.Parent.ThreeLetterWindowsLanguageName == "CHS") { return "zh-cn"; }
                else if (cultureInfo.Parent.ThreeLetterWindowsLanguageName == "CHT") { return "zh-tw"; }
                else { return "zh-cn"; }
            }
            else return "en-US";

        }

        /// <summary>
        /// Only the text before the first '-' is checked against the supported list; for example,
        /// "zh-tw" passes if "zh" is listed. A passing name goes to CultureInfo, which throws for a
        /// name it does not know. The argument must not be null.
        /// </summary>
        public void SetCulture(string culture)
        {
            string[] supportedLanguages = ConfigMgr.Instance.ReadString("/Config/Values/LocSupportedLangs").Split(';');

            CultureInfo currCultureInfo;

            if (supportedLanguages.Contains<string>(culture.Split('-')[0]))
            {
                currCultureInfo = new CultureInfo(culture);
            }
            else
            {
                currCultureInfo = new CultureInfo("en-US");
            }

            // Both the UI and formatting cultures are set, on the current thread only; other
            // threads keep theirs.
            Thread.CurrentThread.CurrentUICulture = currCultureInfo;
            Thread.CurrentThread.CurrentCulture = currCultureInfo;
        }
    }
}
