using System;
using System.Data;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// One page of a preview document: a FixedPage the size of the page box, on which this element
    /// draws the background image and then the foreground drawing, both clipped to the crop box.
    /// </summary>
    class DocumentPageVisual : FrameworkElement
    {
        /// <summary>
        /// box is the page, crop the part of it shown, bounds the part that the page's content
        /// covers, and dpi the resolution of that content (empty when it has none of its own).
        /// </summary>
        public DocumentPageVisual(Rect box, Rect crop, Rect bounds, Size dpi, Drawing foreground, ImageDrawing background)
        {
            Box = box;
            Crop = crop;
            Bounds = bounds;
            Dpi = dpi;
            foreground_ = foreground;
            Background = background;

            var page = new FixedPage { Width = box.Width, Height = box.Height, Background = Brushes.White };
            page.Children.Add(this);
            PageContent = new PageContent();
            ((IAddChild)PageContent).AddChild(page);
        }

        public readonly Rect Box;
        public readonly Rect Crop;
        public readonly Rect Bounds;
        public readonly Size Dpi;

        public PageContent PageContent { get; private set; }

        /// <summary>
        /// The image shown until the content is rendered. It is not frozen, so a new ImageSource
        /// shows at once.
        /// </summary>
        public ImageDrawing Background { get; private set; }

        public Drawing Foreground
        {
            get { return foreground_; }
            set
            {
                foreground_ = value;
                InvalidateVisual();
            }
        }

        public bool IsRenderPending { get; private set; }

        /// <summary>
        /// Raised on the page's thread whenever IsRenderPending may have changed.
        /// </summary>
        internal event EventHandler RenderStateChanged;

        /// <summary>
        /// Fetching and Executing mean the content is still being rendered; Open means it is done.
        /// </summary>
        public void OnRenderStateChanged(ConnectionState state)
        {
            IsRenderPending = state == ConnectionState.Fetching || state == ConnectionState.Executing;
            if (RenderStateChanged != null)
            {
                RenderStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows a rendered foreground from any thread. It is frozen so that it can cross to the
        /// page's thread.
        /// </summary>
        protected void SetRenderedForeground(Drawing foreground)
        {
            foreground.Freeze();
            Dispatcher.Invoke(new Action(() =>
            {
                Foreground = foreground;
                OnRenderStateChanged(ConnectionState.Open);
            }));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return Box.Size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.PushClip(new RectangleGeometry(Crop));
            if (Background != null)
            {
                drawingContext.DrawDrawing(Background);
            }
            if (foreground_ != null)
            {
                drawingContext.DrawDrawing(foreground_);
            }
            drawingContext.Pop();
        }

        Drawing foreground_;
    }
}
