/*
 * Event data handing a PrintSizesViewModel to handlers, set once by the constructor; the
 * roll-sizes arguments carry the same type.
 */
using System;

namespace SolvoDex.ViewModel {
    public class ShowPaperSizesEventArgs : EventArgs {
        public ShowPaperSizesEventArgs(PrintSizesViewModel printSizesVM)
            : base() {
            this.PrintSizesVM = printSizesVM;
        }
        public PrintSizesViewModel PrintSizesVM { get; private set; }
    }
}
