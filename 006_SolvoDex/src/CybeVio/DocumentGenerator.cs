using System;
using System.Text;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Geometry;
using System.Drawing.Printing;
using System.IO;
using SolvoDex.ACAD.Wrapper;
using GalbeZo.Model;

namespace CybeVio
{
    /// <summary>
    /// Picks and describes the plot device used to produce output: each subclass names its PC3,
    /// decides the output path and says whether to wait for the file.
    /// </summary>
    public abstract class DocumentGenerator
    {
        // abstract methods
      
        public abstract string GetName();
        public abstract void SetOutputFileName(string docFileName, string layoutName);
        public abstract string GetOutputFileName();
        public abstract string GetOutputFileNameForBeginDocument();
        public abstract bool NeedsFileWaiting();

        /// <summary>
        /// Order of preference: an installed Adobe PDF printer, then the built-in DWG To PDF device
        /// for major version 18 and up, otherwise PLT output.
        /// </summary>
        public static DocumentGenerator MakePlotGenerator()
        {
            if (IsAdobePDFInstalled())
            {
                return new AdobePDFGenerator();
            }
            else if (IsAutoCAD2010OrNewer())
            {
                return new DWGTOPDFGenerator();
            }
            
            return new PLTGenerator();
        }


        //private members
        private static bool IsAdobePDFInstalled()
        {
            Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator validator = Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator.Current;
            StringCollection modelList = validator.GetPlotDeviceList();
            
            return modelList.Contains("Adobe PDF");
        }

        private static bool IsAutoCAD2010OrNewer()
        {
            System.Version version = Autodesk.AutoCAD.ApplicationServices.Application.Version;
            return version.Major >= 18;
        }

        /// <summary>
        /// A device list refresh is costly, so it is done only when the cached list misses the
        /// device.
        /// </summary>
        protected static bool IsPC3ForDeviceAvailable(string deviceName)
        {
            Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator validator = Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator.Current;
            
            // This will only find devices that were in use by AutoCAD when AutoCAD was opened
            StringCollection modelList = validator.GetPlotDeviceList();
            
            if (modelList.Contains(deviceName))
            {
                return true;
            }

            PlotConfigManager.RefreshList(RefreshCode.All);

            using (PlotSettings ps = new PlotSettings(false))
            {
                validator.RefreshLists(ps);
            }
            modelList = validator.GetPlotDeviceList();
            return modelList.Contains(deviceName);
        }

        /// <summary>
        /// Creates the PC3 from the driver by adding a 200 by 300 custom paper and refreshing,
        /// which writes the PC3 with that paper.
        /// </summary>
        protected static void CreatePC3ForDevice(string pc3DeviceName, string driverDeviceName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;

            if (IsPC3ForDeviceAvailable(pc3DeviceName))
            {
                ed.WriteMessage("\n" + SolvoDex.Utils.PlugInResources.GetString("IDS_ERROR_CREATING_ALREADY_EXISTING_PC3") + " " + pc3DeviceName);
                return;
            }

            using (PlotConfig acPlCfg = PlotConfigManager.SetCurrentConfig(driverDeviceName))
            {
                // Create a custom media that will be used to create a custom paper - so that refreshing
                // validator can create the paper way custom paper based on a driver's PC3 file. 
                string customMediaCanonicalName = "", customMediaLocalName = "";
                Utils.MakeCustomPaper(acPlCfg, 200, 300, ref customMediaCanonicalName, ref customMediaLocalName);

                // Refresh so that a new media will be added to the validator list AND 
                // an Adobe PDF PC3 with custom paper will be created
                PlotConfigManager.RefreshList(RefreshCode.All);

                // from RefreshList documentation: A PlotSettings object without arguments will load the default device settings (Device Name only);
                // this is to prevent Device Settings Overwrite message from being displayed after a drawing is saved and closed as is.
                PlotSettingsValidator acPlSetVdr = PlotSettingsValidator.Current;
                using (PlotSettings ps = new PlotSettings(false)) // PlotSettingsValidator.RefreshLists expects an arg
                {
                    acPlSetVdr.RefreshLists(ps);
                }
            }
        }
        
