/*
 * Builds the page visual for one metafile page. It shows an optional decoded thumbnail at first,
 * then draws from a metafile once Update supplies one. The factory method picks the page box from
 * the requested size, or from the thumbnail when that size is missing. It also defaults the crop
 * to the whole box. Update stores the metafile and calls Render, and the RenderRegionCore override
 * draws regions from the stored metafile.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVEVO.Windows.Controls
{
    class EMFDocumentPageVisual : GDIDocumentPageVisual
    {
        static public EMFDocumentPageVisual CreateEMFDocumentPageVisual(uint page, Size size, Stream thumb, Rect crop)
        {
            Rect outer = new Rect(size);
            BitmapFrame sourcePreview = null;
            if (thumb != null)
            {
                sourcePreview = BitmapDecoder.Create(thumb, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                // A NaN or zero size on either axis falls back to the thumbnail frame size; for
                // example, size (0, 600) with a 200x300 thumbnail gives the box (0, 0, 200, 300).
                // Without a thumbnail the requested size is kept as is.
                if (Double.IsNaN(size.Width) || size.Width == 0 ||
                    Double.IsNaN(size.Height) || size.Height == 0)
                {
                    outer = new Rect(0.0, 0.0, sourcePreview.Width, sourcePreview.Height);
                }
            }

            // An empty or zero-area crop means the whole page box.
            if (crop.IsEmpty || crop.Width == 0 || crop.Height == 0)
                crop = outer;

            return new EMFDocumentPageVisual(page, outer, sourcePreview, crop);
        }

        /// <summary>
        /// The page box is passed as both the first and third base arguments, and the preview is
        /// wrapped in an ImageDrawing spanning that box, or null when there is no thumbnail.
        /// </summary>
        private EMFDocumentPageVisual(uint page, Rect box, BitmapSource preview, Rect crop)
            : base(box, crop, box, new Size(), null,
                  preview != null ? new ImageDrawing(preview, box) : null)
        {
            Index = page;
        }

        protected override bool RenderRegionCore(System.Drawing.Graphics context, Rect source, System.Windows.Int32Rect target)
        {
            System.Drawing.RectangleF t = new System.Drawing.RectangleF(target.X, target.Y,
                                                                        target.Width, target.Height);
            System.Drawing.RectangleF s = new System.Drawing.RectangleF((float)source.X, (float)source.Y,
                                                                        (float)source.Width, (float)source.Height);
            // DrawImage takes the destination rectangle before the source rectangle, so the area t
            // of the metafile is scaled into s, which has just been filled white.
            context.FillRectangle(System.Drawing.Brushes.White, s);
            context.DrawImage(metafile, s, t, System.Drawing.GraphicsUnit.World);
            return true;
        }

        /// <summary>
        /// EMFDocument calls this from a thread-pool thread once per page, after it has selected
        /// that page's frame in the metafile.
        /// </summary>
        public void Update(Metafile emf)
        {
            metafile = emf;
            Render();
        }

        /// <summary>
        /// Null until Update is called.
        /// </summary>
        Metafile metafile;

        public readonly uint Index;
    }
}
