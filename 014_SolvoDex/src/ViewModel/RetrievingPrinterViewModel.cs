/*
 * Acts as a placeholder entry in the printer list while a printer's configuration is being
 * retrieved. It has no model printer: the base is built with null, and its overrides return fixed
 * values. These include a localized retrieving text as the name, empty strings, null paper data,
 * false capability flags and 1 for width and resolution.
 */
using System;
using SolvoDex.Model;
using AppDataWrapperNS;
using System.Collections.ObjectModel;

namespace SolvoDex.ViewModel
{
    public class RetrievingPrinterViewModel : PrinterViewModel
    {
        /// <summary>
        /// Passes null as the printer to the base; the Printer override also returns null, so
        /// callers get no model printer from this entry.
        /// </summary>
        public RetrievingPrinterViewModel(MainWindowViewModel mainWindowVM) : base(null, mainWindowVM)
        {
            
        }

        public override IPrinter Printer
        {
            get
            {
                return null;
            }
        }

        public override string FriendlyName
        {
            get
            {
                // The name comes from the localized literal table under the key litRLPRetrieving,
                // so the entry shows that text in place of a printer name.
                return Constants.getLiteralString("litRLPRetrieving");
            }
        }

        public override bool RetrievingConfiguration
        {
            get
            {
                // Always true, which marks this entry as the one still retrieving configuration.
                return true;
            }
        }

        public override string ModelName
        {
            get
            {
                return "";
            }
        }

        public override string ConnectionType
        {
            get
            {
                return "";
            }
        }

        public override double PrinterMaxWidthMM
        {
            get
            {
                return 1;
            }
        }

        public override PrinterMargins GetPrinterMargins(bool isSheet)
        {
            return null;
        }

        public override bool IsErasable
        {
            get
            {
                return false;
            }
        }

        public override bool IsSmallFormatPrinter
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsGrayscaleCompositeMode
        {
            get
            {
                return false;
            }
        }

        public override bool IsRemotePrinter
        {
            get
            {
                return false;
            }
        }

        public override bool IsLocalPrinter
        {
            get
            {
                return false;
            }
        }

        public override EMediaSourceType CurrentMediaSourceTypeBidi
        {
            get
            {
                // Reports the Error media source type, since there is no media to read.
                return EMediaSourceType.Error;
            }
        }

        public override bool SupportsPrintPreview
        {
            get
            {
                return false;
            }
        }

        public override PaperOptions PaperOptions
        {
            get
            {
                return null;
            }
        }

        public override bool IsFourthQualitySupported
        {
            get
            {
                return false;
            }
        }

        public override string FWVersion
        {
            get
            {
                return "";
            }
        }

        public override PaperSourceViewModel CurrentPaper
        {
            get
            {
                return null;
            }
        }

        public override ObservableCollection<PaperSourceViewModel> PaperList
        {
            get
            {
                return null;
            }
        }

        public override bool CheckIsAlive()
        {
            // Reports the placeholder as alive without contacting any device.
            return true;
        }

        public override string ToString()
        {
            // An empty string is returned when the entry is shown as text.
            return String.Empty;
        }

        public override int GetResolutionForQuality(PrintQuality printQuality)
        {
            return 1;
        }
    }
}
