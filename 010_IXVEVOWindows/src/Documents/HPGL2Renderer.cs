/*
 * Supplies the AqJob subclass that HPGL2Document's RasterizeDocumentCore creates and runs with
 * ProcessJob, passing the source path and the cache file path. EnterContext, LeaveContext and
 * RenderParams have empty bodies, so every ref render parameter keeps the value passed in.
 * ProcessSwath and QuerySupport throw NotSupportedException whenever called.
 */
using System;
using System.Windows.Media;
using IXVEVO.Windows.Interop.AqTrenZ;
using System.Windows;
using System.Diagnostics;

namespace IXVEVO.Windows.Documents
{
  class HPGL2Renderer : AqJob
  {
    protected override void EnterContext(ContextLevel level, AqSettings settings)
    {
    }

    protected override void LeaveContext(ContextLevel level, bool abort)
    {
    }

    protected override void ProcessSwath(IntPtr data, PixelFormat pixelFormat, int stride, Int32Rect location, bool last)
    {
      throw new NotSupportedException();
    }

    protected override int QuerySupport(AqPageSettings settings)
    {
      throw new NotSupportedException();
    }

    protected override void RenderParams(ref PixelFormat format,
                                         ref double dpiX,
                                         ref double dpiY,
                                         ref int alignment,
                                         ref int swathHeight,
                                         ref bool mirror,
                                         ref Cropping cropping,
                                         ref Int32Rect region)
    {
    }
    
    [Conditional("DEBUG")]
    void DumpSettings(AqSettings settings)
    {
      foreach (var item in settings)
      {
        var keyValuePair = (System.Collections.DictionaryEntry)item;
      }
    }
  }
}
