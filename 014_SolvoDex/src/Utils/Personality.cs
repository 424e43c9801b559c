using System.Xml.XPath;
using System.Xml.Serialization;

namespace SolvoDex.Utils
{
    /// <summary>
    /// Different configurations that can be applied during 
    /// the SolvoDex execution.
    /// <list type="number">
    /// <item>IP</item>
    /// <item>IPPro</item>
    /// <item>SD</item>
    /// </list>
    /// </summary>
    /// <remarks>
    /// These personalities are used to switch between different configurations
    /// at initialization. It is Important to track the index of each personality
    /// to gather only the important information of that personality and use it
    /// later on.
    /// </remarks>
    public enum Personality
    {
        /// <summary>
        /// These members take no explicit values, so IP is 0, IPPro is 1 and SD is 2. The remarks
        /// say the index is tracked, so inserting or reordering members shifts every later index.
        /// </summary>
        IP,
        IPPro,
        SD
    }
}
