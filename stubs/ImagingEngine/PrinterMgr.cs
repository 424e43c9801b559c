// Stand-in for the native engine's printer manager (HPIP::IPrinterMgr): the printers installed
// on the machine (<printer> in engine.xml) plus the user's own list (user="true"), with what
// the engine knows of each printer.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace HPIP
{
    public unsafe struct IPrinterMgr
    {
        int m_id;

        static IEnumerable<XElement> UserPrinters(XElement root)
        {
            return root.Elements("printer").Where(p => Engine.Flag(p, "user")).ToList();
        }

        /// <summary>Reads the installed printers again; the user's printers stay as they are.</summary>
        public bool refreshPrinterList()
        {
            lock (Engine.Lock)
            {
                XElement file = Engine.Read();
                Engine.Root.Elements("printer").Where(p => !Engine.Flag(p, "user")).Remove();
                Engine.Root.AddFirst(file.Elements("printer").Where(p => !Engine.Flag(p, "user")).ToList());
                return true;
            }
        }

        public int getNumPrinters()
        {
            lock (Engine.Lock) { return Engine.Root.Elements("printer").Count(); }
        }

        XElement At(int pos)
        {
            lock (Engine.Lock) { return Engine.Root.Elements("printer").ElementAtOrDefault(pos); }
        }

        public string getPrinterName(int pos) { return Engine.Text(At(pos), "name"); }

        public string getDriverName(int pos) { return Engine.Text(At(pos), "driver"); }

        public bool addPrinter(string name, string driver, string id, int connection, string sn, string address, bool erasable)
        {
            lock (Engine.Lock)
            {
                if (string.IsNullOrEmpty(name) || Engine.Printer(name) != null)
                    return false;
                Engine.Root.Add(new XElement("printer", new XAttribute("name", name), new XAttribute("driver", driver ?? ""),
                    new XAttribute("model", driver ?? ""), new XAttribute("id", id ?? ""), new XAttribute("connection", connection),
                    new XAttribute("sn", sn ?? ""), new XAttribute("address", address ?? ""),
                    new XAttribute("erasable", erasable ? "true" : "false"), new XAttribute("user", "true")));
                return true;
            }
        }

        /// <summary>Only printers the user may erase leave the list.</summary>
        public void erasePrinter(string name)
        {
            lock (Engine.Lock)
            {
                XElement printer = Engine.Printer(name);
                if (printer != null && Engine.Flag(printer, "erasable"))
                    printer.Remove();
            }
        }

        /// <summary>Writes the user's printers into engine.xml, in place of those it held.</summary>
        public void saveUserPrinters()
        {
            lock (Engine.Lock)
            {
                XElement file = Engine.Read();
                file.Elements("printer").Where(p => Engine.Flag(p, "user")).Remove();
                file.Add(UserPrinters(Engine.Root).Select(p => new XElement(p)));
                System.IO.Directory.CreateDirectory(Engine.Folder);
                file.Save(Engine.FileName);
            }
        }

        public string getString(string printer, string key)
        {
            lock (Engine.Lock) { return Engine.Text(Engine.Printer(printer), key); }
        }

        public bool getBool(string printer, string key)
        {
            lock (Engine.Lock) { return Engine.Flag(Engine.Printer(printer), key); }
        }

        public double getNumber(string printer, string key)
        {
            lock (Engine.Lock) { return Engine.Number(Engine.Printer(printer), key); }
        }

        /// <summary>The printer's resolution in dpi for a quality, 0 when it has none.</summary>
        public uint getResolution(string printer, int quality)
        {
            lock (Engine.Lock)
            {
                XElement printerElement = Engine.Printer(printer);
                XElement resolution = printerElement == null ? null : printerElement.Elements("resolution").FirstOrDefault(r => Engine.Number(r, "quality") == quality);
                return (uint)Engine.Number(resolution, "dpi");
            }
        }

        /// <summary>Left, top, right, bottom of the printer's sheet or roll margins.</summary>
        public double[] getMargins(string printer, bool sheet, out int units)
        {
            lock (Engine.Lock)
            {
                XElement printerElement = Engine.Printer(printer);
                XElement margins = printerElement == null ? null : printerElement.Elements("margins").FirstOrDefault(m => Engine.Flag(m, "sheet") == sheet);
                units = (int)Engine.Number(margins, "units");
                return new[] { Engine.Number(margins, "left"), Engine.Number(margins, "top"), Engine.Number(margins, "right"), Engine.Number(margins, "bottom") };
            }
        }

        public List<MediaSourceInfo> getMediaSources(string printer)
        {
            lock (Engine.Lock)
            {
                XElement printerElement = Engine.Printer(printer);
                List<MediaSourceInfo> list = new List<MediaSourceInfo>();
                if (printerElement == null)
                    return list;
                foreach (XElement s in printerElement.Elements("source"))
                {
                    list.Add(new MediaSourceInfo
                    {
                        id = Engine.Text(s, "id"), isRoll = Engine.Flag(s, "roll"), units = (int)Engine.Number(s, "units"),
                        minWidth = Engine.Number(s, "minWidth"), minLength = Engine.Number(s, "minLength"),
                        maxWidth = Engine.Number(s, "maxWidth"), maxLength = Engine.Number(s, "maxLength"),
                        marginIdx = (long)Engine.Number(s, "marginIdx"),
                        left = Engine.Number(s, "left"), top = Engine.Number(s, "top"), right = Engine.Number(s, "right"), bottom = Engine.Number(s, "bottom")
                    });
                }
                return list;
            }
        }

        public nmspc_pompeius.IPompeiusLib* getPompeius()
        {
            return Engine.New<nmspc_pompeius.IPompeiusLib>(null);
        }
    }

    /// <summary>One media source of a printer, lengths in its units.</summary>
    public class MediaSourceInfo
    {
        public string id;
        public bool isRoll;
        public int units;
        public double minWidth, minLength, maxWidth, maxLength;
        public long marginIdx;
        public double left, top, right, bottom;
    }
}
