using System;
using System.IO;
using System.Xml;

namespace SolvoDex.Utils
{
    /// <summary>
    /// The application's fixed configuration: Config.xml beside the program, read once. Values
    /// are found by their XPath, such as /Config/Values/AppPrettyName or
    /// /Config/Features/FilePreview/Supported.
    /// </summary>
    public class ConfigMgr
    {
        public const string ConfigFile = "Config.xml";

        private static ConfigMgr m_instance;
        private readonly XmlDocument m_config = new XmlDocument();

        private ConfigMgr(string fileName)
        {
            m_config.Load(fileName);
        }

        public static ConfigMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ConfigMgr(Path.Combine(Path.GetDirectoryName(typeof(ConfigMgr).Assembly.Location), ConfigFile));
                }
                return m_instance;
            }
        }

        /// <summary>
        /// The text of the node; an empty string when the configuration has no such node.
        /// </summary>
        public string ReadString(string xpath)
        {
            XmlNode node = m_config.SelectSingleNode(xpath);
            return node == null ? string.Empty : node.InnerText.Trim();
        }

        /// <summary>
        /// True only for a node that holds "true" (in any case); a missing node is false.
        /// </summary>
        public bool ReadBool(string xpath)
        {
            bool value;
            return bool.TryParse(ReadString(xpath), out value) && value;
        }
    }
}
