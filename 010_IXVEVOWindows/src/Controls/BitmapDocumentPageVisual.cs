using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// A page whose content is a bitmap: Render shows the bitmap's region over the page's bounds.
    /// Until then, and when there is no bitmap, the preview fills the bounds.
    /// </summary>
    class BitmapDocumentPageVisual : DocumentPageVisual
    {
        /// <summary>
        /// region is the part of source, in the bitmap's own units, that is shown.
        /// </summary>
        public BitmapDocumentPageVisual(Rect box, Rect crop, Rect bounds, Rect region, BitmapSource source, BitmapSource preview)
            : base(box, crop, bounds, source != null ? new Size(source.DpiX, source.DpiY) : new Size(), null,
                  preview != null ? new ImageDrawing(preview, bounds) : null)
        {
            SetBitmapSource(source, region);
        }

        public void SetBitmapSource(BitmapSource source, Rect region)
        {
            source_ = source;
            region_ = region;
        }

        /// <summary>
        /// Runs on the thread that made the bitmap, which may be a worker thread.
        /// </summary>
        public void Render()
        {
            if (source_ == null)
            {
                return;
            }

            var brush = new ImageBrush(source_)
            {
                Viewbox = region_,
                ViewboxUnits = BrushMappingMode.Absolute,
                Stretch = Stretch.Fill
            };
            SetRenderedForeground(new GeometryDrawing(brush, null, new RectangleGeometry(Bounds)));
        }

        BitmapSource source_;
        Rect region_;
    }
}
