/*
 * Builds a one-page fixed document from a bitmap stream, with an optional second stream decoded
 * eagerly as a preview. Decoder creation never throws: a failed decode gives null, so the
 * constructors fall back to the preview or to an empty placeholder page. When the uint-page
 * constructor finds the frame needs scaling below 1, it shows the preview first and queues
 * DelayedBitmapRender on the thread pool. That method scales and freezes the full frame, then
 * swaps it in on the visual's dispatcher and marks the page Open.
 */
namespace IXVEVO.Windows.Documents
{
    using System;
    using System.Data;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using IXVEVO.Windows.Controls;

    internal class BitmapDocument : FixedDocument
    {
        /// <summary>
        /// Bundles the arguments for the thread-pool work item, which accepts a single state
        /// object; an empty region means replace the background image rather than set a foreground
        /// drawing.
        /// </summary>
        internal class DelayedBitmapRenderContext
        {
            public DocumentPageVisual visual;
            public BitmapSource source;
            public Rect region;
            public double scale;
        }

        public BitmapDocument(Stream main, int page, Size size, Stream fast, Rect crop)
        {
            var mainDecoder = CreateBitmapDecoderSafe(main, BitmapCreateOptions.None, BitmapCacheOption.None);
            // OnLoad decodes the whole preview at creation, while the main decoder uses None.
            var fastDecoder = CreateBitmapDecoderSafe(fast, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

            Rect rect = new Rect(size);
            // An empty crop, or one with zero width or height, falls back to the full page
            // rectangle.
            if (crop.IsEmpty || crop.Width == 0 || crop.Height == 0)
            {
                crop = rect;
            }

            var visual = new BitmapDocumentPageVisual(
                rect,
                crop,
                rect,
                rect,
                (mainDecoder != null) ? mainDecoder.Frames[page] : null,
                (fastDecoder != null) ? fastDecoder.Frames[0] : null);
            visual.Render();
            IAddChild content = this;
            content.AddChild(visual.PageContent);
        }

        public BitmapDocument(Stream main, uint page, Size size, Stream fast, Rect crop)
        {
            var mainDecoder = CreateBitmapDecoderSafe(main, BitmapCreateOptions.None, BitmapCacheOption.None);
            var fastDecoder = CreateBitmapDecoderSafe(fast, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

            // If the main stream fails to decode, the preview becomes the main source and is
            // cleared as a preview, so it is not used twice.
            if (mainDecoder == null)
            {
                mainDecoder = fastDecoder;
                fastDecoder = null;
            }

            if (mainDecoder == null)
            {
                Rect emptyRect = new Rect(size);
                if (crop.IsEmpty || crop.Width == 0 || crop.Height == 0)
                {
                    crop = emptyRect;
                }

                var placeholder = new BitmapDocumentPageVisual(emptyRect, crop, emptyRect, emptyRect, null, null);
                placeholder.Render();
                IAddChild emptyContent = this;
                emptyContent.AddChild(placeholder.PageContent);
                return;
            }

            var frame = mainDecoder.Frames[(int)page];
            // At 96 or 72 DPI the caller's size defines the page; otherwise the frame's own DIP
            // size is used, e.g. 3000 pixels at 300 DPI gives a width of 960.
            Rect rect = ((frame.DpiX == 96 && frame.DpiY == 96) || (frame.DpiX == 72 && frame.DpiY == 72))
                ? new Rect(size)
                : new Rect(0, 0, frame.Width, frame.Height);
            
            if (crop.IsEmpty || crop.Width == 0 || crop.Height == 0)
            {
                crop = rect;
            }

            const int MAX_TEXTURE_WIDTH = 65536;
            const int MAX_TEXTURE_SIZE = 4096;
            // The first term uses integer division. For 8000x6000 pixels: 65536/8000 = 8,
            // 4096/sqrt(48,000,000) ≈ 0.59, so scale ≈ 0.59 and rendering is delayed. For
            // 2000x1500: 32 and ≈ 2.36, so scale ≈ 2.36 and the frame is used directly.
            double scale = Math.Min(MAX_TEXTURE_WIDTH / Math.Max(frame.PixelHeight, frame.PixelWidth), MAX_TEXTURE_SIZE / Math.Sqrt(frame.PixelHeight * frame.PixelWidth));
            bool delayed = (scale < 1.0);
            // While delayed, the background starts as the preview frame, or null when there is no
            // preview.
            BitmapSource src = (!delayed) ? frame : ((fastDecoder != null) ? fastDecoder.Frames[0] : null);
            ImageDrawing background = new ImageDrawing(src, rect);
            var visual = new DocumentPageVisual(rect, crop, rect, new Size(frame.DpiX, frame.DpiY), null, background);
            visual.OnRenderStateChanged((delayed) ? ConnectionState.Fetching : ConnectionState.Open);

            if (delayed)
            {
                // Rect.Empty as the region makes the worker replace the background image rather
                // than add a foreground.
                ThreadPool.QueueUserWorkItem(DelayedBitmapRender, new DelayedBitmapRenderContext()
                {
                    visual = visual,
                    source = frame,
                    region = Rect.Empty,
                    scale = scale
                });
            }

            IAddChild content = this;
            content.AddChild(visual.PageContent);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The frozen bitmap can then be handed to the visual's
        /// dispatcher thread, and Invoke blocks this worker until the UI update and the switch to
        /// Open have run.
        /// </summary>
        internal static void DelayedBitmapRender(object ctx)
        {
            DelayedBitmapRenderContext drc = (DelayedBitmapRenderContext)ctx;
            var foreground = new CachedBitmap(
                        new TransformedBitmap(
                            drc.source,
                            new ScaleTransform(drc.scale, drc.scale)),
                        BitmapCreateOptions.None,
                        BitmapCacheOption.OnLoad);
            foreground.Freeze();

            drc.visual.Dispatcher.Invoke(new Action<DocumentPageVisual, BitmapSource, Rect>(delegate(DocumentPageVisual visual, BitmapSource source, Rect region)
            {
                if (region.IsEmpty)
                {
                    visual.Background.ImageSource = source;
                }
                else
                {
                    visual.Foreground = new ImageDrawing(source, region);
                }

                visual.OnRenderStateChanged(ConnectionState.Open);
            }), drc.visual, foreground, drc.region);
        }

        /// <summary>
        /// Returns null for a null stream and swallows any exception from decoder creation, so
        /// callers test for null instead of catching.
        /// </summary>
        internal static BitmapDecoder CreateBitmapDecoderSafe(Stream stream, BitmapCreateOptions create, BitmapCacheOption cache)
        {
            BitmapDecoder decoder = null;
            try
            {
                if (stream != null)
                {
                    decoder = BitmapDecoder.Create(stream, create, cache);
                }
            }
            catch (Exception)
            {
            }

            return decoder;
        }
    }
}
