using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// A printer the user can print to: one of this computer (LocalPrinter) or of the cloud
    /// (RemotePrinter).
    /// </summary>
    public interface IPrinter
    {
        string FriendlyName { get; set; }
        string ModelName { get; }
        string PrinterID { get; }
        string SerialNumber { get; }
        string FWVersion { get; set; }
        string PrinterURL { get; }
        string ConnectionType { get; }

        /// <summary>
        /// A printer reached over the network without a driver of this computer (one that the
        /// user added through discovery), rather than through a spooler queue.
        /// </summary>
        bool IsDriverless { get; }
        bool IsSmallFormatPrinter { get; }
        bool IsPaperOptionsPrinter { get; }
        bool IsErasable { get; }
        bool IsBidiWorking { get; }
        bool IsFourthQualitySupported { get; }
        bool SupportsGrayscaleCompositeMode { get; }
        bool SupportsOutputBin { get; }
        double PrinterMaxWidthMM { get; set; }
        PaperRepository PaperRepository { get; }

        /// <summary>
        /// The rolls loaded now, as the printer reports them.
        /// </summary>
        List<PaperSource> PaperSourceList { get; }

        /// <summary>
        /// The sheets the printer's model takes by manual feed, and the one loaded there (null
        /// when none is).
        /// </summary>
        List<PaperSource> ManualFeedList { get; }
        PaperSource LoadedPaper { get; }

        /// <summary>
        /// The trays of a printer with several; null for one without.
        /// </summary>
        List<PaperSource> MultiTrayList { get; }
        PaperSource LoadedTray { get; }

        /// <summary>
        /// The media source the printer reports in use; Error when it reports none.
        /// </summary>
        EMediaSourceType CurrentMediaSourceTypeBidi { get; }

        /// <summary>
        /// The stacker's state, read from the printer once until invalidated.
        /// </summary>
        bool IsStackerStateReady { get; }
        OutputBinState StackerState { get; }
        void InvalidateOutputBinState();
        void InvalidatePaperLists();

        void Erase();
        int GetResolutionForQuality(PrintQuality printQuality);

        bool CheckIsAlive();
        PrinterMargins GetPrinterMargins(bool isSheet);
        ReadOnlyCollection<MediaSource> GetPrinterMediaSources();
        MediaSource GetPrinterMediaSource(string mediaSourceName);
    }
}
