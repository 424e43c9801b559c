using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using GalbeZo.Model;

using SolvoDex.Utils;
using SolvoDex.ACAD.Model;

namespace CybeVio
{
    public class AcadPlotter: CybeVio.Plotter
    {
        private String m_outputFileName = String.Empty;
        #region Private Methods

        /// <summary>
        /// Returns the media of this configuration that fits targetSize with the least spare room,
        /// or "" when none fits; devname is not used in the search.
        /// </summary>
        private String FindClosestMediaName(String devname, PlotConfig pc,
                                           Point2d targetSize,
                                           bool bUsePrintableArea)
        {
            String closetName = "";
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // Start value only has to exceed any real overshoot; if no paper is large enough on
            // both axes, the method returns an empty name.
            double smallestError = 1000000.0;

            System.Collections.Specialized.StringCollection mediaList = pc.CanonicalMediaNames;
            foreach(String curMedia in mediaList)
            {
                MediaBounds mb = pc.GetMediaBounds(curMedia);
                Point2d paperSz;
                // With bUsePrintableArea the usable size is upper-right minus lower-left of the
                // printable area, so margins make a paper count as smaller than its page size.
                if(bUsePrintableArea)
                {
                    paperSz = mb.UpperRightPrintableArea;
                    paperSz = new Point2d(paperSz.X - mb.LowerLeftPrintableArea.X,
                                            mb.UpperRightPrintableArea.Y - mb.LowerLeftPrintableArea.Y);
                }
                else
                {
                    paperSz = mb.PageSize;
                    paperSz = new Point2d(paperSz.X, mb.PageSize.Y);
                }
                // A paper qualifies only if it is at least as large as the target on both axes;
                // among those, the one with the smallest summed overshoot wins. Example: target
                // 200x280, paper 210x297 gives 10+17=27.
                if(targetSize.X <= paperSz.X && targetSize.Y <= paperSz.Y)
                {
                    double xdiff = paperSz.X - targetSize.X;
                    double ydiff = paperSz.Y - targetSize.Y;
                    if(xdiff + ydiff < smallestError)
                    {
                        smallestError = xdiff + ydiff;
                        closetName = curMedia;
                    }
                }
            }
            return closetName;
        }

        /// <summary>
        /// Returns "" when no media matches exactly; SelectDeviceAndPaperSize then creates a custom
        /// paper.
        /// </summary>
        private String FindExactMediaName(PlotConfig pc, Point2d targetSize)
        {
            System.Collections.Specialized.StringCollection mediaList = pc.CanonicalMediaNames;
            foreach(String curMedia in mediaList)
            {
                MediaBounds mb = pc.GetMediaBounds(curMedia);
                Point2d paperSz = mb.UpperRightPrintableArea;
                paperSz = new Point2d(paperSz.X - mb.LowerLeftPrintableArea.X,
                                        mb.UpperRightPrintableArea.Y - mb.LowerLeftPrintableArea.Y);
                // Matches only a media whose printable area equals its whole page (no margins) and
                // equals the target exactly; Point2d equality is exact, so tiny floating
                // differences prevent a match.
                if(paperSz.Equals(mb.PageSize) && paperSz.Equals(targetSize))
                {
                    return curMedia;
                }
            }
            return "";
        }
        #endregion

