/*
 * Hands the active drawing's plotted output to HPIP or Heleni in the background, and shows the
 * preset configuration dialog. SendToHPIP checks that one of the two tools is installed.
 * LaunchPDFGeneration then plots through CybeVio.AcadPlotter, records an HPrintJob in m_jobList
 * keyed by its JobId, and starts a JobFilesWatcher whose JobFilesAvailable event is wired to
 * onFilesAvailableForHPIP. When the watcher reports the files, that handler finds the job by id,
 * launches the tool with the job's files and removes the entry. The job map is the state shared
 * between starting a plot and the later callback.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.PlottingServices;
using System.Collections.Generic;
using SolvoDex.Utils;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using GalbeZo.Model;
using SolvoDex;
using SolvoDex.ACAD.Model;

namespace GalbeZo.Model
{
    public class HPrintCmds : IHPrint
    {
        /// <summary>
        /// Built once by the static constructor and shared by every instance. ShowPresetConfDlg
        /// passes it to the dialog's Init, and the ReadOnlyCollection wrapper stops that code from
        /// changing the shared table.
        /// </summary>
        private static readonly IList<SolvoDex.ACAD.UI.PresetConfDlg.PlotScale> plotScalesTable;
        // When creating an instance of HPrintCmds the first time,
        // using a static constructor instead of the constructor...
        static HPrintCmds()
        {
            SolvoDex.ACAD.UI.PresetConfDlg.PlotScale[] plotScales = new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale[] {
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(16, 1,    1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(17, 1,    2),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(18, 1,    4),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(20, 1,    8),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(21, 1,   10),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(22, 1,   16),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(23, 1,   20),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(24, 1,   30), 
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(25, 1,   40),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(26, 1,   50),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(27, 1,  100),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(28, 2,    1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(29, 4,    1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(30, 8,    1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(31, 10,   1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(32, 100,  1),
                new SolvoDex.ACAD.UI.PresetConfDlg.PlotScale(33, 1000, 1),
            };
            plotScalesTable = new ReadOnlyCollection<SolvoDex.ACAD.UI.PresetConfDlg.PlotScale>(plotScales);
        }

        
        /// <summary>
        /// Each StartJobCompleteWatcher call replaces this reference, so only the watcher from the
        /// most recent launch is reachable from here.
        /// </summary>
        private JobFilesWatcher m_jobFilesWatcher;
        /// <summary>
        /// Jobs waiting for their files, keyed by HPrintJob.JobId. Entries are added in
        /// LaunchPDFGeneration and removed in onFilesAvailableForHPIP once the launch call returns.
        /// </summary>
        private Dictionary<int, HPrintJob> m_jobList;

        public HPrintCmds()
        {
            m_jobList = new Dictionary<int, HPrintJob>();
        }

        ~HPrintCmds()
        {
        }

        private delegate void MyDelegate(object sender, JobFilesWatcher.HPrintEventArgs e);

        public bool SendToHPIP(string mediaName, string styleName, string pageSetupName, string presetName)
        {
            bool retVal = false;

            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;
            HPIPUtility hpipUtility = new HPIPUtility();
            // Fails early only when neither tool is present; either one is enough, and the
            // callback later picks Heleni first.
            if (!hpipUtility.IsHPIPInstalled() && !hpipUtility.IsHeleniInstalled())
            {
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_NO_HELENI_NOR_TALREVIA"));
                return false;
            }


            // The handler passed here is the one the watcher calls once the plotted files exist.
            retVal = LaunchPDFGeneration(mediaName, styleName, pageSetupName, presetName, onFilesAvailableForHPIP);
            if (retVal)
            {
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_JOB_BEING_PROCESSED_IN_BACKGROUND"));
            }
            return retVal;
        }


        private bool LaunchPDFGeneration(string mediaName, string styleName, string pageSetupName, string presetName, JobFilesWatcher.JobFilesAvailableHandler jobFilesAvailableHandler)
        {
            string outputFileName = "";

            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;
            string docFilename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);
            string layout = LayoutManager.Current.CurrentLayout;

            CybeVio.AcadPlotter plotter = new CybeVio.AcadPlotter();
            // outputFileName is passed by reference and later becomes the second argument of the
            // HPrintJob. The file that is actually watched and added to the job comes from
            // plotter.GetOutputFileName().
            CybeVio.Plotter.PlotStatus plotStatus = plotter.Plot(ref outputFileName, mediaName, styleName, pageSetupName, presetName);

            // NotAttempted is the only status that makes the launch report failure.
            if (CybeVio.Plotter.PlotStatus.NotAttempted == plotStatus)
            {
                return false;
            }

            // Any status other than NotAttempted and DontWaitForFile registers a job and starts a
            // watcher. With DontWaitForFile nothing is tracked, and the method still returns true.
            if (CybeVio.Plotter.PlotStatus.DontWaitForFile != plotStatus)
            {
                var outPDFFilename = plotter.GetOutputFileName();
                HPrintJob hprintJob = new HPrintJob(Interface.GetPlugInTempDir(), outputFileName, true);
                hprintJob.AddFile(plotter.GetOutputFileName());
                // Dictionary.Add throws if a job with the same JobId is already pending.
                m_jobList.Add(hprintJob.JobId, hprintJob);

                StartJobCompleteWatcher(jobFilesAvailableHandler, outPDFFilename, hprintJob);
            }
            // This message is written in both branches, including when no watcher was started.
            ed.WriteMessage("\n" + PlugInResources.GetString("IDS_WAITING_FOR_FILE") + " " + plotter.GetOutputFileName());
            return true;
        }


        private void StartJobCompleteWatcher(JobFilesWatcher.JobFilesAvailableHandler jobFilesAvailableHandler, string outPDFFilename, HPrintJob hprintJob)
        {
            // The watcher is given the job id so that the event args it raises lead back to the
            // entry in m_jobList.
            m_jobFilesWatcher = new JobFilesWatcher(hprintJob.JobId);
            m_jobFilesWatcher.AddFile(outPDFFilename);
            // The handler is subscribed before Start, so a notification raised as soon as the
            // watcher starts still reaches it.
            m_jobFilesWatcher.JobFilesAvailable += jobFilesAvailableHandler;
            m_jobFilesWatcher.Start();
        }


        private void onFilesAvailableForHPIP(object sender, JobFilesWatcher.HPrintEventArgs eventArgs)
        {
            try
            {
                // The indexer throws KeyNotFoundException when the job is no longer in the map,
                // and the first catch ignores it.
                HPrintJob hprintJob = m_jobList[eventArgs.JobId];
                Dictionary<string, string> filesMap = hprintJob.GetFiles();
                List<string> files = new List<string>();
                // Only the keys of the map returned by GetFiles are passed on as file names.
                foreach (string filename in filesMap.Keys)
                {
                    files.Add(filename);
                }
                
                HPIPUtility hipIpUtlity = new HPIPUtility();
                // Heleni takes precedence when both tools are installed.
                if (hipIpUtlity.IsHeleniInstalled())
                {
                    hipIpUtlity.LaunchHeleni(hprintJob.TempPath, files, hprintJob.PrinterName, hprintJob.DeleteFiles);
                }
                else
                {
                    hipIpUtlity.LaunchHPIP(hprintJob.TempPath, files, hprintJob.PrinterName, hprintJob.DeleteFiles);
                }

                // Removal runs only after the launch call returns. If the launch throws, the
                // second catch swallows the exception and the job stays in m_jobList.
                m_jobList.Remove(eventArgs.JobId);
            }
            catch (KeyNotFoundException)
            {
                // Nothing to do here. This was probably from files generated after canceling HPIP
            }
            catch (Exception)
            {
            }
        }

        
        /// <summary>
        /// Opens the current layout for reading, builds the dialog's plot-style list and scale
        /// table, then shows the dialog modally. The method returns true whatever the dialog
        /// result, and nothing is committed because the transaction is only used for reading.
        /// </summary>
        public bool ShowPresetConfDlg(PresetRepository presetRep)
        {
            
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;

            using (Transaction Tr = acCurDb.TransactionManager.StartTransaction())
            {
                SolvoDex.ACAD.UI.PresetConfDlg configDlg = new SolvoDex.ACAD.UI.PresetConfDlg(presetRep);
                Autodesk.AutoCAD.DatabaseServices.LayoutManager layManager = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current;
                Autodesk.AutoCAD.DatabaseServices.ObjectId layoutId = layManager.GetLayoutId(layManager.CurrentLayout);
                Autodesk.AutoCAD.DatabaseServices.Layout acLayout = (Autodesk.AutoCAD.DatabaseServices.Layout)Tr.GetObject(layoutId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                using (Autodesk.AutoCAD.DatabaseServices.PlotSettings ps = new Autodesk.AutoCAD.DatabaseServices.PlotSettings(acLayout.ModelType))
                {
                    // A PlotSettings object (derived from the original layout's main settings) is used to pre-populate the plot settings overrides
                    // These will be in turn copied on applying user's new settings
                    ps.CopyFrom(acLayout);

                    // And a list of plotstyles is used to populate available plot styles
                    System.Collections.Specialized.StringCollection plotStyles = new System.Collections.Specialized.StringCollection();
                    AddActivePlotStyles(plotStyles);

                    configDlg.Init(plotStyles, plotScalesTable);
                }
                
                
                System.Windows.Forms.DialogResult dlgResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(configDlg);
                
                return true;
            }
            
        }

        /// <summary>
        /// Keeps the entries of GetPlotStyleSheets that IsPlotStyleEnabled accepts: "None" plus the
        /// sheets matching the drawing's mode. For example, with PSTYLEMODE 1 the list None,
        /// monochrome.ctb, acad.stb becomes None, monochrome.ctb.
        /// </summary>
        private static void AddActivePlotStyles(StringCollection plotStyles)
        {
            foreach (string styleName in Interface.GetPlotStyleSheets())
            {
                if (Interface.IsPlotStyleEnabled(styleName))
                {
                    plotStyles.Add(styleName);
                }
            }
        }
    }
}
