using System;
using System.Globalization;
using System.IO;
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
}