        /// <summary>
        /// Method in charge of starting the plot to a device.
        /// It handles the configuration setup for a device name (like pc3 files in autocad)
        /// that is input. Depending on the other functions, the configuration can handle
        /// a preset, a page setup or a specific layout setup
        /// </summary>
        /// <param name="targetDeviceName"></param>
        /// <param name="mediaName"></param>
        /// <param name="styleName"></param>
        /// <param name="pageSetupName"></param>
        /// <param name="presetName"></param>
        /// <returns></returns>
        public override PlotStatus Plot(ref String targetDeviceName, String mediaName, String styleName, String pageSetupName, String presetName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Only one plot job can run in the process at a time, so a second request is refused
            // before anything is opened.
            if (IsPlotEngineBusy())
            {
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_ANOTHER_PLOT_IN_PROGRESS"));
                return PlotStatus.NotAttempted;
            }
            DocumentGenerator docGenerator = DocumentGenerator.MakePlotGenerator();
            PlotStatus plotStatus = PlotStatus.Cancelled;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayoutManager layoutMgr = LayoutManager.Current;
                ObjectId layoutId = layoutMgr.GetLayoutId(layoutMgr.CurrentLayout);
                Layout layout = (Layout)tr.GetObject(layoutId, OpenMode.ForRead);
                // Model space is rejected because this command plots only a paper-space layout.
                if (layout.ModelType)
                {
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_ONLY_FROM_PAPER_SPACE"));
                    return PlotStatus.NotAttempted;
                }
                // A layout that has never had page settings reports a zero paper size; plotting it
                // would have no valid sheet.
                if (!IsLayoutProperlyInitialized(layout))
                {
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_LAYOUT_NOT_INITIALIZED"));
                    return PlotStatus.NotAttempted;
                }
                String docFileName = System.IO.Path.GetFileNameWithoutExtension(db.Filename);
                String fileName = layoutMgr.CurrentLayout;
                // The output name is built from the drawing file name without extension plus the
                // layout name, and cached so GetOutputFileName can return it after the plot.
                docGenerator.SetOutputFileName(docFileName, fileName);
                //After the filename has been setup, assing it to local variable
                SetOutputFileName(docGenerator.GetOutputFileName());
                // The generator's device becomes the current configuration for the whole plot; it
                // and the settings are disposed when this scope ends.
                using (PlotConfig plotConfig = PlotConfigManager.SetCurrentConfig(docGenerator.GetName()))
                {
                    using (PlotSettings ps = new PlotSettings(layout.ModelType))
                    {
                        // Priority is preset first, then named page setup, then the layout with
                        // the given media and style. An empty string means "not given"; a null
                        // would take the non-empty branch.
                        if("" != presetName)
                        {
                            targetDeviceName = SetupPresetPlotting(presetName, layout, ps, plotConfig);
                            // The setup helpers return "" on failure, which cancels the plot
                            // before the engine is started.
                            if("" == targetDeviceName)
                            {
                                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_PRESET_NOT_AVAILABLE") + ": " + presetName);
                                return PlotStatus.NotAttempted;
                            }
                        }
                        else if("" != pageSetupName)
                        {
                            targetDeviceName = SetupPageSetupPlotting(pageSetupName, ps, plotConfig, db, tr);
                            if("" == targetDeviceName)
                            {
                                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_PAGE_SETUP_NOT_AVAILABLE") + ": " + pageSetupName);
                                return PlotStatus.NotAttempted;
                            }
                        }
                        else
                        {
                            // This path never returns "" on purpose, so it has no failure check
                            // here.
                            targetDeviceName = SetupLayoutPlotting(docGenerator.GetName(), mediaName, styleName, layout, ps, plotConfig);
                        }
                        plotStatus = Plot(docGenerator, layoutId, ps, plotConfig);
                    }
                }
            }

            return plotStatus;
        }

        public override String GetOutputFileName() { return m_outputFileName; }

        private void SetOutputFileName(String fileName) { m_outputFileName = fileName; }


        private static bool IsLayoutProperlyInitialized(Layout layout)
        {
            Point2d paperSize = layout.PlotPaperSize;
            return paperSize.X > 0.0 && paperSize.Y > 0.0;
        }

        private static bool IsPlotEngineBusy()
        {
            return ProcessPlotState.NotPlotting != PlotFactory.ProcessPlotState;
        }


        /// <summary>
        /// Runs one single-sheet plot job and maps the engine's end-of-page status to a PlotStatus;
        /// any exception from the engine is reported and turned into Cancelled.
        /// </summary>
        private static PlotStatus Plot(DocumentGenerator docGenerator, 
                                        ObjectId layoutId, PlotSettings ps,
                                        PlotConfig plotConfig)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PlotStatus plotStatus = PlotStatus.Cancelled;

