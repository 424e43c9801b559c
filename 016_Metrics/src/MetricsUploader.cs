using System;
using System.ComponentModel;
using System.IO;

namespace Metrics
{
    /// <summary>
    /// Sends a set of metric streams to a destination, one after the other, on a background
    /// worker. Each stream is closed once it has been sent or refused.
    /// </summary>
    public class MetricsUploader : IMetricUploader
    {
        public class MetricInfo
        {
            /// <summary>
            /// Null when the metric file could not be opened; such a metric is not sent.
            /// </summary>
            public Stream Stream { get; set; }

            public string FileName { get; set; }

            public DateTime CreationTime { get; set; }
        }

        private readonly IMetricDestination destination;
        private readonly MetricInfo[] metrics;
        private readonly BackgroundWorker worker;
        private bool cancelRequested;

        public event EventHandler<MetricSentEventArgs> MetricSent;

        public MetricsUploader(IMetricDestination destination, MetricInfo[] metrics)
        {
            this.destination = destination;
            this.metrics = metrics;
            this.worker = new BackgroundWorker();
            this.worker.DoWork += this.UploadDoWork;
        }

        public void Upload()
        {
            this.cancelRequested = false;
            this.worker.RunWorkerAsync();
        }

        /// <summary>
        /// The metric being sent is finished; the ones after it are closed without being sent or
        /// reported.
        /// </summary>
        public void CancelUpload()
        {
            this.cancelRequested = true;
        }

        private void UploadDoWork(object sender, DoWorkEventArgs e)
        {
            foreach (MetricInfo metric in this.metrics)
            {
                if (this.cancelRequested)
                {
                    if (metric.Stream != null)
                    {
                        metric.Stream.Close();
                    }
                    continue;
                }

                bool sent = false;
                if (metric.Stream != null)
                {
                    try
                    {
                        sent = this.destination.Send(metric.FileName, metric.Stream);
                    }
                    catch (Exception)
                    {
                    }
                    metric.Stream.Close();
                }

                EventHandler<MetricSentEventArgs> handler = this.MetricSent;
                if (handler != null)
                {
                    handler(this, new MetricSentEventArgs(metric.FileName, metric.CreationTime, sent));
                }
            }
        }
    }
}
