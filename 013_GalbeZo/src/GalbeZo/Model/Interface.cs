/*
 * Gives the plug-in one shared entry point: static helpers read plot style sheets, page setups and
 * the PSTYLEMODE setting from the active AutoCAD drawing, while the single instance holds a preset
 * repository and a SolvoDexCmds object. Building the instance creates the per-user data folder,
 * loads presets.xml from it and turns on automatic saving to the same file. The send methods only
 * choose which of four string arguments to fill and pass the call on to SolvoDexCmds, so which
 * kind of plot runs depends on the argument slot a caller fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using Autodesk.AutoCAD.Geometry;
using CybeVio;
using System.IO;

namespace GalbeZo.Model
{
    /// <summary>
    /// Process-wide singleton that loads the preset repository once and forwards plot requests to
    /// SolvoDexCmds.
    /// </summary>
    public sealed class Interface
    {
        private readonly SolvoDexCmds m_solvoDex;
        private readonly PresetRepository m_presetRep;

        /// <summary>
        /// Filled by static initialization, so the private constructor, and with it the preset file
        /// load, runs once per application domain.
        /// </summary>
        private static readonly Interface m_instance = new Interface();

        public static Interface Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// Path.GetTempPath ends in a separator, so plain concatenation gives a GalbeZo subfolder
        /// of the temp folder; CreateDirectory does nothing if that folder already exists, and the
        /// trailing backslash lets callers append a file name directly.
        /// </summary>
        public static string GetPlugInTempDir()
        {
            string temp = Path.GetTempPath();
            string path = temp + "GalbeZo\\";
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Same pattern under the roaming application data folder; the constructor relies on the
        /// trailing backslash when it appends presets.xml.
        /// </summary>
        public static string GetPlugInAppData()
        {
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(appdata, "MellaDor\\GalbeZo\\");
            Directory.CreateDirectory(path);
            return path;
        }

        public static StringCollection GetPlotStyleSheets()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            StringCollection styleSheetNames = new StringCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator plotValidator = Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator.Current;                
                StringCollection styleSheetList = plotValidator.GetPlotStyleSheetList();

                // "None" goes first so the list has at least one entry even when no style sheets
                // are installed; IsPlotStyleEnabled accepts it in either plot style mode.
                styleSheetNames.Add("None");
                foreach( String styleSheet in styleSheetList)
                {
                    styleSheetNames.Add(styleSheet);
                }
            }
            return styleSheetNames;
        }

        public static StringCollection GetPageSetups()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            StringCollection pageSetups = new StringCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId plotDictId = db.PlotSettingsDictionaryId;
                DBDictionary plotDict = tr.GetObject(plotDictId, OpenMode.ForRead) as DBDictionary;
                // Each key is the name of a page setup stored in the drawing's plot settings
                // dictionary.
                foreach (DBDictionaryEntry entry in plotDict)
                {
                    pageSetups.Add(entry.Key);
                }
            }
            return pageSetups;
        }

        public static bool IsPlotStyleEnabled(String plotStyleName)
        {
            String extension;
            if (IsDrawingUsingCTB())
            {
                extension = ".CTB";
            }
            else
            {
                extension = ".STB";
            }
            // Upper-casing makes the test case-insensitive: with PSTYLEMODE 1, "mono.ctb" becomes
            // "MONO.CTB", contains ".CTB" and passes, while "mono.stb" fails; the extension may
            // appear anywhere in the name, not only at the end.
            string psStyleName = plotStyleName.ToUpper();
            return ( (psStyleName == "None".ToUpper()) || psStyleName.Contains(extension) );
        }

        private static bool IsDrawingUsingCTB()
        {
            // PSTYLEMODE 1 means the drawing uses color-dependent (.ctb) plot styles; any other
            // value, such as 0 for named styles, selects .stb.
            object psMode = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PSTYLEMODE");            
            return psMode.ToString().Equals("1");
        }

        public StringCollection GetPresetNamesList()
        {
            StringCollection result = new StringCollection();
            foreach (Preset pInfo in m_presetRep.Presets)
            {
                result.Add(pInfo.Name);
            }
            return result;
        }

        public List<Preset> GetPresetList()
        {
            // Copies into a new list, so adding or removing items in the result does not change
            // the repository's collection.
            List<Preset> result = new List<Preset>();
            foreach (Preset pInfo in m_presetRep.Presets)
            {
                result.Add(pInfo);
            }
            return result;
        }

        public Preset GetPreset(String presetName)
        {
            return m_presetRep.FindPreset(presetName);
        }

        public PresetRepository PresetRepository
        {
            get {return m_presetRep;}
        }

        public bool SendToTALREVIA(String styleName)
        {
            // Each overload fills one of the four slots (media, style, page setup, preset), as its
            // name and parameters show, and passes empty strings for the others.
            return m_solvoDex.SendToTALREVIA("", styleName, "", "");
        }

        public bool SendToTALREVIA(String mediaName, String styleName)
        {
            return m_solvoDex.SendToTALREVIA(mediaName, styleName, "", "");
        }


        public bool SendToTALREVIAPageSetup(String pageSetupName)
        {
            return m_solvoDex.SendToTALREVIA("", "", pageSetupName, "");
        }

        public bool SendToTALREVIAPreset(String presetName)
        {
            return m_solvoDex.SendToTALREVIA("", "", "", presetName);
        }

   
        public bool TALREVIAConfig()
        {
            return m_solvoDex.ShowPresetConfDlg(m_presetRep);
        }

        public bool PublishPDF()
        {
            AcadPlotter plotter = new AcadPlotter();
            string fileName = "";
            // fileName starts empty and is passed by reference so Plot can hand back the output
            // name; only a Cancelled status gives false, and every other status counts as success.
            Plotter.PlotStatus res = plotter.Plot(ref fileName, "", "", "", "");
            return !( Plotter.PlotStatus.Cancelled == res);
        }

        private Interface()
        {
            m_solvoDex = new SolvoDexCmds();
            m_presetRep = new PresetRepository();
            // Load runs before automatic saving is switched on, and both use the same path, so the
            // repository reads and later writes one file.
            String presetRepPath = GetPlugInAppData() + "presets.xml";
            m_presetRep.Load(presetRepPath);
            m_presetRep.SetAutomaticSaveMode(true, presetRepPath);
        }
    }
}
