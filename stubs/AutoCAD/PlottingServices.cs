// Stand-in for AutoCAD's plotting API (Autodesk.AutoCAD.PlottingServices): the plot devices the host
// knows, with their papers, and a plain plot engine that writes what it plots as a PDF file. Only the
// members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.PlottingServices
{
    public enum RefreshCode { All }

    public class MediaBounds
    {
        /// <summary>
        /// The printable area is always the whole paper in this stub. LowerLeftPrintableArea stays
        /// (0,0) and UpperRightPrintableArea equals PageSize, so no device margins ever show.
        /// </summary>
        internal MediaBounds(Point2d pageSize) { PageSize = pageSize; UpperRightPrintableArea = pageSize; }
        public Point2d PageSize { get; }
        public Point2d LowerLeftPrintableArea { get; }
        public Point2d UpperRightPrintableArea { get; }
    }

    /// <summary>The configuration of one plot device.</summary>
    public class PlotConfig : IDisposable
    {
        internal PlotConfig(PlotConfigManager.Device device) { Device = device; }
        internal PlotConfigManager.Device Device { get; }

        public string DeviceName { get { return Device.Name; } }

        public StringCollection CanonicalMediaNames
        {
            get
            {
                StringCollection names = new StringCollection();
                foreach (string name in Device.Media.Keys)
                    names.Add(name);
                return names;
            }
        }

        public MediaBounds GetMediaBounds(string canonicalMediaName)
        {
            return new MediaBounds(Find(canonicalMediaName).Size);
        }

        public string GetLocalMediaName(string canonicalMediaName)
        {
            return Find(canonicalMediaName).LocalName;
        }

        PlotConfigManager.Media Find(string canonicalMediaName)
        {
            PlotConfigManager.Media media;
            if (!Device.Media.TryGetValue(canonicalMediaName, out media))
                throw new Exception(ErrorStatus.InvalidInput, "no media " + canonicalMediaName);
            return media;
        }

        public void Dispose() { }
    }

    /// <summary>The plot devices of the host: DWG To PDF.pc3 with the ISO papers A0 to A4, portrait
    /// and landscape, printable to the edge. Custom papers added to a device stay for the session.</summary>
    public static class PlotConfigManager
    {
        internal class Media
        {
            public string LocalName;
            public Point2d Size;
        }

        internal class Device
        {
            public string Name;
            public readonly Dictionary<string, Media> Media = new Dictionary<string, Media>();

            public void AddMedia(string canonicalName, string localName, double width, double height)
            {
                Media[canonicalName] = new Media { LocalName = localName, Size = new Point2d(width, height) };
            }
        }

        internal static readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();

        /// <summary>
        /// This stub has only one device, with the ten ISO A papers, whereas AutoCAD lists the
        /// installed plotter configurations. Each step halves the long side, rounded down: 841 x
        /// 1189 gives 594 x 841, then 420 x 594, 297 x 420 and 210 x 297.
        /// </summary>
        static PlotConfigManager()
        {
            Device pdf = new Device { Name = "DWG To PDF.pc3" };
            double width = 841, height = 1189;
            for (int n = 0; n <= 4; n++)
            {
                foreach (Point2d size in new[] { new Point2d(width, height), new Point2d(height, width) })
                {
                    string mm = string.Format(CultureInfo.InvariantCulture, "{0:0.00}_x_{1:0.00}_MM", size.X, size.Y);
                    pdf.AddMedia("ISO_A" + n + "_(" + mm + ")", "ISO A" + n + " (" + mm.Replace('_', ' ') + ")", size.X, size.Y);
                }
                double half = Math.Floor(height / 2);
                height = width;
                width = half;
            }
            Devices.Add(pdf.Name, pdf);
        }

        public static PlotConfig SetCurrentConfig(string deviceName)
        {
            Device device;
            if (!Devices.TryGetValue(deviceName, out device))
                throw new Exception(ErrorStatus.InvalidInput, "no plot device " + deviceName);
            return new PlotConfig(device);
        }

        /// <summary>
        /// This stub does nothing here, since its device list never changes.
        /// </summary>
        public static void RefreshList(RefreshCode refreshCode) { }
    }

    public enum ProcessPlotState { NotPlotting, BackgroundPlotting, ForegroundPlotting }

    public static class PlotFactory
    {
        public static ProcessPlotState ProcessPlotState { get; internal set; }

        public static PlotEngine CreatePublishEngine() { return new PlotEngine(); }
    }

    public class PlotInfo : IDisposable
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
        public PlotConfig DeviceOverride { get; set; }
        internal PlotSettings ValidatedSettings;
        public void Dispose() { }
    }

    public enum MatchingPolicy { MatchDisabled, MatchEnabled }

    public class PlotInfoValidator : IDisposable
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }

        /// <summary>Takes the override settings, else the layout's, and checks that the plot device
        /// has their paper.</summary>
        public void Validate(PlotInfo info)
        {
            // MediaMatchingPolicy is ignored in this stub. It only checks that the chosen paper
            // exists and changes no settings.
            PlotSettings settings = info.OverrideSettings ?? (PlotSettings)info.Layout.Object;
            PlotConfig config = info.DeviceOverride ?? PlotConfigManager.SetCurrentConfig(settings.PlotConfigurationName);
            if (!config.Device.Media.ContainsKey(settings.CanonicalMediaName))
                throw new Exception(ErrorStatus.InvalidInput, "no media " + settings.CanonicalMediaName + " on " + config.DeviceName);
            info.ValidatedSettings = settings;
        }

        public void Dispose() { }
    }

    public enum PlotMessageIndex
    {
        DialogTitle, CancelJobButtonMessage, CancelSheetButtonMessage, SheetSetProgressCaption, SheetProgressCaption, SheetName
    }

    /// <summary>Holds the progress of a plot; the host shows no window for it.</summary>
    public class PlotProgressDialog : IDisposable
    {
        readonly Dictionary<PlotMessageIndex, string> m_messages = new Dictionary<PlotMessageIndex, string>();

        /// <summary>
        /// This stub ignores the arguments and shows no window.
        /// </summary>
        public PlotProgressDialog(bool isPreview, int numberOfSheets, bool showCancelSheetButton) { }

        public void set_PlotMsgString(PlotMessageIndex index, string value) { m_messages[index] = value; }
        public int LowerPlotProgressRange { get; set; }
        public int UpperPlotProgressRange { get; set; }
        public int PlotProgressPos { get; set; }
        public int LowerSheetProgressRange { get; set; }
        public int UpperSheetProgressRange { get; set; }
        public int SheetProgressPos { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// A plot can never be cancelled in this stub, because both cancel flags are always false.
        /// </summary>
        public bool IsSheetCancelled { get { return false; } }
        public bool IsPlotCancelled { get { return false; } }
        public void OnBeginPlot() { }
        public void OnBeginSheet() { }
        public void OnEndSheet() { }
        public void OnEndPlot() { }
        public void Destroy() { }
        public void Dispose() { }
    }

    public class PlotPageInfo { }

    public enum PreviewEndPlotStatus { Normal, Plot, Cancel, Next, Previous }

    public class PreviewEndPlotInfo
    {
        public PreviewEndPlotStatus Status { get; set; }
    }

    /// <summary>Plots in the foreground: each page becomes a page of the paper's size in a PDF file,
    /// written when the document ends, with what was plotted as its text.</summary>
    public class PlotEngine : IDisposable
    {
        PdfDocumentBuilder m_pdf;
        string m_fileName;
        string m_documentName;

        public bool IsBackgroundPackaging { get { return false; } }

        public void BeginPlot(PlotProgressDialog plotProgressDialog, object parameters)
        {
            if (PlotFactory.ProcessPlotState != ProcessPlotState.NotPlotting)
                throw new Exception(ErrorStatus.NotApplicable, "another plot is in progress");
            PlotFactory.ProcessPlotState = ProcessPlotState.ForegroundPlotting;
        }

        /// <summary>
        /// This stub ignores copies. Without plotToFile it writes nothing at all, whereas AutoCAD
        /// sends the plot to the device.
        /// </summary>
        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            m_documentName = documentName;
            m_fileName = plotToFile ? fileName : null;
            m_pdf = new PdfDocumentBuilder();
        }

        /// <summary>
        /// This stub never draws the layout's geometry. Each page carries only these lines of text
        /// about the plot settings, and pageInfo and lastPage are ignored.
        /// </summary>
        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters)
        {
            PlotSettings ps = plotInfo.ValidatedSettings;
            const double pointsPerMillimetre = 72 / 25.4;
            PdfPageBuilder page = m_pdf.AddPage(ps.PlotPaperSize.X * pointsPerMillimetre, ps.PlotPaperSize.Y * pointsPerMillimetre);
            PdfDocumentBuilder.AddedFont font = m_pdf.AddStandard14Font(Standard14Font.Helvetica);
            string[] lines =
            {
                m_documentName + " - " + ((Layout)plotInfo.Layout.Object).LayoutName,
                "Paper: " + ps.CanonicalMediaName + " (" + ps.PlotPaperUnits + ")",
                "Plot style: " + (ps.CurrentStyleSheet == "" ? "None" : ps.CurrentStyleSheet),
                string.Format(CultureInfo.InvariantCulture, "Scale: {0}:{1}", ps.CustomPrintScale.Numerator, ps.CustomPrintScale.Denominator),
                "Scale lineweights: " + (ps.ScaleLineweights ? "yes" : "no"),
            };
            for (int i = 0; i < lines.Length; i++)
                page.AddText(lines[i], 10, new PdfPoint(20, page.PageSize.Height - 30 - 14 * i), font);
        }

        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }

        public void EndDocument(object parameters)
        {
            if (m_fileName != null)
                File.WriteAllBytes(m_fileName, m_pdf.Build());
        }

        public void EndPlot(object parameters)
        {
            PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
        }

        public void Destroy()
        {
            PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
        }

        public void Dispose() { }
    }
}
