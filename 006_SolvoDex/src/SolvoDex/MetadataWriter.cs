/*
 * Writes a drawing's block references, texts, attributes and thumbnail path as an indented XML
 * file. Open creates the file and starts the Drawing root element. The element methods then write,
 * in call order, inside whatever element is open, and Close ends the document. Until Open runs,
 * m_writer is null and every other method throws.
 */
using System;
using System.Xml;
using System.Globalization;

namespace SolvoDex
{
    public class MetadataWriter
    {
        private XmlWriter m_writer;

        /// <summary>
        /// Replaces any existing file at outFilename; the Drawing element stays open until Close.
        /// </summary>
        public void Open(string dwgFilename, string outFilename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            m_writer = XmlWriter.Create(outFilename, settings);
            m_writer.WriteStartElement("Drawing");
            m_writer.WriteAttributeString("Filename", dwgFilename);
        }

        public void Close()
        {
            // WriteEndDocument closes every element still open, including an unmatched
            // BlockReference and the Drawing root, before the file is closed.
            m_writer.WriteEndDocument();
            m_writer.Close();
        }

        /// <summary>
        /// Leaves BlockReference open, so the following InsertionPoint and AttributeRef calls nest
        /// inside it until CloseBlockReference.
        /// </summary>
        public void StartBlockReference(string name, string layer)
        {
            m_writer.WriteStartElement("BlockReference");
            m_writer.WriteAttributeString("Name", name);
            m_writer.WriteAttributeString("Layer", layer);
        }

        public void CloseBlockReference()
        {
            // Ends whichever element is innermost, so each call must pair with a
            // StartBlockReference.
            m_writer.WriteEndElement();
        }

        public void Text(string layer, string value)
        {
            // WriteValue escapes the text. For example, Text("A-ANNO", "a<b") gives <Text
            // Layer="A-ANNO">a&lt;b</Text>.
            m_writer.WriteStartElement("Text");
            m_writer.WriteAttributeString("Layer", layer);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void MText(string layer, string value)
        {
            m_writer.WriteStartElement("MText");
            m_writer.WriteAttributeString("Layer", layer);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// Numbers use the invariant culture's format, so the decimal separator is the same on
        /// every machine.
        /// </summary>
        public void InsertionPoint(double x, double y, double z)
        {
            m_writer.WriteStartElement("InsertionPoint");
            // Each coordinate becomes its own attribute on an empty InsertionPoint element that is
            // closed right away.
            m_writer.WriteAttributeString("X", x.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("Y", y.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("Z", z.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteEndElement();
        }

        public void AttributeRef(string tag, string value)
        {
            m_writer.WriteStartElement("Attribute");
            m_writer.WriteAttributeString("TagString", tag);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void AttributeDef(string tag, string value)
        {
            m_writer.WriteStartElement("AttributeDef");
            m_writer.WriteAttributeString("TagString", tag);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void ThumbnailFile(string filename)
        {
            m_writer.WriteStartElement("Thumbnail");
            m_writer.WriteAttributeString("path", filename);
            m_writer.WriteEndElement();
        }
    }
}
