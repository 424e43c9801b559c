/*
 * Wraps one engine printer and the printer manager. Most properties ask the engine again on each
 * read, keyed by the printer's engine name or its PrinterID. The friendly name, firmware version
 * and maximum width can also be set here, and a set value then hides the engine's value. The
 * output-bin state is read once and kept until InvalidateOutputBinState drops it. The roll list
 * and the loaded sheet are read from the printer's media; the manual-feed list comes from the
 * model's sheet papers. SmallFormatPrinter marks itself as small format and adds the standard
 * papers valid for sheets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// A printer installed on this computer, known to the engine's printer manager: its identity,
    /// status and media come from the engine.
    /// </summary>
    public class LocalPrinter : IPrinter
    {
        protected readonly Printer m_printer;
        protected readonly IPrinterManager m_printerMgr;
        private readonly PaperRepository m_paperRepository;
        /// <summary>
        /// While these four are null, their getters ask the engine. A set friendly name, firmware
        /// version or width hides the engine's value. The stacker state is filled by its own
        /// getter.
        /// </summary>
        private string m_friendlyName;
        private string m_fwVersion;
        private double? m_maxWidthMM;
        private OutputBinState? m_stackerState;

        public LocalPrinter(Printer printer, IPrinterManager printerMgr, PaperRepository paperRepository)
        {
            m_printer = printer;
            m_printerMgr = printerMgr;
            m_paperRepository = paperRepository;
        }

        public Printer Printer { get { return m_printer; } }
        public PaperRepository PaperRepository { get { return m_paperRepository; } }

        /// <summary>
        /// The name the engine knows the printer by; a name given here is the one shown.
        /// </summary>
        public string FriendlyName
        {
            get { return m_friendlyName ?? m_printer.GetPrinterName(); }
            set { m_friendlyName = value; }
        }

        public string ModelName { get { return m_printer.GetModelName(); } }
        public string PrinterID { get { return m_printer.GetPrinterID(); } }
        /// <summary>
        /// Looked up by the engine's printer name, so a FriendlyName set here does not change which
        /// printer is asked.
        /// </summary>
        public string SerialNumber { get { return m_printerMgr.GetPrinterSerialNumber(m_printer.GetPrinterName()); } }

        /// <summary>
        /// A version set here (after a firmware update) is kept until the printer is read again.
        /// </summary>
        public string FWVersion
        {
            get { return m_fwVersion ?? m_printerMgr.GetPrinterFWVersion(m_printer.GetPrinterName()); }
            set { m_fwVersion = value; }
        }

        /// <summary>
        /// The URL is looked up by PrinterID, not by the printer name as the other manager queries
        /// are.
        /// </summary>
        public string PrinterURL { get { return m_printerMgr.GetPrinterURL(PrinterID); } }
        public string ConnectionType { get { return m_printer.GetPrinterConnectionType(); } }
        // Discovery adds its printers to the user's list, the only ones that may be erased.
        public bool IsDriverless { get { return m_printer.IsErasable(); } }
        public virtual bool IsSmallFormatPrinter { get { return false; } }
        public bool IsPaperOptionsPrinter { get { return m_printer.IsPaperOptionsPrinter(); } }
        public bool IsErasable { get { return m_printer.IsErasable(); } }
        public bool IsBidiWorking { get { return m_printer.IsBidiSupported(); } }
        public bool IsFourthQualitySupported { get { return m_printer.IsFourthQualitySupported(); } }
        public bool SupportsGrayscaleCompositeMode { get { return m_printer.GetGrayscaleCompositeModeSupport(); } }
        public bool SupportsOutputBin { get { return m_printer.GetOutputBinSupport(); } }

        public double PrinterMaxWidthMM
        {
            get { return m_maxWidthMM ?? m_printer.GetMaxWidth(); }
            set { m_maxWidthMM = value; }
        }

        public virtual List<PaperSource> PaperSourceList
        {
            get
            {
                var mediums = new List<MediumProperties>();
                // QueryMedium fills the list it is given. Every read of this property queries the
                // printer again and builds new PaperSource objects.
                m_printerMgr.QueryMedium(m_printer.GetPrinterName(), mediums);
                // The engine reports widths in inches, so each roll is made with the INCH unit and
                // keeps its loaded and ready flags.
                return mediums.Select(medium => PaperSource.MakeBidiRoll(medium.PaperType, Unit.Standard.INCH, medium.WidthInch,
                    medium.MediaSourceNumber, medium.IsLoaded, medium.IsReady)).ToList();
            }
        }

        public List<PaperSource> ManualFeedList
        {
            // A new PaperSourceRepository for the model name is built on each read, and only its
            // sheet sources are kept.
            get { return new PaperSourceRepository(ModelName).PaperList.Where(paper => paper.MediaSourceType == EMediaSourceType.Sheet).ToList(); }
        }

        /// <summary>
        /// The manual-feed sheet as wide as a loaded sheet the printer reports.
        /// </summary>
        public PaperSource LoadedPaper
        {
            get
            {
                var mediums = new List<MediumProperties>();
                m_printerMgr.QueryMediumSheets(m_printer.GetPrinterName(), mediums);
                // A sheet matches when a loaded medium's width, converted to millimetres, is less
                // than 1 mm from the paper's width. For example, 8.5 in becomes 215.9 mm and
                // matches a 216 mm sheet. The first match in the manual-feed list wins, and the
                // result is null when nothing matches.
                return ManualFeedList.FirstOrDefault(paper => mediums.Any(medium => medium.IsLoaded && Math.Abs(medium.WidthInch * 25.4 - paper.WidthMM) < 1));
            }
        }

        public List<PaperSource> MultiTrayList { get { return null; } }
        public PaperSource LoadedTray { get { return null; } }

        public EMediaSourceType CurrentMediaSourceTypeBidi
        {
            // When bidi is off, the && stops before PaperSourceList, so the printer is not
            // queried. Only Roll or Error can come out of this property, never Sheet.
            get { return IsBidiWorking && PaperSourceList.Any(paper => paper.Loaded) ? EMediaSourceType.Roll : EMediaSourceType.Error; }
        }

        public bool IsStackerStateReady { get { return m_stackerState.HasValue; } }

        public OutputBinState StackerState
        {
            get
            {
                // The engine is asked only when nothing is cached, so repeated reads return the
                // same state until it is invalidated.
                if (!m_stackerState.HasValue)
                {
                    OutputBinStateW state;
                    m_printerMgr.GetStackerState(m_printer.GetPrinterName(), out state);
                    // Only Full, Open and Ready are carried over; any other engine state becomes
                    // Unknown.
                    m_stackerState = state == OutputBinStateW.Full ? OutputBinState.Full
                                   : state == OutputBinStateW.Open ? OutputBinState.Open
                                   : state == OutputBinStateW.Ready ? OutputBinState.Ready : OutputBinState.Unknown;
                }
                return m_stackerState.Value;
            }
        }

        public void InvalidateOutputBinState()
        {
            // After this, IsStackerStateReady is false and the next StackerState read asks the
            // printer again.
            m_stackerState = null;
        }

        /// <summary>
        /// The paper lists are read from the printer at each call: nothing is kept to drop.
        /// </summary>
        public void InvalidatePaperLists()
        {
        }

        /// <summary>
        /// Removes the printer from the user's printer list.
        /// </summary>
        public void Erase()
        {
            m_printerMgr.ErasePrinter(m_printer.GetPrinterName());
            // Saving after the erase writes the shortened user list, so the removal lasts beyond
            // this session.
            m_printerMgr.SaveListOfUserPrinters();
        }

        public int GetResolutionForQuality(PrintQuality printQuality)
        {
            // The engine resolves the quality's own value, and the result is cast to int.
            return (int)m_printer.GetResolutionForQuality(printQuality.Quality);
        }

        public bool CheckIsAlive()
        {
            return m_printerMgr.QueryAliveStatus(PrinterID);
        }

        public PrinterMargins GetPrinterMargins(bool isSheet)
        {
            WPrinterMargins margins = m_printer.GetWPrinterMargins(isSheet);
            // The engine gives margins in its own length unit, and each of the four sides is
            // converted to millimetres separately.
            return new PrinterMargins(ToMM(margins.top, margins.units), ToMM(margins.bottom, margins.units),
                ToMM(margins.left, margins.units), ToMM(margins.right, margins.units));
        }

        private static double ToMM(double value, WPaperLengthUnits units)
        {
            var magnitude = new Magnitude();
            magnitude.Value(value, units);
            return magnitude.MM;
        }

        public ReadOnlyCollection<MediaSource> GetPrinterMediaSources()
        {
            // Each call wraps a new list of new MediaSource objects, so callers cannot change the
            // printer's sources through it.
            return m_printer.GetWMediaSources().Select(source => new MediaSource(source)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Null when the printer has no source of that name.
        /// </summary>
        public MediaSource GetPrinterMediaSource(string mediaSourceName)
        {
            // Names are compared with ==, which is exact and case-sensitive, against each source's
            // id.
            return GetPrinterMediaSources().FirstOrDefault(source => source.id == mediaSourceName);
        }
    }

    /// <summary>
    /// A small-format (sheet) printer installed on this computer.
    /// </summary>
    public class SmallFormatPrinter : LocalPrinter
    {
        public SmallFormatPrinter(Printer printer, IPrinterManager printerMgr, PaperRepository paperRepository)
            : base(printer, printerMgr, paperRepository)
        {
        }

        public override bool IsSmallFormatPrinter { get { return true; } }

        /// <summary>
        /// The standard papers a sheet printer takes.
        /// </summary>
        public List<Paper> LaserjetPapers
        {
            // From the shared paper repository, only papers flagged IsValidForSheet are kept, in a
            // new list on each read.
            get { return PaperRepository.StandardPapers.Where(paper => paper.IsValidForSheet).ToList(); }
        }
    }
}
