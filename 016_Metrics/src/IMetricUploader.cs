using System;

namespace Metrics
{
    public interface IMetricUploader
    {
        /// <summary>
        /// Raised once for every metric, whether it was sent or not.
        /// </summary>
        event EventHandler<MetricSentEventArgs> MetricSent;

        void Upload();

        void CancelUpload();
    }
}
