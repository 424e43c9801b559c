// Stand-in for the native printer-status library (nmspc_pompeius): what a printer reports of
// itself (firmware, serial number, web page, alive, loaded media, stacker), read from the
// <printer> elements of engine.xml, and the list of network printers it watches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using HPIP;

namespace nmspc_pompeius
{
    public unsafe struct IPompeiusLib
    {
        int m_id;

        static string Text(string printer, string key)
        {
            lock (Engine.Lock) { return Engine.Text(Engine.Printer(printer), key); }
        }

        public string getPrinterURL(string printerID) { return Text(printerID, "url"); }

        public string getPrinterFWVersion(string printerName) { return Text(printerName, "fw"); }

        public string getPrinterSerialNumber(string printerName) { return Text(printerName, "sn"); }

        public bool queryAliveStatus(string printerID) { return Text(printerID, "alive") == "true"; }

        /// <summary>The stacker state (0 unknown), or -1 for a printer unknown or without stacker.</summary>
        public int getStackerState(string printerName, out int state)
        {
            string value = Text(printerName, "stacker");
            state = value == "" ? 0 : int.Parse(value);
            return value == "" ? -1 : 0;
        }

        /// <summary>The printer's loaded rolls, or sheets; -1 for a printer it does not know.</summary>
        public int queryMedium(string printerName, bool sheets, List<MediumInfo> mediums)
        {
            lock (Engine.Lock)
            {
                XElement printer = Engine.Printer(printerName);
                if (printer == null)
                    return -1;
                foreach (XElement m in printer.Elements("medium").Where(m => Engine.Flag(m, "sheet") == sheets))
                {
                    mediums.Add(new MediumInfo
                    {
                        number = (int)Engine.Number(m, "number"), paperType = Engine.Text(m, "type"),
                        widthInch = Engine.Number(m, "width"), isLoaded = Engine.Flag(m, "loaded"), isReady = Engine.Flag(m, "ready")
                    });
                }
                return mediums.Count;
            }
        }

        /// <summary>The standard roll width nearest a width (inch), within 0.2 inch; 0 when none.</summary>
        public double standardRollWidth(double widthInch)
        {
            lock (Engine.Lock)
            {
                double best = 0;
                foreach (XElement paper in Engine.Root.Elements("paper").Where(p => Engine.Text(p, "model") == "" && Engine.Text(p, "type") == "ROLL"))
                {
                    double width = Engine.Number(paper, "width") / (Engine.Number(paper, "units") == 3 ? 25.4 : 1);
                    if (Math.Abs(width - widthInch) <= 0.2 && (best == 0 || Math.Abs(width - widthInch) < Math.Abs(best - widthInch)))
                        best = width;
                }
                return best;
            }
        }

        public IPrinterList* getPrinterList()
        {
            return Engine.New<IPrinterList>(null);
        }
    }

    /// <summary>A medium loaded in a printer; width in inches.</summary>
    public class MediumInfo
    {
        public int number;
        public string paperType;
        public double widthInch;
        public bool isLoaded;
        public bool isReady;
    }

    /// <summary>
    /// The network printers the status library watches. Adding one takes over what the device
    /// found at its address reports (firmware, web page, alive, stacker) for that printer.
    /// </summary>
    public unsafe struct IPrinterList
    {
        int m_id;

        public bool add(string printerID, string address)
        {
            lock (Engine.Lock)
            {
                XElement printer = Engine.Printer(printerID);
                XElement device = Engine.Root.Elements("device").FirstOrDefault(d => Engine.Text(d, "address") == address);
                if (printer == null || device == null)
                    return false;
                foreach (string key in new[] { "fw", "url", "alive", "stacker" })
                {
                    if (device.Attribute(key) != null)
                        printer.SetAttributeValue(key, Engine.Text(device, key));
                }
                return true;
            }
        }
    }
}
