/*
 * Caches the paper sizes of one plot device for the user interface. The single instance from
 * GetMediaMan is empty until SetCurrentDevice loads a PlotConfig for a device. That call fills a
 * full list, group lists for ISO, ANSI, ARCH and everything else, and a map from local to
 * canonical names. Switching to another device disposes the old PlotConfig and clears every list,
 * including the recent list, before rebuilding; choosing the same device leaves the cache as it
 * is. The getters hand out the cached lists themselves, not copies.
 */
using System;
using System.Collections.Generic;

namespace GalbeZo.Model
{
    public class MediaMan
    {
        /// <summary>
        /// Pairs a paper's local name with its canonical name; both are fixed at construction.
        /// </summary>
        public class MediaDesc
        {
            private string m_localMediaName;
            private string m_canonicalMediaName;
            public string LocalMediaName
            {
                get
                {
                    return m_localMediaName;
                }
            }

            public string CanonicalMediaName
            {
                get
                {
                    return m_canonicalMediaName;
                }
            }

            public MediaDesc(string localMediaName, string canonicalMediaName)
            {
                m_localMediaName = localMediaName;
                m_canonicalMediaName = canonicalMediaName;
            }

        }

        private Autodesk.AutoCAD.PlottingServices.PlotConfig m_plotConfig;

        /// <summary>
        /// Maps local name to canonical name. BuildMediaDict fills it, and GetCanonicalMediaName
        /// uses it for the reverse lookup.
        /// </summary>
        private Dictionary<string, string> m_mediaDict;
        
        private List<MediaDesc> m_filteredMediaList;
        private List<MediaDesc> m_ISOMediaList;
        private List<MediaDesc> m_ANSIMediaList;
        private List<MediaDesc> m_ARCHMediaList;
        private List<MediaDesc> m_recentMediaList;
        private List<MediaDesc> m_customMediaList;

        /// <summary>
        /// Created on the first GetMediaMan call and never replaced afterwards.
        /// </summary>
        private static MediaMan m_mediaMan;

        private MediaMan()
        {
            m_mediaDict = new Dictionary<string, string>();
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

        public void SetCurrentDevice(string deviceName)
        {
            SetPlotConfigForDevice(deviceName);
        }

        /// <summary>
        /// Callers receive the live list, so a reference they keep across a device change is
        /// emptied and refilled in place.
        /// </summary>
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

        public void AddToRecentList(MediaDesc aMediaDesc)
        {
            // Duplicates are judged by canonical name only. The first instance added is kept, new
            // ones go to the end, and the list has no size limit.
            bool existsMediaDesc = false;
            foreach (MediaDesc mediaDesc in m_recentMediaList)
            {
                if (mediaDesc.CanonicalMediaName == aMediaDesc.CanonicalMediaName)
                {
                    //this media description is already in the recent media list
                    existsMediaDesc = true;
                    break;
                }
            }

            if (existsMediaDesc == false)
            {
                m_recentMediaList.Add(aMediaDesc);
            }
        }

        public List<MediaDesc> GetCustomMediaList()
        {
            return m_customMediaList;
        }

        public string GetLocalMediaName(string canonicalMediaName)
        {
            // Before any SetCurrentDevice call there is no PlotConfig, and the result is an empty
            // string.
            if (m_plotConfig != null)
            {
                return m_plotConfig.GetLocalMediaName(canonicalMediaName);
            }
            return "";
        }
        
        public string GetCanonicalMediaName(string localMediaName)
        {
            string canonicalMediaName = "";
            // TryGetValue sets the out value to null on a miss, so an unknown local name returns
            // null, not the empty string it was initialised with.
            m_mediaDict.TryGetValue(localMediaName, out canonicalMediaName);                                             
            return canonicalMediaName;
        }

        private void SetPlotConfigForDevice(string deviceName)
        {
            if (m_plotConfig != null)
            {
                // A different device invalidates every cached list; the same device name skips all
                // work.
                if (m_plotConfig.DeviceName != deviceName)
                {
                    //The user's choice of device is different from the one the PlotConfig currently contains,
                    //so let's reset the PlotConfig and media description's cache (a list of media for the new device)
                    m_plotConfig.Dispose();
                    // Setting the field to null is what makes the block below rebuild.
                    m_plotConfig = null;
                    m_mediaDict.Clear();
                  
                    m_filteredMediaList.Clear();
                    m_ISOMediaList.Clear();
                    m_ANSIMediaList.Clear();
                    m_ARCHMediaList.Clear();
                    m_recentMediaList.Clear();
                    m_customMediaList.Clear(); 
                }
            }
            if (m_plotConfig == null)
            {
                //If the m_plotConfig wasn't allocated yet, or we we flag it of being reset then create a new one
                m_plotConfig = Autodesk.AutoCAD.PlottingServices.PlotConfigManager.SetCurrentConfig(deviceName);
                // The lists are built before the dictionary; both read CanonicalMediaNames from
                // the new config.
                BuildMediaLists();
                BuildMediaDict();
            }                   
        }

        private void BuildMediaLists()
        {
            //Sample & Example
            //Name ANSI_A_(8.50_x_11.00_Inches)
            //LocalName LetterSmall
            System.Collections.Specialized.StringCollection media = m_plotConfig.CanonicalMediaNames;
            // Each canonical name goes into the full list and into exactly one group, tested in
            // the order ISO, ANSI, ARCH. For example, ANSI_A_(8.50_x_11.00_Inches) lands in the
            // ANSI list, and a name containing none of the three lands in the custom list.
            foreach (string name in media)
            {
                m_filteredMediaList.Add(new MediaDesc(GetLocalMediaName(name), name));
                
                //split in groups
                if (name.Contains("ISO"))
                {
                    m_ISOMediaList.Add(new MediaDesc(GetLocalMediaName(name), name));
                }
                else if (name.Contains("ANSI"))
                {
                    m_ANSIMediaList.Add(new MediaDesc(GetLocalMediaName(name), name));
                }
                else if (name.Contains("ARCH"))
                {
                    m_ARCHMediaList.Add(new MediaDesc(GetLocalMediaName(name), name));
                }
                else
                {
                    m_customMediaList.Add(new MediaDesc(GetLocalMediaName(name), name));
                }
            }
        }

        private void BuildMediaDict()
        {
            //make a hash so we may reference them in O(1) instead of O(n) time
            m_mediaDict = new Dictionary<string, string>();

            System.Collections.Specialized.StringCollection media = m_plotConfig.CanonicalMediaNames;
            foreach (string name in media)
            {
                string localName = m_plotConfig.GetLocalMediaName(name);
                // Two canonical names can share a local name. Dictionary.Add then throws an
                // ArgumentException, caught here as SystemException, so the first canonical name
                // keeps the key and the later one is only written to the console.
                try
                {
                    m_mediaDict.Add(localName, name);
                }
                catch (System.SystemException)
                {
                    System.Console.WriteLine("\nDuplicated paper key: {0}, {1}", localName, name);
                }
            }
        }



    }
}
