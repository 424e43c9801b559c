/*
 * Event data handing a PrintSizesViewModel to handlers, assigned once in the constructor, with the
 * same shape as the paper-sizes arguments.
 */
using System;

namespace SolvoDex.ViewModel {
    public class ShowRollSizesEventArgs : EventArgs {
        public ShowRollSizesEventArgs(PrintSizesViewModel printSizesVM)
            : base() {
            this.PrintSizesVM = printSizesVM;
        }
        public PrintSizesViewModel PrintSizesVM { get; private set; }
    }
}