            using (PlotInfo pi = new PlotInfo())
            {
                // PlotInfo Tells the plot engine what we are plotting.
                pi.Layout = layoutId;            // We are plotting a layout.
                pi.OverrideSettings = ps;    // Take the current layout settings
                pi.DeviceOverride = plotConfig;  // And the current output device name.
                using (PlotInfoValidator piValidator = new PlotInfoValidator())
                {
                    // Media matching lets the validator pick a matching media on the override
                    // device instead of failing on a name mismatch.
                    piValidator.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
                    piValidator.Validate(pi);
                    using (PlotProgressDialog ppd = new PlotProgressDialog(false, 1, true))
                    {

                        #region Initialize Plot Progress Dialog Box Message Strings

                        //Init PlotProgress dialog message strings
                        ppd.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Generating intermediate file");
                        // Shows only the part after the last backslash; with no backslash
                        // LastIndexOf gives -1 and the whole name is kept.
                        ppd.set_PlotMsgString(PlotMessageIndex.SheetName, doc.Name.Substring(doc.Name.LastIndexOf("\\") + 1));
                        ppd.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel Job");
                        ppd.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel Sheet");
                        ppd.set_PlotMsgString(PlotMessageIndex.SheetProgressCaption, "Sheet Set Progress");
                        ppd.set_PlotMsgString(PlotMessageIndex.SheetSetProgressCaption, "Sheet Progress");

                        #endregion

                        //Set the plot progress range
                        ppd.LowerPlotProgressRange = 0;
                        ppd.UpperPlotProgressRange = 100;
                        ppd.PlotProgressPos = 0;

                        // Let's start the plot, at last ;-)
                        ppd.OnBeginPlot();
                        //Should we show dialog while plotting?
                        ppd.IsVisible = true;

                        // The publish engine is used so the result can be packaged in the
                        // background, which IsBackgroundPackaging reports below.
                        using (PlotEngine pe = PlotFactory.CreatePublishEngine())
                        {
                            try
                            {
                                pe.BeginPlot(ppd, null);
                                string beginDocOutputFile = docGenerator.GetOutputFileNameForBeginDocument();
                                // An empty name means the engine chooses the output itself;
                                // otherwise plot-to-file is enabled with that path.
                                if ("" == beginDocOutputFile)
                                {
                                    // Sheet count is 1 because exactly one layout is plotted.
                                    pe.BeginDocument(pi, doc.Name, null, 1, false, null);
                                }
                                else
                                {
                                    pe.BeginDocument(pi, doc.Name, null, 1, true, beginDocOutputFile);
                                }

                                ppd.OnBeginSheet();
                                //Set the sheet progress range
                                ppd.LowerSheetProgressRange = 0;
                                ppd.UpperSheetProgressRange = 100;
                                ppd.SheetProgressPos = 0;

                                PlotPageInfo ppi = new PlotPageInfo();
                                pe.BeginPage(ppi, pi, true, null);
                                pe.BeginGenerateGraphics(null);
                                //Bump up progress
                                ppd.SheetProgressPos = 50;
                                ppd.PlotProgressPos = 50;
                                pe.EndGenerateGraphics(null);
                                // Finish the sheet
                                PreviewEndPlotInfo previewEPI = new PreviewEndPlotInfo();
                                pe.EndPage(previewEPI);

                                // Any other status leaves plotStatus at its initial Cancelled.
                                switch (previewEPI.Status)
                                {
                                    case PreviewEndPlotStatus.Cancel:
                                        plotStatus = PlotStatus.Cancelled;
                                        break;
                                    case PreviewEndPlotStatus.Normal:
                                    case PreviewEndPlotStatus.Plot:
                                        // When the generator needs the file, background packaging
                                        // means the file may not exist yet, so the caller must
                                        // wait; otherwise it is already written.
                                        if (docGenerator.NeedsFileWaiting())
                                        {
                                            if (pe.IsBackgroundPackaging)
                                                plotStatus = PlotStatus.WaitForFile;
                                            else
                                                plotStatus = PlotStatus.FileAvailable;
                                        }
                                        else
                                            plotStatus = PlotStatus.DontWaitForFile;
                                        break;
                                }
                                ppd.SheetProgressPos = 100;
                                ppd.OnEndSheet();

                                // Finish the document
                                pe.EndDocument(null);
                                //Update progress
                                ppd.PlotProgressPos = 100;
                                // Finish the plot
                                ppd.OnEndPlot();
                                // An EndPlot failure is only reported, so a status already decided
                                // from EndPage is kept.
                                try
                                {
                                    pe.EndPlot(null);
                                }
                                catch (Exception e)
                                {
                                    string errorMsg = string.Format("\n{0}: {1}: {2}, {3}",
                                                                    PlugInResources.GetString("IDS_AN_ERROR_OCURRED_AT_ENDPLOT"),
                                                                    e.TargetSite, e.ErrorStatus, e.StackTrace);
                                    ed.WriteMessage(errorMsg);
                                }

                                // Do they want to cancel?
                                if (ppd.IsSheetCancelled || ppd.IsPlotCancelled)
                                {
                                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_PLOT_CANCELLED"));
                                    plotStatus = PlotStatus.Cancelled;
                                }
                            }
                            catch (Exception e)
                            {
                                string errorMsg = string.Format("\n{0}: {1}: {2}, {3}",
                                                                PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND"),
                                                                e.TargetSite, e.ErrorStatus, e.StackTrace);
                                ed.WriteMessage(errorMsg);
                                plotStatus = PlotStatus.Cancelled;
                            }
                            finally
                            {
                                // Ensure the plot job gets destroyed.
                                pe.Destroy();
                                // Dispose our plot progress dialog.
                                ppd.Destroy();
                            }
                        } // End using(PlotEngine): pe
                    } //End using(PlotProgressDialog): ppd
                } //End using(PlotInfoValidator): piValidator
            } //End using(PlotInfo): pi

