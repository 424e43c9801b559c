/*
 * Checks the spooler once for printers that have connected or disconnected. Any changes are handed
 * to a separate printer manager executable in this assembly's folder, and the code waits for it to
 * finish before logging each change and pausing a minute before returning.
 */
namespace DorleRa
{
    using System.Diagnostics;    
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    using EldaRel;

    using SyveLor;

    public class PrinterDetector : InterfaceWorker 
    {
        protected override void IpcObserver()
        { 
            // this thread reports new connected and disconnected printers to the printer manager
            var itPrinters = new GalvarexPrinters(new WinSpoolInterop());
            var connPrinters = itPrinters.EnumConnectingPrinters();
            var disconnPrinters = itPrinters.EnumDisconnectingPrinters();

            
            if (connPrinters.Count > 0 || disconnPrinters.Count > 0)
            {
                var curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Connected printers are passed with a + prefix and disconnected ones with a -
                // prefix, each quoted with inner quotes escaped; connected P1 and disconnected P2
                // give the arguments "+P1" "-P2". If the assembly folder is null, the bare
                // executable name is used.
                var proc = new Process
                {
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        FileName = Path.Combine(curDir ?? string.Empty, "HPePSPrinterManager.exe"),
                        WorkingDirectory = Process.GetCurrentProcess().StartInfo.WorkingDirectory,
                        Arguments = connPrinters.Aggregate(string.Empty, (current, printer) => current + " \"+" + printer.Replace("\"", "\\\"") + "\"")
                                    + disconnPrinters.Aggregate(string.Empty, (current, printer) => current + " \"-" + printer.Replace("\"", "\\\"") + "\"")
                    }
                };
                proc.Start();
                // Blocks until the manager exits, so the log lines below are written only after it
                // has finished.
                proc.WaitForExit();

                foreach (var ipPrinter in connPrinters)
                {
                    ProxyLogs.LogMessage("PrinterDetector", "Printer " + ipPrinter + " connected to the system.");                        
                }
                foreach (var ipPrinter in disconnPrinters)
                {
                    ProxyLogs.LogMessage("PrinterDetector", "Printer " + ipPrinter + " disconnected from the system.");
                }
            }

            // scan for new devices every 60 seconds
            Thread.Sleep(60000);
        }
    }
}
