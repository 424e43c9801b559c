using System;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel;

using AppDataWrapperNS;

namespace SolvoDex.Model
{
    internal class Discovery
    {
    }

    public class MockDiscovery : IDiscovery
    {
        public event EventHandler DiscovererReady = delegate { };

        uint NotUsedIndex;
        string NotUserPrinterID = "printerid:21";
        int NotUsedConnectionType = 3;


        /// <summary>
        /// Takes about two seconds and ignores the address. bgWorker needs WorkerReportsProgress
        /// set, or ReportProgress throws InvalidOperationException.
        /// </summary>
        public DriverlessPrinter RunDiscovery(IPAddress ipAdr, BackgroundWorker bgWorker)
        {
            // Simulate a search that takes a while
            Thread.Sleep(1000);

            // Simulate progress
            bgWorker.ReportProgress(50);

            // Simulate more search time
            Thread.Sleep(1000);

            // Return a simulated printer
            return new DriverlessPrinter("HP DesignJet 6200", "100.100.100.100", "mock-printer-1.example", "S/N 22", "0.0", false,
                NotUserPrinterID, NotUsedConnectionType, NotUsedIndex);
        }

        /// <summary>
        /// Takes about six seconds, longer than the address search, and ignores the host name.
        /// </summary>
        public DriverlessPrinter RunDiscovery(string hostname, BackgroundWorker bgWorker)
        {
            // Simulate a search that takes a while
            Thread.Sleep(5000);

            // Simulate progress
            bgWorker.ReportProgress(50);

            // Simulate more search time
            Thread.Sleep(1000);

            // Return a simulated printer
            return new DriverlessPrinter("HP DesignJet 6200", "100.100.100.100", "mock-printer-1.example", "S/N 22", "0.0", false,
                NotUserPrinterID, NotUsedConnectionType, NotUsedIndex);
        }

        /// <summary>
        /// Returns two printers so callers handle more than one result.
        /// </summary>
        public List<DriverlessPrinter> RunGlobal(BackgroundWorker bgWorker)
        {
            // Simulate a search that takes a while
            Thread.Sleep(1000);

            // Simulate progress
            bgWorker.ReportProgress(50);

            // Simulate more search time
            Thread.Sleep(1000);

            // Return a simulated printer
            return new List<DriverlessPrinter>
                        {
                            new DriverlessPrinter("HP DesignJet 6200", "100.100.100.100", "mock-printer-1.example", "S/N 22", "0.0", false,
                                            NotUserPrinterID, NotUsedConnectionType, NotUsedIndex),

                            new DriverlessPrinter("HP DesignJet 6300", "300.100.100.100", "mock-printer-2.example", "S/N 23", "0.0", false,
                                            NotUserPrinterID, NotUsedConnectionType, NotUsedIndex)
                        };
        }

        public bool Commit(DriverlessPrinter printer)
        {
            return false;
        }
    }
}
