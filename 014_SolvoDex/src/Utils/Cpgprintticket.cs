using System.Globalization;
using System.Xml.Linq;

namespace SolvoDex.Utils
{
    /// <summary>
    /// The print ticket of a small-format printer: copies, quality, page size and whether the
    /// roll is cut after each page.
    /// </summary>
    public class Cpgprintticket
    {
        public enum Quality
        {
            Normal,
            Best
        }

        public enum SupportedPAges
        {
            Any,
            AnsiA,
            AnsiB,
            IsoA4,
            IsoA3
        }

        private readonly XDocument m_printTicket;

        public Cpgprintticket(SupportedPAges size, Quality quality, int copies, bool autoCut)
        {
            m_printTicket = new XDocument(new XDeclaration("1.0", "UTF-8", ""),
                new XElement("PrintTicket",
                    new XElement("Copies", copies.ToString(CultureInfo.InvariantCulture)),
                    new XElement("PrintQuality", quality.ToString()),
                    new XElement("PageMediaSize", size.ToString()),
                    new XElement("AutoCut", autoCut ? "On" : "Off")));
        }

        public string GetString()
        {
            return m_printTicket.ToString();
        }
    }
}
