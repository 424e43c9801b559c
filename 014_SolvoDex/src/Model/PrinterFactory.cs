/*
 * Builds the local printer model for a printer name. It opens the native printer through the
 * manager and returns the small-format subclass when the printer reports itself as small format,
 * or a plain LocalPrinter otherwise.
 */
using System.Windows;
using SolvoDex.Utils;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    internal static class PrinterFactory
    {
        public static LocalPrinter MakeLocal(string friendlyName, IPrinterManager printerMgr, PaperRepository paperRepository)
        {
            AppDataWrapperNS.Printer printer = new PrinterImpl(friendlyName, printerMgr.PrinterMgr());

            LocalPrinter localPrinter;

            if (printer.IsSmallFormatPrinter())
            {
                localPrinter = new SmallFormatPrinter(printer, printerMgr, paperRepository);
            }
            else
            {
                localPrinter = new LocalPrinter(printer, printerMgr, paperRepository);
            }

            return localPrinter;
        }
    }
}