        /// <summary>
        /// Adds a counter until the name is free, for example "plan-Layout1.pdf", then
        /// "plan-Layout1_1.pdf", then "plan-Layout1_2.pdf".
        /// </summary>
        protected static string GetUniqueOutputFileName(string docFilename, string layoutName, string extension)
        {
            var outputFileId = string.Format(Interface.GetPlugInTempDir() + "{0}-{1}", docFilename, layoutName);
            var tempFile = outputFileId + extension;
            int i = 0;
            while (File.Exists(tempFile))
            {
                i++;
                tempFile = outputFileId + "_" + i.ToString() + extension;
            }
            return tempFile;
        }
    }

    public class AdobePDFGenerator : DocumentGenerator
    {
        private string m_outputFileName;

        public AdobePDFGenerator() : base()
        {
            if (IsPC3ForDeviceAvailable("Adobe PDF.pc3") == false)
            {
                CreatePC3ForDevice("Adobe PDF.pc3", "Adobe PDF");            
            }
            
            m_outputFileName = string.Empty;
        }

        public override string GetName()
        {
            return "Adobe PDF.pc3";
        }

        /// <summary>
        /// The name must be written to the registry before plotting, because the Adobe printer
        /// reads it from there rather than from the plot call.
        /// </summary>
        public override void SetOutputFileName(string docFileName, string layoutName)
        {
            m_outputFileName = GetUniqueOutputFileName(docFileName, layoutName, ".pdf");

            // The output file name must be written to the registry so that Adobe PDF can pick it up
            WriteOutputFileNameToAdobeRegistry(m_outputFileName);
        }

        public override string GetOutputFileName()
        {
            return m_outputFileName;
        }
        
        /// <summary>
        /// Empty because the file name is supplied through the registry, not to the plot.
        /// </summary>
        public override string GetOutputFileNameForBeginDocument()
        {
            return "";
        }

        public override bool NeedsFileWaiting()
        {
            return true;
        }


        /// <summary>
        /// The value name is the full path of the running executable, so the printer can match the
        /// job to this process.
        /// </summary>
        private static void WriteOutputFileNameToAdobeRegistry(string fileName)
        {
            // Write the output file name to the registry
            Microsoft.Win32.RegistryKey regBase = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey subKey = regBase.OpenSubKey(@"Software\Adobe\Acrobat Distiller\PrinterJobControl", true);

            // Adobe uses/needs the full path to the executable in the IO.INI or registry. 
            // If you do not give a full path, Adobe PDF may not know which directory (Current directory) the application is running from. 
            // With the full path of the program running, Adobe PDF can then match up the file name with the program running.
            string exepath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            subKey.SetValue(exepath, fileName);    
        }   
    }

    public class DWGTOPDFGenerator : DocumentGenerator
    {
        private string m_outputFileName;

        public DWGTOPDFGenerator() : base()
        {
            m_outputFileName = "";
        }

        public override string GetName()
        {
            return "DWG To PDF.pc3";
        }

        public override void SetOutputFileName(string docFileName, string layoutName)
        {
            m_outputFileName = GetUniqueOutputFileName(docFileName, layoutName, ".pdf");
        }

        public override string GetOutputFileName()
        {
            return m_outputFileName;
        }

        public override string GetOutputFileNameForBeginDocument()
        {
            return m_outputFileName;
        }

        public override bool NeedsFileWaiting()
        {
            return true;
        }
    }

    /// <summary>
    /// Create .plt files that IXVEVO Go Web Can use
    /// </summary>
    public class PLTGenerator : DocumentGenerator
    {
        private string m_outputFileName;

        public PLTGenerator() : base()
        {
            if (IsPC3ForDeviceAvailable("IXVEVO Designjet Go Web.pc3") == false)
            {
                CreatePC3ForDevice("IXVEVO Designjet Go Web.pc3", "IXVEVO Designjet Go Web");
            }

            m_outputFileName = string.Empty;
        }

        public override string GetName()
        {
            return "IXVEVO Designjet Go Web.pc3";
        }

        /// <summary>
        /// Always empty, so no file name is passed on and the user gets no file prompt;
        /// NeedsFileWaiting is false for the same reason.
        /// </summary>
        public override void SetOutputFileName(string docFileName, string layoutName)
        {
            m_outputFileName = string.Empty; // Don't want to bother users with plt file name prompts
        }

        public override string GetOutputFileName()
        {
            return m_outputFileName;
        }

        public override string GetOutputFileNameForBeginDocument()
        {
            return m_outputFileName;
        }

        public override bool NeedsFileWaiting()
        {
            return false;
        }
    }
}
