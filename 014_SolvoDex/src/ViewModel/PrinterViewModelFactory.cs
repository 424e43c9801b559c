/*
 * Picks the view model subclass for a model printer: paper-options printers first, then small
 * format printers, and the base PrinterViewModel otherwise.
 */
using SolvoDex.Model;

namespace SolvoDex.ViewModel
{
    public static class PrinterViewModelFactory
    {
        public static PrinterViewModel Make( IPrinter printer, MainWindowViewModel mainWindowVM )
        {
            // A printer flagged as both gets the paper-options view model.
            if ( printer.IsPaperOptionsPrinter )
                return new PrinterPaperOptionsViewModel( printer, mainWindowVM );
            else
                if ( printer.IsSmallFormatPrinter )
                    return new PrinterSmallFormatViewModel( printer, mainWindowVM );
                else
                    return new PrinterViewModel( printer, mainWindowVM ); 
        }
    }
}
