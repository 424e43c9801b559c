/*
 * Base for fixed documents whose page image is rendered from a source file into a per-process temp
 * cache. RasterizeDocument reuses an existing cache file or calls the subclass's
 * RasterizeDocumentCore to write one, then opens it as a BitmapDecoder. The Begin/End pair runs
 * that work through AsyncHelper, and the cache folder is deleted when the application exits.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using IXVEVO.Diagnostics;
using System.Diagnostics;
using IXVEVO.Threading;

namespace IXVEVO.Windows.Documents
{
  abstract class RasterizedDocument : FixedDocument
  {
    /// <summary>
    /// Process id 4660 gives the hex suffix 00001234, so processes running at the same time get
    /// separate folders.
    /// </summary>
    static string CachePath = Path.Combine(
                                Path.GetTempPath(),
                                string.Format("HPIP{0:X8}\\rendercache",
                                              Process.GetCurrentProcess().Id));    

    protected abstract void RasterizeDocumentCore(string path, string cache, short page);

    protected BitmapDecoder RasterizeDocument(string path, short page)
    {
      // Locking the shared static string lets only one thread create the folder and register the
      // Exit cleanup.
      lock (CachePath)
      {
        if (!Directory.Exists(CachePath))
        {
          Directory.CreateDirectory(CachePath);
          Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
          {
            Application.Current.Exit += CleanupCache;
          }));
        }
      }
      var md5 = MD5.Create();
      byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(path));
      // The name is the 32 hex digits of the path's MD5, then -XXXX when page >= 0 (page 3 gives
      // -0003), then .tmp, at most 41 characters. It depends on the path alone, so a repeat
      // request for the same path and page reuses the file.
      var sb = new StringBuilder(hash.Length * 2 + 9);
      foreach (var b in hash)
        sb.AppendFormat("{0:X2}", b);
      if (page >= 0)
        sb.AppendFormat("-{0:X4}", page);
      sb.Append(".tmp");
      var cache = Path.Combine(CachePath, sb.ToString());
      {
        try
        {
          if (!File.Exists(cache))
            RasterizeDocumentCore(path, cache, page);
          return BitmapDecoder.Create(File.Open(cache, FileMode.Open, FileAccess.Read, FileShare.Read),
                                   BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreColorProfile,
                                   BitmapCacheOption.None);
        }
        catch (Exception x)
        {
          // A failure deletes any partial cache file, so a later request renders again, and the
          // method returns null.
          if (File.Exists(cache))
            try
            {
              File.Delete(cache);
            }
            catch (Exception y) { }
          return null;
        }
      }
    }

    protected IAsyncResult BeginRasterizeDocument(string path, short page, AsyncCallback asyncCallback, Object asyncState)
    {
      return AsyncHelper.BeginInvoke(new Func<string, short, BitmapDecoder>(RasterizeDocument), asyncCallback, asyncState, path, page);
    }

    protected BitmapDecoder EndRasterizeDocument(IAsyncResult async)
    {
      return (BitmapDecoder)AsyncHelper.EndInvoke(async);
    }

    static void CleanupCache(object sender, ExitEventArgs e)
    {
      try
      {
        Directory.Delete(CachePath, true);
      }
      catch (IOException)
      {
        // On IOException, a garbage collection is forced and the delete is retried once; a second
        // IOException is ignored.
        GC.Collect();
        try
        {
          Directory.Delete(CachePath, true);
        }
        catch (IOException) { }
      }
    }
  }
}