            return plotStatus;
        }

        #region Unit Methods
        /// <summary>
        /// Convert SolvoDex Paper units to AutoCAD paper units
        /// </summary>
        /// <param name="presetUnits"></param>
        /// <returns></returns>
        private PlotPaperUnit UnitToAcad(Preset.PaperUnits presetUnits)
        {
            switch (presetUnits)
            {
                case Preset.PaperUnits.MM:
                    return PlotPaperUnit.Millimeters;
                case Preset.PaperUnits.INCH:
                    return PlotPaperUnit.Inches;
                // Unknown preset units fall back to millimetres.
                default:
                    return PlotPaperUnit.Millimeters;
            }
        }

        /// <summary>
        /// Convert AutoCAD paper units to SolvoDex paper units
        /// </summary>
        /// <param name="acadUnits"></param>
        /// <returns></returns>
        private Preset.PaperUnits UnitFromAcad(PlotPaperUnit acadUnits)
        {
            switch (acadUnits)
            {
                case PlotPaperUnit.Millimeters:
                    return Preset.PaperUnits.MM;
                case PlotPaperUnit.Inches:
                    return Preset.PaperUnits.INCH;
                default:
                    // Units other than millimetres and inches (such as pixels) map to millimetres.
                    return Preset.PaperUnits.MM;
            }
        }

        #endregion

        /// <summary>
        /// Used for plotting a preset, it is a very different process, because needs to fill
        /// all the plotting settings with the settings of the preset itself
        /// </summary>
        /// <param name="presetName"></param>
        /// <param name="lo"></param>
        /// <param name="ps"></param>
        /// <param name="plotConfig"></param>
        private string SetupPresetPlotting(String presetName, Layout lo, PlotSettings ps, PlotConfig plotConfig)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string devName = string.Empty;
            try
            {
                if(false == IsDeviceAvailable(lo.PlotConfigurationName))
                {
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_ERROR_NON_EXISTING_DEVICE"));
                    return "";
                }
                Interface acadModel = Interface.Instance;
                Preset preset = acadModel.GetPreset(presetName);
                if(null == preset)
                {
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_PRESET_NOT_AVAILABLE") + " " + presetName);
                    return "";
                }
                Point2d newPaperSize;
                // When the preset's paper-space unit is smaller than its paper unit, the wanted
                // paper shrinks by that ratio. Example: units 1 and 2 turn a 420x297 layout paper
                // into 210x148.5.
                bool customUnitIsSmaller = preset.PaperSpaceUnit < preset.PaperUnit;
                if (customUnitIsSmaller)
                {
                    double sizeAdjustment = preset.PaperSpaceUnit / preset.PaperUnit;
                    newPaperSize = lo.PlotPaperSize.MultiplyBy(sizeAdjustment);
                }
                else
                {
                    newPaperSize = lo.PlotPaperSize;    //We need this at the time we select device + papersize
                }
                // Settings start from the layout so anything the preset does not set keeps the
                // layout's value.
                ps.CopyFrom(lo);
                PlotSettingsValidator psv = PlotSettingsValidator.Current;
                // Lists are refreshed so papers and devices created elsewhere are visible before
                // selection.
                PlotConfigManager.RefreshList(RefreshCode.All);
                psv.RefreshLists(ps);
                SelectDeviceAndPaperSize(plotConfig, psv, ps, newPaperSize);
                devName = ps.PlotConfigurationName;
                SetPlotStyle(ps, preset.PlotStyle, psv);
                // If switching units changes the paper size, the selected paper does not exist in
                // those units, so the preset is abandoned.
                Point2d oldPaperSize = ps.PlotPaperSize;
                psv.SetPlotPaperUnits(ps, UnitToAcad(preset.Units));
                if(oldPaperSize != ps.PlotPaperSize)
                {
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_NON_EXISTING_PAPER_REVIEW"));
                    return "";
                }
                CustomScale oldScale = ps.CustomPrintScale;
                // The existing scale is multiplied by the preset's unit ratio. Example: 1:1 with
                // units 1 and 2 becomes 1:2.
                psv.SetCustomPrintScale(ps, new CustomScale(oldScale.Numerator   * preset.PaperSpaceUnit,
                                                            oldScale.Denominator * preset.PaperUnit));
                ps.ScaleLineweights = preset.ScaleLineWeights;
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("\n{0}: {1}: {2}, {3}",
                                                PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND"),
                                                ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(errorMsg);
            }

            return devName;
        }

        private static void SetPlotStyle(PlotSettings ps, String plotStyle, PlotSettingsValidator psv)
        {
            try
            {
                // "NONE" in any case clears the style sheet; the call is skipped when the style is
                // already current.
                if (ps.CurrentStyleSheet != plotStyle)
                {
                    if ("NONE" != plotStyle.ToUpper())
                    {
                        psv.SetCurrentStyleSheet(ps, plotStyle);
                    }
                    else
                    {
                        psv.SetCurrentStyleSheet(ps, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nAn error occurred at SetCurrentStyleSheet. Plot style is: {0}." +
                                "\tException details: {1}, {2} {3}", plotStyle, ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
            }
        }
        /// <summary>
        /// Exact, case-sensitive comparison against the validator's device list.
        /// </summary>
        private bool IsDeviceAvailable(String pc3Name)
        {
            PlotSettingsValidator psv = PlotSettingsValidator.Current;
            System.Collections.Specialized.StringCollection deviceList = psv.GetPlotDeviceList();
            foreach (String curName in deviceList)
            {
                if (curName == pc3Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Select the device and the paper size that matches the required paper size,
        /// creating a custom paper size when none matches exactly
        /// </summary>
        /// <param name="plotConfig"></param>
        /// <param name="psv"></param>
        /// <param name="ps"></param>
        /// <param name="newPaperSize"></param>
        private void SelectDeviceAndPaperSize(PlotConfig plotConfig,
            PlotSettingsValidator psv, PlotSettings ps, Point2d newPaperSize)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            String newCanMediaName = "";

            String newLocName = "";

            // Get an exact match to the desired size based on 
            // data we have
            newCanMediaName = FindExactMediaName(plotConfig, newPaperSize);

            // If no match, lets create one.
            if (newCanMediaName.Length == 0)
            {
                SolvoDex.ACAD.Wrapper.Utils.MakeCustomPaper(plotConfig, newPaperSize.X, newPaperSize.Y,
                    ref newCanMediaName, ref newLocName);
                PlotConfigManager.RefreshList(RefreshCode.All);
                psv.RefreshLists(ps);
            }
            try
            {
                PlotPaperUnit oldPaperUnits = ps.PlotPaperUnits;
                psv.SetPlotConfigurationName(ps, plotConfig.DeviceName, newCanMediaName);
                // Selecting a paper can switch the settings' units to the paper's own; the earlier
                // units are restored so later scale handling stays consistent.
                if (ps.PlotPaperUnits != oldPaperUnits)
                {
                    ed.WriteMessage("\nA paper units change occurred when selecting the paper. Restored to previous units");
                    psv.SetPlotPaperUnits(ps, oldPaperUnits);
                }

            }
            catch (Exception ex)
            {
                ed.WriteMessage("\nAn error occurred at SetPlotConfigurationName. Device name is: {0}." +
                                "\tException details: {1}, {2} {3}", plotConfig.DeviceName, ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
            }
        }

        /// <summary>
        /// Function that tries to select paper size for a different device how
        /// configuration
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="plotConfig"></param>
        /// <param name="psv"></param>
        /// <param name="layoutScaleFactor"></param>
        /// <param name="targetScaleFactor"></param>
        private void SelectNewPaper(PlotSettings ps, PlotConfig plotConfig, PlotSettingsValidator psv,
                                    double layoutScaleFactor, double targetScaleFactor)
        {
            // Store original value
            PlotPaperUnit originalUnits = ps.PlotPaperUnits;
            CustomScale oldScale = ps.CustomPrintScale;

            // Get the current desired paper size and scale it up or down
            // acording to the source and target scale factors
            double scaleFactorAdjustment = targetScaleFactor / layoutScaleFactor;
            Point2d newSize = ps.PlotPaperSize.MultiplyBy(scaleFactorAdjustment);

            // Get the closest match to the desired size based on 
            // data we have (ignore the error for now..)
            string newMedia = this.FindClosestMediaName(ps.PlotConfigurationName, plotConfig, newSize, true);

            // This call (re-)sets the plot configuration
            psv.SetPlotConfigurationName(ps, ps.PlotConfigurationName, newMedia);

            // If the originally desired units did not match
            // the units associated with the new paper size
            // we need to adjust the scale factor. The only 
            // case that is interesting to us is when the 
            // source is in inches and the target is metric
            // Otherwise, we just adjust the scale evenly.
            if (originalUnits != ps.PlotPaperUnits)
            {
                double numeratorFactor, denominatorFactor;
                // We need to adjust our scale factor accordingly
                AdjustScaleByPaperUnits(ps.PlotPaperUnits, originalUnits,
                   out numeratorFactor, out denominatorFactor);
                double newNum = numeratorFactor * oldScale.Numerator;
                double newDenom = denominatorFactor * oldScale.Denominator;
                psv.SetCustomPrintScale(ps, new CustomScale(newNum, newDenom));
            }
        }

        /// <summary>
        /// Depending on the input parameters, it will setup the configuration how has been
        /// requested by the user's input. Lets see where is called to know exatly what
        /// it setups in each case
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="mediaName"></param>
        /// <param name="styleName"></param>
        /// <param name="lo"></param>
        /// <param name="ps"></param>
        /// <param name="plotConfig"></param>
        private string SetupLayoutPlotting(String devName, String mediaName, String styleName, Layout lo, PlotSettings ps, PlotConfig plotConfig)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // Layout specific settings
            // Then update with some  information from the layout
            ps.CopyFrom(lo);

            // A configuration name with an extension such as a pc3 file is returned without it.
            String newDev = ps.PlotConfigurationName;
            if (System.IO.Path.HasExtension(ps.PlotConfigurationName))
            {
                System.String filename = System.IO.Path.GetFileNameWithoutExtension(ps.PlotConfigurationName);
                newDev = filename;
            }

            ed.WriteMessage("\nLayout info:\n\tPrinter: {0}\n\tCanonical media: {1}\n\tPlot style: {2}",
                                ps.PlotConfigurationName, ps.CanonicalMediaName, ps.CurrentStyleSheet);

            PlotPaperUnit oldScaleUnits = ps.PlotPaperUnits;
            CustomScale oldScale = ps.CustomPrintScale;

            // Get the media names on this device
            String newMedia = mediaName;

            // If a media name was not specified, create some reasonable defaults.
            if (mediaName == "")
            {
                // Without a given media, the closest page (ignoring margins) that holds the layout
                // paper is used.
                newMedia = this.FindClosestMediaName(devName, plotConfig, ps.PlotPaperSize, false);
            }

            // Initialize our plot settings validator object
            PlotSettingsValidator psv = PlotSettingsValidator.Current;

            // This call (re-)sets the plot configuration
            psv.SetPlotConfigurationName(ps, devName, newMedia);
            // Update our lists to reflect any new layout
            psv.RefreshLists(ps);

            // If the originally desired units did not match
            // the units associated with the new paper size
            // we need to adjust the scale factor. The only 
            // case that is interesting to us is when the 
            // source is in inches and the target is metric
            // Otherwise, we just adjust the scale evenly.
            if (oldScaleUnits != ps.PlotPaperUnits)
            {
                psv.SetStdScaleType(ps, StdScaleType.StdScale1To1);
                double numeratorFactor, denominatorFactor;
                // We need to adjust our scale factor accordingly
                AdjustScaleByPaperUnits(ps.PlotPaperUnits, oldScaleUnits,
                   out numeratorFactor, out denominatorFactor);
                double newNum = numeratorFactor * oldScale.Numerator;
                double newDenom = denominatorFactor * oldScale.Denominator;
                psv.SetCustomPrintScale(ps, new CustomScale(newNum, newDenom));
            }

            //Set Plot style
            if ("NONE" != styleName.ToUpper())
            {
                psv.SetCurrentStyleSheet(ps, styleName);
            }
            else
            {
                psv.SetCurrentStyleSheet(ps, "");
            }

            return newDev;
        }

        /// <summary>
        /// Returns factors to multiply into numerator and denominator. Inches to millimetres gives
        /// 25.4/1, so 1:1 becomes 25.4:1; the reverse gives 1/25.4. Same or other units give 1/1.
        /// </summary>
        private static void AdjustScaleByPaperUnits(PlotPaperUnit currentPaperUnits, PlotPaperUnit previousPaperUnits, 
                                                    out double numeratorFac, out double denominatorFac)
        {
            numeratorFac = 1.0;
            denominatorFac = 1.0;
            if (previousPaperUnits == PlotPaperUnit.Inches
                    && currentPaperUnits == PlotPaperUnit.Millimeters)
            {
                numeratorFac = 25.4;
                denominatorFac = 1.0;
            }
            else if (previousPaperUnits == PlotPaperUnit.Millimeters 
                        && currentPaperUnits == PlotPaperUnit.Inches)
            {
                numeratorFac = 1.0;
                denominatorFac = 25.4;
            }
        }

        /// <summary>
        /// In this case there are more things that could be setup, but it uses as few as 
        /// available
        /// </summary>
        /// <param name="pageSetupName"></param>
        /// <param name="ps"></param>
        /// <param name="plotConfig"></param>
        /// <param name="db"></param>
        /// <param name="tr"></param>
        private string SetupPageSetupPlotting(String pageSetupName, PlotSettings ps, PlotConfig plotConfig, Database db, Transaction tr)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // Take the current dictionary of named plot settings
            DBDictionary psDict =
                tr.GetObject(db.PlotSettingsDictionaryId, OpenMode.ForRead) as DBDictionary;
            ObjectId oid;
            // See if we already have that page setup
            try
            {
                // GetAt throws when the name is absent; that is turned into an empty result so the
                // plot is cancelled.
                oid = psDict.GetAt(pageSetupName);
            }
            catch
            {
                ed.WriteMessage("Trying to use a non-existing page setup: " + pageSetupName);
                return "";
            }
            using (PlotSettings named = tr.GetObject(oid, OpenMode.ForRead) as PlotSettings)
            {
                ps.CopyFrom(named);
            }
            PlotSettingsValidator psv = PlotSettingsValidator.Current;
            // The page setup's own paper size is the target, so a matching or custom paper is
            // chosen on the plot device.
            SelectDeviceAndPaperSize(plotConfig, psv, ps, ps.PlotPaperSize);

            return ps.PlotConfigurationName;
        }
    }
}
