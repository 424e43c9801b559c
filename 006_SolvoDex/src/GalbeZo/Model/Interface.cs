/*
 * Single entry point for the plug-in's model. One eagerly created instance owns an HPrintCmds and
 * a PresetRepository loaded from presets.xml in the user's application-data folder. Its instance
 * methods forward send requests to HPrintCmds, filling unused parameters with empty strings, and
 * expose the loaded presets. Its static helpers create and return the plug-in's temp and
 * application-data folders. They also read plot style sheets, page setups and the plot-style mode
 * of the active AutoCAD document.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Specialized;
using System.IO;
using SolvoDex.ACAD.Model;

namespace GalbeZo.Model
{
    public sealed class Interface
    {
        /// <summary>
        /// Created once by the static initializer, so the private constructor and its preset
        /// loading run when the type is first used.
        /// </summary>
        private static readonly Interface m_instance = new Interface();
        private readonly HPrintCmds m_hPrint;
        private readonly PresetRepository m_presetRep;


        public static Interface Instance
        {
            get
            {
                return m_instance;
            }
        }

        public static string GetPlugInTempDir()
        {
            // GetTempPath ends in a separator and the result keeps one after GalbeZo, so callers
            // can append a file name by plain concatenation. CreateDirectory does nothing when the
            // folder already exists.
            string dir = System.IO.Path.GetTempPath()  + @"GalbeZo\";
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }
      
        public static string GetPlugInAppData()
        {
            // The trailing backslash lets the constructor append presets.xml directly.
            var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"MellaDor\GalbeZo\");
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }
        
        public static StringCollection GetPlotStyleSheets()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            
            StringCollection plotStyleList = new StringCollection();
            using (Transaction Tr = acCurDb.TransactionManager.StartTransaction())
            {
                PlotSettingsValidator pltVldr = PlotSettingsValidator.Current;
                StringCollection pltStyleSheets = pltVldr.GetPlotStyleSheetList();
                // "None" always comes first, ahead of the validator's sheets, so the returned list
                // is never empty.
                plotStyleList.Add("None");
                foreach (string styleSheetName in pltStyleSheets)
                    plotStyleList.Add(styleSheetName);
            }
            return plotStyleList;
        }

        public static StringCollection GetPageSetups()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            StringCollection PageSetups = new StringCollection();
            using (Transaction Tr = acCurDb.TransactionManager.StartTransaction())
            {
                //Obtain the named plot settings dictionary.
                ObjectId dictId = acCurDb.PlotSettingsDictionaryId;
                DBDictionary plsDict = Tr.GetObject(dictId, OpenMode.ForRead) as DBDictionary;

                //Examine each named plot settings in the dictionary.
                foreach (DBDictionaryEntry item in plsDict)
                {
                    // Keys are the names of the page setups stored in the drawing; a drawing
                    // without named page setups gives an empty collection.
                    PageSetups.Add(item.Key);
                }
            }
            return PageSetups;
        }

        public static bool IsPlotStyleEnabled(string plotStyleName)
        {
            string styleType;
            if (IsDrawingUsingCTB())
                styleType = ".CTB";
            else
                styleType = ".STB";

            // The comparison ignores case and uses Contains, so the extension may appear anywhere
            // in the name. In .CTB mode, "None", "none" and "Plot.ctb" pass, while "acad.stb" does
            // not.
            string upperName = plotStyleName.ToUpper();
            return upperName == "None".ToUpper() || upperName.Contains(styleType);
        }

        static bool IsDrawingUsingCTB()
        {
            object plotMode = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("PSTYLEMODE");
            // The system variable comes back boxed, so it is compared through its string form.
            // Only the value 1 selects .CTB; any other value selects .STB.
            return plotMode.ToString().Equals("1");
        }

        public StringCollection GetPresetNamesList()
        {
            // A new collection is built on each call, so adding or removing items does not change
            // the repository's preset list.
            StringCollection presetNames = new StringCollection();
            foreach (Preset preset in m_presetRep.Presets)
            {
                presetNames.Add(preset.Name);
            }
            return presetNames;
        }

        public System.Collections.Generic.List<Preset> GetPresetList()
        {
            // The same applies here: the returned list is a fresh one filled from
            // m_presetRep.Presets.
            System.Collections.Generic.List<Preset> presetList = new System.Collections.Generic.List<Preset>();
            foreach (Preset preset in m_presetRep.Presets)
            {
                presetList.Add(preset);
            }
            return presetList;
        }
        
        public Preset GetPreset(string presetName)
        {
            return m_presetRep.FindPreset(presetName);
        }
        
        public PresetRepository PresetRepository
        {
            get
            {
                return m_presetRep;
            }
        }

        public bool SendToHPIP(string styleName)
        {
            // Each overload fills every parameter it does not take with an empty string before
            // calling HPrintCmds.SendToHPIP.
            return m_hPrint.SendToHPIP("", styleName, "", "");
        }

        public bool SendToHPIP(string mediaName, string styleName)
        {
            return m_hPrint.SendToHPIP(mediaName, styleName, "", "");
        }

        public bool SendToHPIPPageSetup(string pageSetupName)
        {
            return m_hPrint.SendToHPIP("", "", pageSetupName, "");
        }

        public bool SendToHPIPPreset(string presetName)
        {
            return m_hPrint.SendToHPIP("", "", "", presetName);
        }

        public bool HPIPConfig()
        {
            return m_hPrint.ShowPresetConfDlg(m_presetRep);
        }

        public bool PublishPDF()
        {
            // Plots without media, style, page setup or preset. Only Cancelled counts as failure,
            // so NotAttempted and DontWaitForFile both return true.
            CybeVio.AcadPlotter plotter = new CybeVio.AcadPlotter();
            string outputFileName = "";
            CybeVio.Plotter.PlotStatus plotStatus = plotter.Plot(ref outputFileName, "", "", "", "");
            return !(CybeVio.Plotter.PlotStatus.Cancelled == plotStatus);
        }

        private Interface()
        {
            m_hPrint = new HPrintCmds();
            m_presetRep = new PresetRepository();
            // Load and SetAutomaticSaveMode both use the same presets.xml path under
            // GetPlugInAppData, and the load happens first.
            string configFile = GetPlugInAppData() + "presets.xml";
            m_presetRep.Load(configFile);
            m_presetRep.SetAutomaticSaveMode(true, configFile);
        }
    }
}
