// Stands in for the native HP-GL/2 rasterizer's job (AqJob, ContextLevel, AqPageSettings), which
// reads a plot file and hands its raster to the job's hooks swath by swath. The rasterizer itself
// is not part of this build: ProcessJob reports that rasterizing is not available, and the file
// preview keeps the job's thumbnail.
using System;
using System.Windows;
using System.Windows.Media;

namespace IXVEVO.Windows.Interop.AqTrenZ
{
    public enum ContextLevel
    {
    }

    public class AqPageSettings
    {
    }

    public abstract class AqJob
    {
        /// <summary>
        /// Rasterizes the plot file at path into the image file cache.
        /// </summary>
        public void ProcessJob(string path, string cache)
        {
            throw new NotSupportedException("HP-GL/2 rasterizing is not available: the native rasterizer is not part of this build.");
        }

        protected abstract void EnterContext(ContextLevel level, AqSettings settings);

        protected abstract void LeaveContext(ContextLevel level, bool abort);

        protected abstract void ProcessSwath(IntPtr data, PixelFormat pixelFormat, int stride, Int32Rect location, bool last);

        protected abstract int QuerySupport(AqPageSettings settings);

        protected abstract void RenderParams(ref PixelFormat format,
                                             ref double dpiX,
                                             ref double dpiY,
                                             ref int alignment,
                                             ref int swathHeight,
                                             ref bool mirror,
                                             ref Cropping cropping,
                                             ref Int32Rect region);
    }
}
