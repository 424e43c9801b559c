/*
 * Uploads locally stored metric XML files on a five-minute timer while the coordinator's CIP flag
 * is on, and clears them out once it is off. The coordinator's CipValueChanged event either starts
 * the timer or cancels the upload in progress. Each tick re-reads the flag through GetCipValue and
 * then either builds a new Metrics.MetricsUploader over the folder's files or deletes the whole
 * folder. Files are removed one by one as the uploader reports them sent or too old.
 */
using System;
using SyveLor;
using System.Timers;
using Metrics;
using System.IO;

namespace EldaRel
{
  public class MetricsUploader
  {
    private ICoordinator m_coordinator;
    /// <summary>
    /// Fires Elapsed every 300,000 ms (5 × 60 × 1000) once started; the constructor does not start
    /// it.
    /// </summary>
    private System.Timers.Timer m_timer;
    /// <summary>
    /// Replaced by a new instance on every tick with CIP enabled, so StopMetricsUpload cancels only
    /// the latest one.
    /// </summary>
    private Metrics.IMetricUploader m_uploader;
    private IMetricDestination m_metricDestination;

    public MetricsUploader(ICoordinator coordinator, IMetricDestination metricDestination)
    {
      m_coordinator = coordinator;
      m_metricDestination = metricDestination;
      m_coordinator.CipValueChanged += new EventHandler<CipValueChangedEventArgs>(m_coordinator_CipValueChanged);

      // 5 minutes
      m_timer = new System.Timers.Timer(5 * 60 * 1000.0);
      m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);

      m_uploader = null;
    }

    /// <summary>
    /// Turning CIP off does not stop the timer here. Only the running upload is cancelled, and the
    /// next tick sees the flag off and deletes the folder.
    /// </summary>
    private void m_coordinator_CipValueChanged(object sender, CipValueChangedEventArgs e)
    {
      if (e.CipValue)
      {
        StartMetricsUploader();
      }
      else
      {
        StopMetricsUpload();
      }
    }

    void m_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (m_coordinator.GetCipValue())
      {
        // CIP is still enabled, check if there is any metric to send
        Metrics.MetricsUploader.MetricInfo[] metricStreams = new Metrics.MetricsUploader.MetricInfo[0];
        DirectoryInfo directory = new DirectoryInfo(GetHPrintMetricsDir());
        if (directory.Exists)
        {
          FileInfo[] files = directory.GetFiles("*.xml");
          metricStreams = new Metrics.MetricsUploader.MetricInfo[files.Length];
          for(int i=0; i<files.Length; i++)
          {
            FileInfo fileInfo = files[i];
            Stream stream = null;
            try
            {
              // A file that cannot be opened still gets an entry, with a null Stream but its name
              // and creation time.
              stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception)
            { }
            
            metricStreams[i] = new Metrics.MetricsUploader.MetricInfo()
            {
              Stream = stream,
              FileName = Path.GetFileName(fileInfo.FullName),
              CreationTime = fileInfo.CreationTime
            };
          }
        }
        // Also runs when the directory is missing, with an empty array.
        m_uploader = new Metrics.MetricsUploader(m_metricDestination, metricStreams);
        m_uploader.MetricSent += new EventHandler<MetricSentEventArgs>(m_uploader_MetricSent);
        m_uploader.Upload();
      }
      else
      {
        // CIP is disabled, so just delete the hprint/metrics folder
        if(DeleteHPrintMetricsDir())
          m_timer.Enabled = false;
      }
    }    

    void m_uploader_MetricSent(object sender, MetricSentEventArgs e)
    {
      // A file is deleted if it was sent, or if it is older than seven days whether sent or not.
      // For example, an unsent file created eight days ago is deleted, while one created six days
      // ago is kept for the next tick.
      if (e.SentSuccesfully || DateTime.Now.Subtract(e.CreationTime) > TimeSpan.FromDays(7.0))
      {
        try
        {
          File.Delete(System.IO.Path.Combine(GetHPrintMetricsDir(), e.FileName));
        }
        catch (Exception ex)
        {
          ProxyLogs.LogMessage("Metrics Uploader", "Error happened deleting a metric file: " + ex.ToString());
        }
      }
    }

    /// <summary>
    /// Builds a fixed path of three nested folders under the roaming application-data folder; both
    /// the upload and the deletion use it.
    /// </summary>
    private string GetHPrintMetricsDir()
    {
      string roamingDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string hpDir = System.IO.Path.Combine(roamingDir, "MellaDor");
      string designJetDir = System.IO.Path.Combine(hpDir, "IXVEVO Designjet Service Driver");
      string metricsDir = System.IO.Path.Combine(designJetDir, "metrics");

      return metricsDir;
    }

    private bool DeleteHPrintMetricsDir()
    {
      bool deleted = false;
      string hprintMetricsDir = GetHPrintMetricsDir(); 
      System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(hprintMetricsDir);
      if (directoryInfo.Exists)
      {
        try
        {
          System.IO.Directory.Delete(hprintMetricsDir, true);
          deleted = true;
        }
        catch (Exception e)
        {
          ProxyLogs.LogMessage("Metrics Uploader", "Error deleting metrics directory: " + e.ToString());
        }
      }

      return deleted;
    }

    public void StartMetricsUploader()
    {
      m_timer.Start();
      // Start already sets Enabled to true, so this line repeats it.
      m_timer.Enabled = true;
    }

    /// <summary>
    /// Stops further ticks and cancels any current upload.
    /// </summary>
    public void CancelMetricsUploader()
    {
        m_timer.Enabled = false;
        StopMetricsUpload();
    }

    public void StopMetricsUpload()
    {
      if (m_uploader != null)
      {
        m_uploader.CancelUpload();
      }
    }
  }
}
