/*
 * Caches the paper sizes offered by one plot device and sorts them into groups for display.
 * SetCurrentDevice loads the device's PlotConfig through PlotConfigManager only when the device
 * name changes, disposing the previous config and emptying every list first, then rebuilds the
 * lists and a local-to-canonical name dictionary from the device's canonical media names. The
 * getters hand out the live lists, so a caller holding one sees it cleared and refilled after a
 * device change, recent list included. Until the first SetCurrentDevice call all lists are empty
 * and GetLocalMediaName returns an empty string.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.PlottingServices;
using System.Collections.Specialized;

namespace GalbeZo.Model
{
    public class MediaMan
    {
        /// <summary>
        /// Immutable pair of the name a device shows for a paper size and its canonical name; the
        /// recent list compares entries by the canonical name only.
        /// </summary>
        public class MediaDesc
        {
            private String m_localMediaName;
            private String m_canonicalMediaName;

            public String LocalMediaName
            {
                get { return m_localMediaName; }
            }

            public String CanonicalMediaName
            {
                get { return m_canonicalMediaName; }
            }

            public MediaDesc(String localMediaName, String canonicalMediaName)
            {
                m_localMediaName = localMediaName;
                m_canonicalMediaName = canonicalMediaName;
            }
        }


        private PlotConfig m_plotConfig;        
        /// <summary>
        /// Reverse lookup from local to canonical name; the forward direction asks m_plotConfig
        /// directly.
        /// </summary>
        private Dictionary<String, String> m_mediaDict;
        private List<MediaDesc> m_filteredMediaList;

        private List<MediaDesc> m_ISOMediaList;
        private List<MediaDesc> m_ANSIMediaList;
        private List<MediaDesc> m_ARCHMediaList;
        private List<MediaDesc> m_recentMediaList;
        private List<MediaDesc> m_customMediaList;

        /// <summary>
        /// Created lazily by GetMediaMan and kept for the life of the process, so all callers share
        /// one device cache.
        /// </summary>
        private static MediaMan m_mediaMan;

        private MediaMan()
        {
            m_mediaDict = new Dictionary<String, String>();
            m_filteredMediaList = new List<MediaDesc>();
            m_ISOMediaList = new List<MediaDesc>();
            m_ANSIMediaList = new List<MediaDesc>();
            m_ARCHMediaList = new List<MediaDesc>();
            m_recentMediaList = new List<MediaDesc>();
            m_customMediaList = new List<MediaDesc>();
        }

        public static MediaMan GetMediaMan()
        {
            if (m_mediaMan == null)
            {
                m_mediaMan = new MediaMan();
            }
            return m_mediaMan;
        }

        public void SetCurrentDevice(String deviceName)
        {           
            SetPlotConfigForDevice(deviceName);
        }
        
        public List<MediaDesc> GetFilteredMediaList()
        {
            return m_filteredMediaList;
        }

        public List<MediaDesc> GetISOMediaList()
        {
            return m_ISOMediaList;
        }

        public List<MediaDesc> GetANSIMediaList()
        {
            return m_ANSIMediaList;
        }

        public List<MediaDesc> GetARCHMediaList()
        {
            return m_ARCHMediaList;
        }

        public List<MediaDesc> GetRecentMediaList()
        {
            return m_recentMediaList;
        }

        /// <summary>
        /// Matching is by canonical name, so an entry with a known canonical name but another local
        /// name is ignored; new entries go to the end, keeping first-use order.
        /// </summary>
        public void AddToRecentList(MediaDesc aMediaDesc)
        {
            bool found = false;
            foreach (MediaDesc mediaDesc in m_recentMediaList)
            {
                if (mediaDesc.CanonicalMediaName == aMediaDesc.CanonicalMediaName)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                m_recentMediaList.Add(aMediaDesc);
            }
        }
        
        public List<MediaDesc> GetCustomMediaList()
        {
            return m_customMediaList;
        }

        public String GetLocalMediaName(String canonicalMediaName)
        {
            if (m_plotConfig != null)
            {
                return m_plotConfig.GetLocalMediaName(canonicalMediaName);                
            }
            return "";
        }

        public String GetCanonicalMediaName(String localMediaName)
        {
            // TryGetValue overwrites the out argument, so an unknown local name returns null
            // rather than the empty string assigned here.
            String result = "";            
            m_mediaDict.TryGetValue(localMediaName, out result);            
            return result;
        }

        private void SetPlotConfigForDevice(String deviceName)
        {
            // Calling again with the current device name keeps the loaded config and lists; only a
            // different name, or no config yet, triggers a reload.
            if ((m_plotConfig != null) && (m_plotConfig.DeviceName != deviceName))
            {
                m_plotConfig.Dispose();
                m_plotConfig = null;
                m_mediaDict.Clear();
                m_filteredMediaList.Clear();
                m_ISOMediaList.Clear();
                m_ANSIMediaList.Clear();
                m_ARCHMediaList.Clear();
                m_recentMediaList.Clear();
                m_customMediaList.Clear();
            }
            if (m_plotConfig == null)
            {
                m_plotConfig = PlotConfigManager.SetCurrentConfig(deviceName);
                BuildMediaLists();
                BuildMediaDict();
            }
        }

        /// <summary>
        /// Every canonical name goes into the filtered list and into exactly one group, tested in
        /// the order ISO, ANSI, ARCH with custom as the fallback; a name containing both "ISO" and
        /// "ANSI" lands in ISO only, and because Contains is case-sensitive, a lower-case "iso" is
        /// treated as custom.
        /// </summary>
        private void BuildMediaLists()
        {
            StringCollection canonicalMediaNames = m_plotConfig.CanonicalMediaNames;

            foreach (String canonicalMediaName in canonicalMediaNames)
            {                
                m_filteredMediaList.Add(new MediaDesc(GetLocalMediaName(canonicalMediaName), canonicalMediaName));
                if (canonicalMediaName.Contains("ISO"))
                {
                    m_ISOMediaList.Add(new MediaDesc(GetLocalMediaName(canonicalMediaName), canonicalMediaName));
                }
                else
                    if (canonicalMediaName.Contains("ANSI"))
                    {
                        m_ANSIMediaList.Add(new MediaDesc(GetLocalMediaName(canonicalMediaName), canonicalMediaName));
                    }
                    else
                        if (canonicalMediaName.Contains("ARCH"))
                        {
                            m_ARCHMediaList.Add(new MediaDesc(GetLocalMediaName(canonicalMediaName), canonicalMediaName));
                        }
                        else
                        {
                            m_customMediaList.Add(new MediaDesc(GetLocalMediaName(canonicalMediaName), canonicalMediaName));
                        }
            }
        }

        private void BuildMediaDict()
        {
            // A fresh dictionary replaces the old one on each build.
            m_mediaDict = new Dictionary<string, string>();
            
            StringCollection canonicalMediaNames = m_plotConfig.CanonicalMediaNames;
            String localMediaName;
            foreach (String canonicalMediaName in canonicalMediaNames)
            {
                localMediaName = m_plotConfig.GetLocalMediaName(canonicalMediaName);
                // Dictionary.Add throws ArgumentException, a SystemException, when two canonical
                // names share a local name; the first mapping stays and the duplicate is only
                // written to the console, so GetCanonicalMediaName returns the first canonical
                // name seen for that local name.
                try
                {
                    m_mediaDict.Add(localMediaName, canonicalMediaName);
                }
                catch (System.SystemException)
                {
                    System.Console.WriteLine("\nDuplicated paper key: {0}, {1}", localMediaName, canonicalMediaName);
                }
            }
        }        
    }
}
