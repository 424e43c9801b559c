/*
 * Wraps the Windows spooler API. Open opens the named printer and starts one RAW document, Send
 * writes bytes into that document, and Close ends the document and releases the handle. The three
 * methods share the handle and the opened flag, so Send is only valid between a successful Open
 * and Close.
 */
using System;
using System.Runtime.InteropServices;
using SolvoDex.Model.FirmwareUpgrade;

namespace GalbeLix
{
    /// <summary>
    /// A printer reached through its queue: what is sent goes to the spooler as one raw job, which
    /// the printer's driver port hands on to the printer (the firmware of a printer that is not
    /// driverless is sent this way).
    /// </summary>
    public class DriverSocket : ISocket
    {
        /// <summary>
        /// The layout and character set match the level-1 document information that StartDocPrinter
        /// receives. A null output file sends the job to the printer's port.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class DOC_INFO_1
        {
            public string pDocName;
            public string pOutputFile;
            public string pDatatype;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In] DOC_INFO_1 pDocInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBuf, int cbBuf, out int pcWritten);

        private readonly string printerName;
        private IntPtr printer;
        private bool opened;

        public DriverSocket(string printerName)
        {
            this.printerName = printerName;
            this.printer = IntPtr.Zero;
            this.opened = false;
        }

        public bool Open()
        {
            opened = false;
            if (OpenPrinter(printerName, out printer, IntPtr.Zero))
            {
                // The RAW data type asks the spooler to pass the bytes on unchanged.
                DOC_INFO_1 doc = new DOC_INFO_1() { pDocName = "Firmware", pDatatype = "RAW" };
                // StartDocPrinter returns the job id, or 0 on failure. On failure the handle is
                // released here, because Close only acts when opened is true.
                opened = StartDocPrinter(printer, 1, doc) != 0;
                if (!opened)
                {
                    ClosePrinter(printer);
                }
            }
            return opened;
        }

        public int Send(byte[] buffer, int offset, int size)
        {
            if (!opened)
            {
                throw new Exception("The socket is not opened");
            }

            byte[] data = buffer;
            // WritePrinter reads from the start of the array, so a nonzero offset is copied out
            // first: offset 10 with size 4 sends buffer[10..13]. With offset 0, the first size
            // bytes of buffer are sent directly.
            if (offset != 0)
            {
                data = new byte[size];
                Array.Copy(buffer, offset, data, 0, size);
            }

            int written;
            if (!WritePrinter(printer, data, size, out written))
            {
                throw new Exception("Could not write to printer " + printerName);
            }
            // Returns the count the spooler reports as written, which can differ from size.
            return written;
        }

        public void Close()
        {
            // Guarded by opened, so a second Close, or a Close after a failed Open, does nothing.
            if (opened)
            {
                EndDocPrinter(printer);
                ClosePrinter(printer);
                opened = false;
            }
        }
    }
}
