/*
 * Builds an XML print ticket once, in the constructor, from the job settings, and serializes it to
 * a string on demand. Nested getter properties each produce one element: the root PrintTicket
 * holds a single Page. That Page holds Feature elements for quality, copies, scaling and margins,
 * plus the target page width and length in microns when scaling is on. The Option and Value
 * helpers give every option a psk-prefixed name and every value an xsi type.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace SolvoDex.Utils
{
	/// <summary>
	///     Builds the XML print ticket of a print job: quality, copies, scaling and margins.
	/// </summary>
	internal class EpsPrintTicket
	{
		/// <summary>
		/// The psf, xsi, xsd and psk prefixes are declared on the root element from these
		/// namespaces; only psf and xsi are also held as XNamespace values for building names.
		/// </summary>
		private const string printSchemaFramework = "http://schemas.vendor.example/2011/01/ePrintAndShare/printschemaframework",
			printSchemaKeywords = "http://schemas.vendor.example/2011/01/ePrintAndShare/printschemaKeywords",
			xmlSchemaInstance = "http://www.w3.org/2001/XMLSchema-instance",
			xmlSchema = "http://www.w3.org/2001/XMLSchema";

		private int copies;
		private string printQuality;
		private bool scale;
		private long fitToWidthMicrons;
		private long fitToLengthMicrons;

		public enum PrintQuality
		{
			Fast,
			Normal,
			Best
		}

		//	Variables to create the PrintTicket
		private XDocument printTicket;
		private XNamespace psf;
		private XNamespace xsi;

		public EpsPrintTicket(int copies, EpsPrintTicket.PrintQuality printQuality, bool scale, long fitToWidthMicrons,
			long fitToLenghtMicrons)
		{
			this.copies = copies;
			// Stored as the enum name, which becomes the option name, so Best gives psk:Best.
			this.printQuality = printQuality.ToString();
			this.scale = scale;
			this.fitToWidthMicrons = fitToWidthMicrons;
			this.fitToLengthMicrons = fitToLenghtMicrons;

			// The namespaces must be set before the document is built, because the element getters
			// read psf and xsi.
			psf = printSchemaFramework;
			xsi = xmlSchemaInstance;
			// Every setting is read here, so the ticket reflects the values passed at
			// construction.
			printTicket = new XDocument(new XDeclaration("1.0", "UTF-8", ""), PrintTicket);
		}

		public string GetString()
		{
			XmlTextWriter writer = null;
			MemoryStream output = null;
			StreamReader reader = null;
			string value = null;

			try
			{
				output = new MemoryStream();
				writer = new XmlTextWriter(output, System.Text.Encoding.UTF8);

				printTicket.Save(writer);

				writer.Flush();
				output.Flush();
				// The writer is flushed and the stream rewound so that the reader starts at the
				// first byte of the saved XML.
				output.Seek(0, SeekOrigin.Begin);

				reader = new StreamReader(output);
				value = reader.ReadToEnd();
			}
			finally
			{
				writer.Close();
				output.Close();
			}

			return value;
		}

		//	psf:PrintTicket
		private XElement PrintTicket
		{
			get
			{
				return new XElement(psf + "PrintTicket", new XAttribute(XNamespace.Xmlns + "psf", printSchemaFramework),
					new XAttribute(XNamespace.Xmlns + "xsi", xmlSchemaInstance),
					new XAttribute(XNamespace.Xmlns + "xsd", xmlSchema), new XAttribute(XNamespace.Xmlns + "psk", printSchemaKeywords), Page);
			}
		}

		//	psf:Page
		private XElement Page
		{
			get
			{
				// The page size features appear only when scaling; without it the ticket says
				// NoScale and carries no size.
				if (scale)
				{
					return new XElement(psf + "Page", new XAttribute("page", "0"), PrintQualityFeature,
						CopiesFeature, PageWidthMicronsFeature, PageLengthMicronsFeature, ScalingToSizeFeature, MarginsFeature);
				}
				else
				{
					return new XElement(psf + "Page", new XAttribute("page", "0"), PrintQualityFeature,
						CopiesFeature, NoScalingFeature, MarginsFeature);
				}
			}
		}

		//	psf:Feature : Print Quality
		private XElement PrintQualityFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:PrintQuality"),
					Option(printQuality));
			}
		}

		//	psf:Feature : Copies
		private XElement CopiesFeature
		{
			get
			{
				// For 2 copies this yields an option psk:ValueSelected holding a Value of type
				// xsd:integer with the text 2.
				return new XElement(psf + "Feature", new XAttribute("name", "psk:Copies"),
					Option("ValueSelected", Value("integer", copies.ToString())));
			}
		}

		//	psf:Feature : Page Width In Microns
		private XElement PageWidthMicronsFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:PageWidthMicrons"),
					Option("ValueSelected", Value("integer", fitToWidthMicrons.ToString())));
			}
		}

		//	psf:Feature : Page Length In Microns
		private XElement PageLengthMicronsFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:PageLengthMicrons"),
					Option("ValueSelected", Value("integer", fitToLengthMicrons.ToString())));
			}
		}

		//	psf:Feature : Scaling - No Scale
		private XElement NoScalingFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:Scaling"),
					Option("NoScale"));
			}
		}

		//	psf:Feature : Scaling - Scaling to Size
		private XElement ScalingToSizeFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:Scaling"),
					Option("ScalingToSize"));
			}
		}

		//	psf:Feature : Margins
		private XElement MarginsFeature
		{
			get
			{
				return new XElement(psf + "Feature", new XAttribute("name", "psk:MarginsMode"),
					Option("AddToPageContents"));
			}
		}

		//	psf:Option
		private XElement Option(string optionName, XElement value = null)
		{
			// Without a value the option is empty, as for NoScale or a quality name.
			if (value != null)
			{
				return new XElement(psf + "Option", new XAttribute("name", "psk:" + optionName), value);
			}
			else
			{
				return new XElement(psf + "Option", new XAttribute("name", "psk:" + optionName));
			}
		}

		//	psf:Value
		private XElement Value(string valueType, string value)
		{
			// The xsd prefix in the type text relies on the xsd namespace declared on the root.
			return new XElement(psf + "Value", new XAttribute(xsi + "type", "xsd:" + valueType), value);
		}
	}
}
