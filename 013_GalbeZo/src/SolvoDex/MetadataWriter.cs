/*
 * Writes an indented XML description of a drawing to a file through a single XmlWriter. Open must
 * be called first: it creates the file and starts a Drawing root carrying the drawing's file name,
 * and every other method writes an element at the writer's current position. StartBlockReference
 * leaves its element open, so elements written before the matching CloseBlockReference nest inside
 * it. Close ends the document, which also closes any elements still open, and releases the file.
 */
using System;
using System.Xml;
using System.Globalization;

namespace SolvoDex
{
    public class MetadataWriter
    {
        private XmlWriter m_writer;

        public void Open(String dwgFilename, String outFilename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            m_writer = XmlWriter.Create(outFilename, settings);
            m_writer.WriteStartElement("Drawing");
            m_writer.WriteAttributeString("Filename", dwgFilename);
        }

        public void Close()
        {
            m_writer.WriteEndDocument();
            m_writer.Close();
        }

        public void StartBlockReference(String name, String layer)
        {
            m_writer.WriteStartElement("BlockReference");
            m_writer.WriteAttributeString("Name", name);
            m_writer.WriteAttributeString("Layer", layer);
        }

        public void CloseBlockReference()
        {
            m_writer.WriteEndElement();
        }

        public void Text(String layer, String value)
        {
            m_writer.WriteStartElement("Text");
            m_writer.WriteAttributeString("Layer", layer);
            // WriteValue writes the string as escaped element content, so characters such as < or
            // & in drawing text stay valid XML.
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void MText(String layer, String value)
        {
            m_writer.WriteStartElement("MText");
            m_writer.WriteAttributeString("Layer", layer);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void InsertionPoint(double x, double y, double z)
        {
            m_writer.WriteStartElement("InsertionPoint");
            // ToString uses the invariant culture, so the decimal separator in X, Y and Z is the
            // same on every machine.
            m_writer.WriteAttributeString("X", x.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("Y", y.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("Z", z.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteEndElement();
        }

        public void AttributeRef(String tag, String value)
        {
            m_writer.WriteStartElement("Attribute");
            // Block attribute values use the element name Attribute, while AttributeDef below
            // records attribute definitions in the same layout under its own element name.
            m_writer.WriteAttributeString("TagString", tag);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void AttributeDef(String tag, String value)
        {
            m_writer.WriteStartElement("AttributeDef");
            m_writer.WriteAttributeString("TagString", tag);
            m_writer.WriteValue(value);
            m_writer.WriteEndElement();
        }

        public void ThumbnailFile(String filename)
        {
            m_writer.WriteStartElement("Thumbnail");
            m_writer.WriteAttributeString("path", filename);
            m_writer.WriteEndElement();
        }
    }
}
