/*
 * Carries the outcome of sending one metric file: its name, its creation time and whether the send
 * succeeded, all fixed at construction.
 */
using System;

namespace Metrics
{
    public class MetricSentEventArgs : EventArgs
    {
        public MetricSentEventArgs(string fileName, DateTime creationTime, bool sentSuccesfully)
        {
            this.FileName = fileName;
            this.CreationTime = creationTime;
            this.SentSuccesfully = sentSuccesfully;
        }

        public string FileName { get; private set; }

        public DateTime CreationTime { get; private set; }

        public bool SentSuccesfully { get; private set; }
    }
}
