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

        public LocalPrinter(Printer printer, IPrinterManager printerMgr, PaperRepository paperRepository)
        {
            m_printer = printer;
            m_printerMgr = printerMgr;
            m_paperRepository = paperRepository;
        }

        public Printer Printer { get { return m_printer; } }
        public PaperRepository PaperRepository { get { return m_paperRepository; } }

        public string FriendlyName { get { return m_printer.GetPrinterName(); } }
        public string ModelName { get { return m_printer.GetModelName(); } }
        public string PrinterID { get { return m_printer.GetPrinterID(); } }
        public string SerialNumber { get { return m_printerMgr.GetPrinterSerialNumber(FriendlyName); } }
        public string FWVersion { get { return m_printerMgr.GetPrinterFWVersion(FriendlyName); } }
        public string PrinterURL { get { return m_printerMgr.GetPrinterURL(PrinterID); } }
        public virtual bool IsSmallFormatPrinter { get { return false; } }

        public virtual List<PaperSource> PaperSourceList
        {
            get { return new PaperSourceRepository(ModelName).PaperList; }
        }

        public virtual List<PaperSource> LoadedPaper
        {
            get
            {
                var mediums = new List<MediumProperties>();
                m_printerMgr.QueryMedium(FriendlyName, mediums);
                return mediums.Select(medium => PaperSource.MakeBidiRoll(medium.PaperType, Unit.Standard.INCH, medium.WidthInch,
                    medium.MediaSourceNumber, medium.IsLoaded, medium.IsReady)).ToList();
            }
        }

        public bool CheckIsAlive()
        {
            return m_printerMgr.QueryAliveStatus(PrinterID);
        }

        public PrinterMargins GetPrinterMargins(bool isSheet)
        {
            WPrinterMargins margins = m_printer.GetWPrinterMargins(isSheet);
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
            return m_printer.GetWMediaSources().Select(source => new MediaSource(source)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Null when the printer has no source of that name.
        /// </summary>
        public MediaSource GetPrinterMediaSource(string mediaSourceName)
        {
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
    }
}
