/*
 * Shows a plot file as a one-page fixed document. The page first displays a decoded preview image,
 * which is replaced by the rendered raster once background rendering through RasterizedDocument
 * completes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using IXVEVO.Windows.Controls;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Markup;
using System.Windows.Controls;
using IXVEVO.Diagnostics;

namespace IXVEVO.Windows.Documents
{
  class HPGL2Document : RasterizedDocument
  {
    BitmapDocumentPageVisual visual_;
    int page_;

    public HPGL2Document(string path, int page, Size size, Stream thumb, Rect crop)
    {
      var source = BitmapDecoder.Create(thumb, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
      var Size = new Rect(size);
      // An empty or zero-area crop falls back to the full page rectangle.
      if (crop.IsEmpty || crop.Width == 0 || crop.Height == 0)
        crop = Size;
      page_ = page;
      visual_ = new BitmapDocumentPageVisual(Size, crop, Size, Size, null, source != null ? source.Frames[0] : null);
      visual_.OnRenderStateChanged(System.Data.ConnectionState.Executing);
      // Page -1 gives a cache file name with no page suffix; page_ only selects a frame after the
      // render is decoded.
      BeginRasterizeDocument(path, -1, OnEndRasterizeDocument, null);
      ((IAddChild)this).AddChild(visual_.PageContent);
    }

    protected override void RasterizeDocumentCore(string path, string cache, short page)
    {
      new HPGL2Renderer().ProcessJob(path, cache);
    }

    void OnEndRasterizeDocument(IAsyncResult result)
    {
      var decoder = EndRasterizeDocument(result);
      // If rendering failed or produced too few frames, the preview stays in place.
      if (decoder == null || decoder.Frames.Count <= page_)
        return;
      var source = decoder.Frames[page_];
      visual_.SetBitmapSource(source, new Rect(0, 0, source.Width, source.Height));
      visual_.Render();
    }
  }
}
