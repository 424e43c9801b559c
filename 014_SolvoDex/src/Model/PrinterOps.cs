/*
 * Models a REST API request as an XML document made of ordered URI tokens, key/value fields and a
 * GET or POST type. RestApiCommandUri appends one token for each call or property set.
 * RestApiCommandFields keeps a session-token flag and a dictionary of custom values.
 * RestApiCommand implements both interfaces by forwarding to one instance of each and serializes
 * them together. A request is built by setting properties and read with ToXML; because tokens
 * accumulate, ResetQuery has to run before the same object builds another query. For PrinterID
 * "p1", the uri element holds a command element with text printer followed by a printerId element
 * with text p1.
 */
using System;
using System.Collections.Generic;
using AppDataWrapperNS;
using System.IO;

namespace SolvoDex.Model
{
    /// <summary>
    /// Written as an element named by the key, with the value as its text; when the value is null,
    /// no text is written.
    /// </summary>
    public class UriToken
    {
        private readonly string m_key;
        private readonly string m_value;
        public UriToken(string key, string value = null)
        {
            m_key = key;
            m_value = value;
        }

        public void ToXML(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(m_key);
            if (m_value != null)
            {
                xmlWriter.WriteString(m_value);
            }
            xmlWriter.WriteEndElement();
        }
    }

    public class RestApiCommandUri : IRestApiCommandUri
    {
        /// <summary>
        /// Tokens stay in insertion order and are written in that order. Only ResetQuery empties
        /// the list, so setting a property twice writes two elements.
        /// </summary>
        public List<UriToken> m_uriTokens = new List<UriToken>();

        public void UseUserIDToken()
        {
            m_uriTokens.Add(new UriToken("userUUID"));
        }

        public void UseCompletionToken()
        {
            m_uriTokens.Add(new UriToken("completionToken"));
        }

        public string ShareID
        {
            set { m_uriTokens.Add(new UriToken("shareId", value)); }
        }

        /// <summary>
        /// Appends two tokens, command "printer" and then printerId; EventID and FileID follow the
        /// same pattern with their own names.
        /// </summary>
        public string PrinterID
        {
            set
            {
                Command = "printer"; // You should not ask for printerID ...
                m_uriTokens.Add(new UriToken("printerId", value)); 
            }
        }

        public string EventID
        {
            set
            {
                Command = "eventId"; // You should not ask for eventID
                m_uriTokens.Add(new UriToken("eventId", value));
            }
        }

        public string FileID
        {
            set
            {
                Command = "fileId"; // You should not ask for fileID
                m_uriTokens.Add(new UriToken("fileId", value));
            }
        }

        /// <summary>
        /// Write-only like the other URI properties: each assignment appends another command token,
        /// and nothing reads it back.
        /// </summary>
        public string Command
        {
            set { m_uriTokens.Add(new UriToken("command", value)); }
        }

        public void WriteURIElement(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("uri");
            foreach (UriToken token in m_uriTokens)
            {
                token.ToXML(xmlWriter);
            }
            xmlWriter.WriteEndElement();
        }
    }

    public class RestApiCommandFields : IRestApiCommandFields
    {
        /// <summary>
        /// Holds at most one value per key because SetKeyValue removes any existing entry first;
        /// entries are written as custom elements in the dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, string> m_customKeyValue = new Dictionary<string, string>();

        public bool UseSessionToken { get; set; }

        /// <summary>
        /// Stored under the key "jobId", not "fileId", so it overwrites any jobId given through
        /// SetKeyValue and is read back with GetValue("jobId").
        /// </summary>
        public string FieldsFileID
        {
            set
            {
                SetKeyValue("jobId", value);
            }
        }

        /// <summary>
        /// Removing first turns Add into a replacement; Add alone throws ArgumentException on a
        /// duplicate key.
        /// </summary>
        public void SetKeyValue(string key, string value)
        {
            if (m_customKeyValue.ContainsKey(key))
            {
                m_customKeyValue.Remove(key);
            }
            m_customKeyValue.Add(key, value);
        }

        public string GetValue(string key)
        {
            string value;
            bool found = m_customKeyValue.TryGetValue(key, out value);
            // A missing key and a key stored with an empty value both come back as an empty
            // string.
            return found ? value : string.Empty;
        }

