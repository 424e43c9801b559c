using System;
using System.Globalization;
using System.IO;
using System.Net;
using Metrics;

namespace SolvoDex.Model
{
    /// <summary>
    /// Records the buttons the user clicks, while enabled: one line (time, button) in the file of
    /// the day, in the metrics folder.
    /// </summary>
    public class Metric : IMetric
    {
        private readonly object m_lock = new object();

        public Metric(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; private set; }

        public bool IsEnabled { get; set; }

        public void ButtonClick(string id)
        {
            if (!IsEnabled)
            {
                return;
            }
            lock (m_lock)
            {
                File.AppendAllText(Path.Combine(Folder, DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".txt"),
                                   DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + ";" + id + Environment.NewLine);
            }
        }
    }

    /// <summary>
    /// Sends a metrics file to the metrics address by HTTP POST.
    /// </summary>
    public class HttpMetricDestination : IMetricDestination
    {
        private readonly string m_url;

        public HttpMetricDestination(string url)
        {
            m_url = url;
        }

        public bool Send(string fileName, Stream metric)
        {
            var content = new MemoryStream();
            metric.CopyTo(content);
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/plain";
                client.UploadData(m_url + "?file=" + Uri.EscapeDataString(Path.GetFileName(fileName)), content.ToArray());
            }
            return true;
        }
    }
}
