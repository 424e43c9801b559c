/*
 * Finds the installed spooler printers whose driver name is on one of two lists, then splits them
 * into printers to connect and printers to disconnect. The constructor does all the spooler work
 * once. It reads every printer and its driver, keeps the supported ones, and records the names of
 * ports owned by the designated port monitor. EnumConnectingPrinters and EnumDisconnectingPrinters
 * only filter that snapshot by the shared flag and by port. A printer added or reconfigured later
 * is not seen until a new instance is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorleRa
{
    public class GalvarexPrinters
    {
        #region private Members

        /// <summary>
        /// Threshold for the second driver list: a driver named there counts only if its converted
        /// version also passes IsNewerThan against this value.
        /// </summary>
        private static readonly Version MessengerAndZeligDriverVersion =
            new Version(61, 123, 2514, 0);
        private static readonly List<string> MessengerAndZeligPrinters =
            new List<string> {
                                 "HP Designjet T2300 HPGL2",
                                 "HP Designjet T2300ps HPGL2",
                                 "HP Designjet T790 24in HPGL2",
                                 "HP Designjet T790ps 24in HPGL2",
                                 "HP Designjet T790 44in HPGL2",
                                 "HP Designjet T790ps 44in HPGL2",
                                 "HP Designjet T1300 HPGL2",
                                 "HP Designjet T1300ps HPGL2"
                             };
        /// <summary>
        /// Drivers accepted by name alone, with no version test.
        /// </summary>
        private static readonly List<string> DirectSupportedPrinters =
            new List<string> {
                                 "HP Designjet T120", 
                                 "HP Designjet T520 24in", 
                                 "HP Designjet T520 36in", 
                                 "HP Designjet T800 HPGL2",
                                 "HP Designjet T2000 HPGL2",
                                 "HP Designjet T920 HPGL2",
                                 "HP Designjet T920 PS HPGL2",
                                 "HP Designjet T1500 HPGL2",
                                 "HP Designjet T1500 PS HPGL2"
                             };

        /// <summary>
        /// Monitor name that marks a port as belonging to this group; it is compared with ==, so
        /// the match is exact and case-sensitive.
        /// </summary>
        private const string GalvarexPortMonitor = @"HP Designjet Port Monitor";

        /// <summary>
        /// Supported printers found at construction; readonly and assigned only in the constructor,
        /// so it is never refreshed.
        /// </summary>
        private readonly List<Printer> m_galvarexPrinters;
        private readonly List<string> m_galvarexPorts;

        private struct Port
        {
            public Port(string name, string monitor)
            {
                this.PortName = name;
                this.PortMonitor = monitor;
            }
            public readonly string PortName;
            public readonly string PortMonitor;
        }

        /// <summary>
        /// Snapshot of one printer's spooler data; Attributes holds the uint flags from
        /// PrinterInfo2, widened to ulong.
        /// </summary>
        private struct Printer
        {
            public Printer(string name, string driver, string port, UInt64 driverVersion, ulong attributes)
            {
                this.PrinterName = name;
                this.DriverName = driver;
                this.PortName = port;
                this.DriverVersion = driverVersion;
                this.Attributes = attributes;
            }
            public readonly string PrinterName;
            public readonly string DriverName;
            public readonly string PortName;
            public readonly UInt64 DriverVersion;
            public readonly ulong Attributes;    
        }

        #endregion

        public GalvarexPrinters(IWinSpoolInterop winSpool)
        {
            try
            {
                // GetPrinterDriver is called for every enumerated printer before the Where filter
                // runs, so one driver lookup happens per installed printer, supported or not.
                var printersInfo2 = winSpool.EnumPrinters();
                this.m_galvarexPrinters = 
                    printersInfo2.
                    Select(printerInfo2 => new Printer(printerInfo2.pPrinterName, 
                                                       printerInfo2.pDriverName, 
                                                       printerInfo2.pPortName,
                                                       winSpool.GetPrinterDriver(printerInfo2.pPrinterName).dwlDriverVersion,
                                                       printerInfo2.Attributes)).
                    Where(printer => IsSupportedPrinter(printer)).ToList();
                var portsInfo2 = winSpool.GetInstalledPorts().
                    Select(portInfo2 => new Port(portInfo2.pPortName, portInfo2.pMonitorName)).ToList();
                this.m_galvarexPorts = new List<string>();
                // Ports are matched by monitor name here and by port name later: a printer counts
                // as on a designated port when its pPortName exactly equals one of these names.
                foreach (var port in from port in portsInfo2 where port.PortMonitor == GalvarexPortMonitor select port)
                    this.m_galvarexPorts.Add(port.PortName);
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException from any step above leaves both lists empty, so both
                // Enum methods then return empty lists; other exceptions escape the constructor.
                m_galvarexPrinters = new List<Printer>();
                this.m_galvarexPorts = new List<string>();
            }
        }
        
        public List<string> EnumConnectingPrinters()
        {
            var connectingPrinters = new List<string>();

            if (this.m_galvarexPrinters != null)
            {
                // Connecting means neither shared nor on a designated port. A printer that is
                // shared but not on such a port, or on such a port but not shared, is returned by
                // neither method.
                connectingPrinters =
                    this.m_galvarexPrinters.Where(printer => !IsSharedPrinter(printer) && !HasGalvarexPort(printer.PortName)).
                    Select(printer => printer.PrinterName).
                    ToList();
            }
            return connectingPrinters;
        }

        public List<string> EnumDisconnectingPrinters()
        {
            var disconnectingPrinters = new List<string>();

            if (this.m_galvarexPrinters != null)
            {
                // Disconnecting needs both conditions at once: shared and on a designated port.
                disconnectingPrinters =
                    this.m_galvarexPrinters.Where(printer => IsSharedPrinter(printer) && HasGalvarexPort(printer.PortName)).
                    Select(printer => printer.PrinterName).
                    ToList();
            }
            return disconnectingPrinters;
        }

        private static bool IsSupportedPrinter(Printer printer)
        {
            // Example: driver "HP Designjet T120" passes on its name alone. "HP Designjet T1300
            // HPGL2" also needs its converted driver version to pass the legacy test. "hp
            // designjet t120" fails because == on strings is case-sensitive.
            return IsDirectSupportedPrinter(printer.DriverName) ||
                   IsLegacySupportedPrinter(printer.DriverName, printer.DriverVersion.ConvertDriverVersion());
        }

        private static bool IsDirectSupportedPrinter(string printerDriver)
        {
            return DirectSupportedPrinters.Any(driverName => driverName == printerDriver);
        }

        private static bool IsLegacySupportedPrinter(string printerDriver, Version driverVersion)
        {
            return MessengerAndZeligPrinters.Any(driverName => driverName == printerDriver) &&
                   driverVersion.IsNewerThan(MessengerAndZeligDriverVersion);
        }
        
        private bool IsSharedPrinter(Printer printer)
        {
            // Tests one bit: Attributes 0x48 gives 0x48 & 0x8 = 0x8, so the printer is shared;
            // 0x40 gives 0, so it is not.
            return (printer.Attributes & (ulong)PrinterInfo2Attributes.Shared) == (ulong)PrinterInfo2Attributes.Shared;
        }

        private bool HasGalvarexPort(string portName)
        {
            return this.m_galvarexPorts.Any(galvarexPortName => galvarexPortName == portName);
        }
    }
}
