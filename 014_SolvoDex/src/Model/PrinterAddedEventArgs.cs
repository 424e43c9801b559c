using System;

namespace SolvoDex.Model
{
    /// <summary>
    /// Arguments used by the repository when reporting a new printer.
    /// </summary>
    public class PrinterAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The position of the newly added printer, as the repository reports it.
        /// </summary>
        public PrinterAddedEventArgs(int printerPos)
        {
            this.PrinterPosition = printerPos;
        }

        public int PrinterPosition { get; private set; }
    }
}
