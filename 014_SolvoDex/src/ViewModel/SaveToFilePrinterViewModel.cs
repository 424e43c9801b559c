/*
 * Presents saving to a file as an entry in the printer list. It has no underlying printer, so the
 * base gets null and every override returns a fixed value, with IsSaveToFilePrinter the only true
 * flag.
 */
using System.Collections.ObjectModel;
using SolvoDex.Model;
using AppDataWrapperNS;

namespace SolvoDex.ViewModel
{
    public class SaveToFilePrinterViewModel : PrinterViewModel
    {
        public SaveToFilePrinterViewModel(MainWindowViewModel mainWindowViewModel)
            : base(null, mainWindowViewModel)
        {
        }

        public override IPrinter Printer => null;

        /// <summary>
        /// The display name is a localized literal looked up by key, unlike ToString, which returns
        /// an empty string.
        /// </summary>
        public override string FriendlyName => Constants.getLiteralString("litSaveToFile");

        public override bool RetrievingConfiguration => false;

        public override string ModelName => string.Empty;

        public override string ConnectionType => string.Empty;

        public override double PrinterMaxWidthMM => 1;

        /// <summary>
        /// Margins, paper options, current paper and paper list all come back null for this entry.
        /// </summary>
        public override PrinterMargins GetPrinterMargins(bool isSheet)
        {
            return null;
        }

        public override bool IsErasable => false;

        public override bool IsSmallFormatPrinter => false;

        public override bool SupportsGrayscaleCompositeMode => false;

        public override bool IsRemotePrinter => false;

        public override bool IsSaveToFilePrinter => true;

        public override bool IsLocalPrinter => false;

        public override EMediaSourceType CurrentMediaSourceTypeBidi => EMediaSourceType.Error;

        public override bool SupportsPrintPreview => false;

        public override PaperOptions PaperOptions => null;

        public override bool IsFourthQualitySupported => false;

        public override string FWVersion => string.Empty;

        public override PaperSourceViewModel CurrentPaper => null;

        public override ObservableCollection<PaperSourceViewModel> PaperList => null;

        /// <summary>
        /// Always true, as there is no device whose presence could be checked.
        /// </summary>
        public override bool CheckIsAlive()
        {
            return true;
        }

        #region methods

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// The quality argument is ignored; the resolution is always 1.
        /// </summary>
        public override int GetResolutionForQuality(PrintQuality printQuality)
        {
            return 1;
        }
        #endregion methods
    }
}
