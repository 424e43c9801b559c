using System.IO;

namespace Metrics
{
    /// <summary>
    /// Where metric files are sent to.
    /// </summary>
    public interface IMetricDestination
    {
        /// <summary>
        /// Sends one metric file; returns true when the destination has taken it.
        /// </summary>
        bool Send(string fileName, Stream metric);
    }
}
