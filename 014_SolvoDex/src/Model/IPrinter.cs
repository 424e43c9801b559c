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
        string FriendlyName { get; }
        string ModelName { get; }
        string PrinterID { get; }
        string SerialNumber { get; }
        string FWVersion { get; }
        string PrinterURL { get; }
        bool IsSmallFormatPrinter { get; }

        /// <summary>
        /// The paper sources the printer's model knows.
        /// </summary>
        List<PaperSource> PaperSourceList { get; }

        /// <summary>
        /// The rolls loaded now, as the printer reports them.
        /// </summary>
        List<PaperSource> LoadedPaper { get; }

        bool CheckIsAlive();
        PrinterMargins GetPrinterMargins(bool isSheet);
        ReadOnlyCollection<MediaSource> GetPrinterMediaSources();
        MediaSource GetPrinterMediaSource(string mediaSourceName);
    }
}
