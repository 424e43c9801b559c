using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using SolvoDex.Model;
using AppDataWrapperNS;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Small format variant: sizes come from the printer's LaserJet paper list and are built
    /// synchronously, without a worker.
    /// </summary>
    public class PrinterSmallFormatViewModel : PrinterViewModel
    {
        // Printers whose maximum width has already been reduced
        private static readonly ConditionalWeakTable<IPrinter, object> s_reducedPrinters = new ConditionalWeakTable<IPrinter, object>();
        internal PrinterSmallFormatViewModel(IPrinter printer, MainWindowViewModel mainWindowVM)
            : base(printer, mainWindowVM)
        {
            // Reduces the maximum width by 3% through the setter, so the printer object itself is
            // changed. For example, 216 mm becomes 209.52 mm. This is applied only once per
            // printer object.
            lock (s_reducedPrinters)
            {
                object marker;
                if (!s_reducedPrinters.TryGetValue(printer, out marker))
                {
                    s_reducedPrinters.Add(printer, new object());
                    PrinterMaxWidthMM = PrinterMaxWidthMM * 0.97;
                }
            }
            // Fill the Size list 
            BuildSmallFormatPrintSizes(m_printer.PrinterMaxWidthMM);
        }

        #region Properties
        public override ObservableCollection<PaperSourceViewModel> PaperList
        {
            get
            {
                // Rebuild the list whenever it has been invalidated
                if (m_paperListUI == null)
                {
                    BuildSmallFormatPrintSizes(m_printer.PrinterMaxWidthMM);
                }
                return m_paperListUI;
            }
        }
        #endregion

        #region MethodOverrride
        /// <summary>
        /// Does not call the printer or clear the tray and manual feed lists; only the size list
        /// and the selection are reset.
        /// </summary>
        public override void InvalidatePaperList()
        {
            m_paperListUI = null;
            m_currentPaper = null;
        }

        #endregion

        public bool IsPortrait { get; set; }

        public override PaperOptions PaperOptions
        {
            get
            {
                if (CurrentPaper != null)
                {
                    return new PaperOptions()
                    {
                        Source = "Sheet",
                        Portrait = this.IsPortrait,
                        PaperType = "",
                        PaperTypeRasterLib = "",
                        Size = CurrentPaper.SizeName
                    };
                }
                return null;
            }
        }

        public override PrinterMargins GetPrinterMargins(bool isSheet)
        {
            return m_printer.GetPrinterMargins(isSheet);
        }

        private void BuildSmallFormatPrintSizes(double maxWidth)
        {
            SmallFormatPrinter sfp = m_printer as SmallFormatPrinter;
            //Work around to an null pointer defect that I'm not able to reproduce in the normal flow.
            if (sfp == null)
            {
                // Leaves the list null when the printer is not a SmallFormatPrinter, so PaperList
                // retries on every read and returns null.
                return;
            }

            // Rebuild the UI Print Size list for this printer
            m_paperListUI = new ObservableCollection<PaperSourceViewModel>();
            foreach (Paper p in sfp.LaserjetPapers)
            {
                PaperSource sp = PaperSource.MakeSheetSource(p.Name, Unit.Standard.MM, p.cx, p.cy);
                PaperSourceViewModel vm = new PaperSourceViewModel(sp, m_mainWindowVM);

                //If the current paper changes, the objects dont match and the comparison to CurrentPaper fails
                m_paperListUI.Add(vm);
            }

            OnPropertyChanged("PaperList");
        }
    }
}