        /// <summary>
        /// Writes the fields element holding an empty sessionToken element only when
        /// UseSessionToken is true, followed by one custom element with key and value attributes
        /// per entry.
        /// </summary>
        public void WriteFieldsElement(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("fields");
            WriteElementIfNeeded(UseSessionToken, "sessionToken", xmlWriter);
            WriteCustomKeyValuesIfAvailable(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        private void WriteCustomKeyValuesIfAvailable(System.Xml.XmlTextWriter xmlWriter)
        {
            foreach (var item in m_customKeyValue)
            {
                xmlWriter.WriteStartElement("custom");
                WriteAttribute("key", item.Key, xmlWriter);
                WriteAttribute("value", item.Value, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }

        private void WriteAttribute(string tag, string value, System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute(tag);
            xmlWriter.WriteString(value);
            xmlWriter.WriteEndAttribute();
        }

        private void WriteElementIfNeeded(bool isNeeded, string tag, System.Xml.XmlTextWriter xmlWriter)
        {
            if (isNeeded)
            {
                xmlWriter.WriteStartElement(tag);
                xmlWriter.WriteEndElement();
            }
        }
    }

    public class RestApiCommand : IRestApiCommandUri, IRestApiCommandFields
    {
        public enum REQUEST_TYPE
        {
            GET,
            POST
        }

        public REQUEST_TYPE Type { get; set; }

        readonly RestApiCommandUri m_restApiCommandURI = new RestApiCommandUri();
        readonly RestApiCommandFields m_restApiCommandFields = new RestApiCommandFields();

        /// <summary>
        /// Public field returned by GetResponse; it starts empty and ResetQuery leaves it
        /// unchanged.
        /// </summary>
        public string m_responseRetrieved = string.Empty;

        /// <summary>
        /// Clears only the URI tokens and custom fields; Type, UseSessionToken and
        /// m_responseRetrieved keep their values into the next query.
        /// </summary>
        public virtual void ResetQuery()
        {
            m_restApiCommandURI.m_uriTokens.Clear();
            m_restApiCommandFields.m_customKeyValue.Clear();
        }
        
        /// <summary>
        /// Emits an XML declaration, then a request element with a type attribute, the uri element
        /// and the fields element. Type is GET unless set, because GET is the enum's first member.
        /// </summary>
        public string ToXML()
        {
            string xmlString = null;

            using (StringWriter sw = new StringWriter())
            {
                System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(sw);
                xmlWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                xmlWriter.WriteStartElement("request");
                WriteAttribute("type", (Type == REQUEST_TYPE.GET)?"GET":"POST", xmlWriter);
                m_restApiCommandURI.WriteURIElement(xmlWriter);
                m_restApiCommandFields.WriteFieldsElement(xmlWriter);
                xmlWriter.WriteEndElement();
                xmlString = sw.ToString();
            }

            return xmlString;
        }

        private void WriteAttribute(string tag, string value, System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartAttribute(tag);
            xmlWriter.WriteString(value);
            xmlWriter.WriteEndAttribute();
        }

        public virtual string GetResponse()
        {
            return m_responseRetrieved;
        }

        public void UseUserIDToken()
        {
            m_restApiCommandURI.UseUserIDToken();
        }

        public void UseCompletionToken()
        {
            m_restApiCommandURI.UseCompletionToken();
        }

        public string ShareID
        {
            set { m_restApiCommandURI.ShareID = value; }
        }

        public string PrinterID
        {
            set { m_restApiCommandURI.PrinterID = value; }
        }

        public string EventID
        {
            set { m_restApiCommandURI.EventID = value; }
        }

        public string FileID
        {
            set { m_restApiCommandURI.FileID = value; }
        }

        public string Command
        {
            set { m_restApiCommandURI.Command = value; }
        }

        public bool UseSessionToken
        {
            get { return m_restApiCommandFields.UseSessionToken; }
            set { m_restApiCommandFields.UseSessionToken = value; }
        }

        public string FieldsFileID
        {
            set { m_restApiCommandFields.FieldsFileID = value; }
        }
        
        public string GetValue(string key)
        {
            return m_restApiCommandFields.GetValue(key);
        }

        public void SetKeyValue(string key, string value)
        {
            m_restApiCommandFields.SetKeyValue(key, value);
        }        
    }
}
