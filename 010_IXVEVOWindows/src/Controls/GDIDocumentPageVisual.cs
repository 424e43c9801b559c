using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// A page whose content is drawn with GDI+: Render draws the page's bounds into a bitmap at the
    /// page's DPI (96 when it has none) and shows that bitmap.
    /// </summary>
    abstract class GDIDocumentPageVisual : DocumentPageVisual
    {
        protected GDIDocumentPageVisual(Rect box, Rect crop, Rect bounds, Size dpi, Drawing foreground, ImageDrawing background)
            : base(box, crop, bounds, dpi, foreground, background)
        {
        }

        /// <summary>
        /// Draws the page region source, given in page units, into context, whose bitmap covers
        /// the pixels target. Returns false when there is nothing to show.
        /// </summary>
        protected abstract bool RenderRegionCore(System.Drawing.Graphics context, Rect source, Int32Rect target);

        /// <summary>
        /// May run on a worker thread.
        /// </summary>
        public void Render()
        {
            double dpiX = Dpi.Width > 0 ? Dpi.Width : 96.0;
            double dpiY = Dpi.Height > 0 ? Dpi.Height : 96.0;
            var target = new Int32Rect(0, 0,
                                       (int)Math.Ceiling(Bounds.Width * dpiX / 96.0),
                                       (int)Math.Ceiling(Bounds.Height * dpiY / 96.0));
            BitmapSource image;
            using (var bitmap = new System.Drawing.Bitmap(target.Width, target.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // Page units are 1/96 inch, so they are scaled to the bitmap's pixels.
                    graphics.ScaleTransform((float)(dpiX / 96.0), (float)(dpiY / 96.0));
                    graphics.TranslateTransform((float)-Bounds.X, (float)-Bounds.Y);
                    if (!RenderRegionCore(graphics, Bounds, target))
                    {
                        return;
                    }
                }

                var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, target.Width, target.Height),
                                           ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                try
                {
                    image = BitmapSource.Create(target.Width, target.Height, dpiX, dpiY, PixelFormats.Pbgra32, null,
                                                data.Scan0, data.Stride * target.Height, data.Stride);
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
            }

            SetRenderedForeground(new ImageDrawing(image, Bounds));
        }
    }
}
