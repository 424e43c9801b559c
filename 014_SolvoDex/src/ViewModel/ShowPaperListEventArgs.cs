/*
 * Event data that passes a PrinterViewModel to handlers, assigned only in the constructor.
 */
using System;

namespace SolvoDex.ViewModel {
    public class ShowPaperListEventArgs : EventArgs {
        public ShowPaperListEventArgs(PrinterViewModel printerVM) {
            this.PrinterVM = printerVM;
        }
        public PrinterViewModel PrinterVM { get; private set; }
    }
}
