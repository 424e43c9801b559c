using System;
using Metrics;

namespace EldaRel
{
    /// <summary>
    /// Adapter from the Metrics library to Proxy log capabilities
    /// </summary>
    public class MetricLogReceptor : ILog
    {
        /// <summary>
        /// Declared for the interface but never raised here.
        /// </summary>
        public event EventHandler<MessageAddedEventArgs> MessageAdded;

        public void Write(string msg)
        {
            ProxyLogs.LogMessage("Metrics Uploader", msg);
        }

        public void WriteLine(string msg)
        {
            ProxyLogs.LogMessage("Metrics Uploader", msg);
        }
    }
}
