/*
 * Presents a printer of the cloud account through IPrinter, so the rest of the application can
 * list and choose it like a local one. Only the four identity values come from the
 * RemotePrinterDesc. Every paper, stacker, margin and capability member answers with a fixed
 * empty, false, zero or null value, because nothing about the device is queried here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// A printer of the user's cloud account, printed to through the uploader. The cloud tells
    /// its id, name, model and serial number only: it has no paper lists, stacker or margins of
    /// its own here, and the cloud answers for it.
    /// </summary>
    public class RemotePrinter : IPrinter
    {
        /// <summary>
        /// Copies the descriptor's identity values once, so later changes to the descriptor are not
        /// seen.
        /// </summary>
        public RemotePrinter(RemotePrinterDesc printer)
        {
            PrinterID = printer.ID;
            FriendlyName = printer.FriendlyName;
            ModelName = printer.ModelName;
            SerialNumber = printer.SerialNumber;
        }

        public string PrinterID { get; private set; }
        public string FriendlyName { get; set; }
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        /// <summary>
        /// IsSmallFormatPrinter, FWVersion and PrinterMaxWidthMM are settable, and they stay false,
        /// null and 0 until a caller assigns them.
        /// </summary>
        public bool IsSmallFormatPrinter { get; set; }

        public string FWVersion { get; set; }
        public string PrinterURL { get { return string.Empty; } }
        public string ConnectionType { get { return string.Empty; } }
        public bool IsDriverless { get { return false; } }
        public bool IsPaperOptionsPrinter { get { return false; } }
        public bool IsErasable { get { return false; } }
        public bool IsBidiWorking { get { return false; } }
        public bool IsFourthQualitySupported { get { return false; } }
        public bool SupportsGrayscaleCompositeMode { get { return false; } }
        public bool SupportsOutputBin { get { return false; } }
        public double PrinterMaxWidthMM { get; set; }
        public PaperRepository PaperRepository { get { return null; } }
        /// <summary>
        /// Each get builds a new empty list, so anything a caller adds is dropped. MultiTrayList
        /// returns null instead, so callers must handle both cases.
        /// </summary>
        public List<PaperSource> PaperSourceList { get { return new List<PaperSource>(); } }
        public List<PaperSource> ManualFeedList { get { return new List<PaperSource>(); } }
        public PaperSource LoadedPaper { get { return null; } }
        public List<PaperSource> MultiTrayList { get { return null; } }
        public PaperSource LoadedTray { get { return null; } }
        public EMediaSourceType CurrentMediaSourceTypeBidi { get { return EMediaSourceType.Error; } }
        public bool IsStackerStateReady { get { return false; } }
        public OutputBinState StackerState { get { return OutputBinState.Unknown; } }

        /// <summary>
        /// The invalidate and erase calls have no cached state to clear here and return at once.
        /// </summary>
        public void InvalidateOutputBinState()
        {
        }

        public void InvalidatePaperLists()
        {
        }

        public void Erase()
        {
        }

        public int GetResolutionForQuality(PrintQuality printQuality)
        {
            return 0;
        }

        /// <summary>
        /// Always true, because no connection is tested, so the printer is never reported offline
        /// from here.
        /// </summary>
        public bool CheckIsAlive()
        {
            return true;
        }

        public PrinterMargins GetPrinterMargins(bool isSheet)
        {
            return new PrinterMargins(0, 0, 0, 0);
        }

        public ReadOnlyCollection<MediaSource> GetPrinterMediaSources()
        {
            return new List<MediaSource>().AsReadOnly();
        }

        public MediaSource GetPrinterMediaSource(string mediaSourceName)
        {
            return null;
        }
    }
}
