/*
 * Checks that MetricsUploader reports a metric with no stream as unsent, and that cancelling
 * during a send lets that send finish but stops the queue before the next metric, whose stream
 * ends up closed. SlowDestination blocks inside Send so the test can cancel at a known moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Metrics;
using Xunit;

public class Part016Tests
{
    class SlowDestination : IMetricDestination
    {
        /// <summary>
        /// Sending is set on entry to Send and Release is waited on, so the test knows a send has
        /// started and decides when it returns.
        /// </summary>
        public readonly ManualResetEvent Sending = new ManualResetEvent(false);
        public readonly ManualResetEvent Release = new ManualResetEvent(false);

        public bool Send(string fileName, Stream metric)
        {
            Sending.Set();
            Release.WaitOne();
            return true;
        }
    }

    static MetricsUploader.MetricInfo Metric(string name, Stream stream)
    {
        return new MetricsUploader.MetricInfo { FileName = name, Stream = stream, CreationTime = DateTime.Now };
    }

    [Fact]
    public void MetricsUploader_ReportsUnopenedMetricsUnsent_CancelStopsAfterTheCurrentOne()
    {
        var later = new MemoryStream(Encoding.UTF8.GetBytes("<b/>"));
        var destination = new SlowDestination();
        var uploader = new MetricsUploader(destination, new[] { Metric("missing.xml", null), Metric("a.xml", new MemoryStream()), Metric("b.xml", later) });
        var sent = new List<string>();
        var done = new ManualResetEvent(false);
        uploader.MetricSent += (s, e) => { sent.Add(e.FileName + " " + e.SentSuccesfully); if (e.FileName == "a.xml") done.Set(); };

        uploader.Upload();
        Assert.True(destination.Sending.WaitOne(5000));
        // Cancel while a.xml is held inside Send, so the cancel lands mid-upload.
        uploader.CancelUpload();
        destination.Release.Set();
        Assert.True(done.WaitOne(5000));
        // Leaves time for b.xml to be sent, if it wrongly were, before the list is checked.
        Thread.Sleep(200);
        Assert.Equal(new[] { "missing.xml False", "a.xml True" }, sent);
        Assert.False(later.CanRead);
    }
}
