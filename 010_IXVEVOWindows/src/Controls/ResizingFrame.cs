/*
 * A templated control that lets the user move and resize an inner rectangle within an outer
 * rectangle by dragging nine thumbs. OuterBox, InnerBox and MinSize are logical values, and
 * LogicalTransform mirrors them into scaled copies whenever any of them changes. The drag handlers
 * work only on the scaled copies, clamping against ScaledOuterBox and ScaledMinSize.
 * UpdateScaledBox then writes the scaled result and converts it back into InnerBox. It sets the
 * supress flag during that write so the change handlers do not recompute what was just set.
 * Coercion keeps InnerBox at least MinSize and clipped to OuterBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ResizingFrame.xaml
    /// </summary>
    public partial class ResizingFrame : UserControl
    {
        /// <summary>
        /// Points the default style key at this type so the theme style keyed by ResizingFrame
        /// applies.
        /// </summary>
        static ResizingFrame()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizingFrame),
                    new FrameworkPropertyMetadata(typeof(ResizingFrame)));
        }

        public ResizingFrame()
        {
            InitializeComponent();
            // With supress false, the property change handlers keep the scaled copies in step with
            // the logical values.
            supress = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The centre thumb moves the whole box, and the eight edge and corner thumbs resize
            // it.
            AttachDragDelta("PART_CenterCenterThumb", OnCenterCenterDragDelta);

            AttachDragDelta("PART_LeftTopThumb", OnLeftTopDragDelta);
            AttachDragDelta("PART_CenterTopThumb", OnCenterTopDragDelta);
            AttachDragDelta("PART_RightTopThumb", OnRightTopDragDelta);

            AttachDragDelta("PART_LeftCenterThumb", OnLeftCenterDragDelta);
            AttachDragDelta("PART_RightCenterThumb", OnRightCenterDragDelta);

            AttachDragDelta("PART_LeftBottomThumb", OnLeftBottomDragDelta);
            AttachDragDelta("PART_CenterBottomThumb", OnCenterBottomDragDelta);
            AttachDragDelta("PART_RightBottomThumb", OnRightBottomDragDelta);
        }

        /// <summary>
        /// Looks the part up in the current template; when it is missing or not a Thumb, nothing is
        /// attached and null is returned.
        /// </summary>
        private Thumb AttachDragDelta(string name, DragDeltaEventHandler handler)
        {
            Thumb thumb = this.Template.FindName(name, this) as Thumb;
            if(thumb != null)
            {
                thumb.DragDelta += handler;
            }
            return thumb;
        }
        public Size MinSize
        {
            get { return (Size)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        /// <summary>
        /// Defaults to 1x1; changing it recomputes ScaledMinSize.
        /// </summary>
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(Size), typeof(ResizingFrame),
                new UIPropertyMetadata(new Size(1, 1), OnMinSizeChanged
                ) 
            );

        private static void OnMinSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizingFrame frame = (ResizingFrame)d;
            if (frame.supress)return;
            // Transforming a rectangle at the origin yields the scaled size; for example, a 10x10
            // minimum under a scale of 2 becomes 20x20.
            frame.ScaledMinSize = frame.LogicalTransform.TransformBounds(new Rect((Size)e.NewValue)).Size;

        }
        
        public Rect OuterBox
        {
            get { return (Rect)GetValue(OuterBoxProperty); }
            set { SetValue(OuterBoxProperty, value); }
        }

        public static readonly DependencyProperty OuterBoxProperty =
            DependencyProperty.Register("OuterBox", typeof(Rect), typeof(ResizingFrame),
                    new PropertyMetadata(OnOuterBoxChanged)
                    );

        private static void OnOuterBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizingFrame frame = (ResizingFrame)d;
            if (frame.supress)return;
            frame.ScaledOuterBox = frame.LogicalTransform.TransformBounds((Rect)e.NewValue);
        }
        

        public Rect InnerBox
        {
            get { return (Rect)GetValue(InnerBoxProperty); }
            set { SetValue(InnerBoxProperty, value); }
        }

        public static readonly DependencyProperty InnerBoxProperty =
            DependencyProperty.Register("InnerBox", typeof(Rect), typeof(ResizingFrame),
                    new PropertyMetadata(new Rect(),
                        OnInnerBoxChanged,
                        CoerceInnerBoxProperty
                    )

            );

        private static void OnInnerBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizingFrame frame = (ResizingFrame)d;
            Rect value = (Rect)e.NewValue;
            // IsEmpty is updated before the supress check so it also follows values written by a
            // drag.
            frame.IsEmpty = value.IsEmpty || value.Height == 0 || value.Width == 0;
            if (frame.supress)return;
            frame.ScaledInnerBox = frame.LogicalTransform.TransformBounds(value);
        }

        /// <summary>
        /// Only a non-empty box with positive width and height is adjusted; others pass through
        /// unchanged. It is first grown to MinSize and then intersected with OuterBox, so it can
        /// still end up smaller than MinSize. For example, inner (95,0,5,5) with a 10x10 minimum
        /// and outer (0,0,100,100) grows to (95,0,10,10) and is clipped to (95,0,5,10).
        /// </summary>
        private static object CoerceInnerBoxProperty(DependencyObject d, object value)
        {
            Rect outer = (Rect)d.GetValue(OuterBoxProperty);
            Rect inner = (Rect)value;
            Size min = (Size)d.GetValue(MinSizeProperty);
            if (!inner.IsEmpty
             && inner.Width > 0
             && inner.Height > 0)
            {
                if (inner.Width < min.Width) inner.Width = min.Width;
                if (inner.Height < min.Height) inner.Height = min.Height;

                inner.Intersect(outer);
            }

            return inner;
        }
        
        public Rect ScaledOuterBox
        {
            get { return (Rect)GetValue(ScaledOuterBoxProperty); }
            private set { SetValue(ScaledOuterBoxPropertyKey, value); }
        }

        /// <summary>
        /// A change invalidates both measure and render.
        /// </summary>
        public static readonly DependencyPropertyKey ScaledOuterBoxPropertyKey =
            DependencyProperty.RegisterReadOnly("ScaledOuterBox", typeof(Rect), typeof(ResizingFrame),
                    new FrameworkPropertyMetadata(new Rect(), FrameworkPropertyMetadataOptions.AffectsMeasure
                                | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ScaledOuterBoxProperty = ScaledOuterBoxPropertyKey.DependencyProperty;

        

        public Rect ScaledInnerBox
        {
            get { return (Rect)GetValue(ScaledInnerBoxProperty); }
            private set { SetValue(ScaledInnerBoxPropertyKey, value); }
        }

        /// <summary>
        /// A change invalidates render only.
        /// </summary>
        public static readonly DependencyPropertyKey ScaledInnerBoxPropertyKey =
            DependencyProperty.RegisterReadOnly("ScaledInnerBox", typeof(Rect), typeof(ResizingFrame),
                new FrameworkPropertyMetadata(new Rect(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ScaledInnerBoxProperty = ScaledInnerBoxPropertyKey.DependencyProperty;

        

        public Transform LogicalTransform
        {
            get { return (Transform)GetValue(LogicalTransformProperty); }
            set { SetValue(LogicalTransformProperty, value); }
        }

        /// <summary>
        /// Defaults to the identity transform; a change rebuilds all three scaled values.
        /// </summary>
        public static readonly DependencyProperty LogicalTransformProperty =
            DependencyProperty.Register("LogicalTransform", typeof(Transform), typeof(ResizingFrame),
                    new PropertyMetadata(Transform.Identity, OnLogicalTransformChanged)
            );

        /// <summary>
        /// MinSize in scaled units, used as the lower size bound by every resize handler; it stays
        /// at zero size until MinSize or LogicalTransform changes.
        /// </summary>
        private Size ScaledMinSize;

        /// <summary>
        /// True only while UpdateScaledBox writes InnerBox, so OnInnerBoxChanged does not overwrite
        /// the ScaledInnerBox just set.
        /// </summary>
        private bool supress;

        private static void OnLogicalTransformChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizingFrame frame = (ResizingFrame)d;
            if (frame.supress)return;
            Transform value = (Transform)e.NewValue; 
            frame.ScaledInnerBox = value.TransformBounds(frame.InnerBox);
            frame.ScaledOuterBox = value.TransformBounds(frame.OuterBox);
            // Inside the callback the property already holds the new value, so reading
            // LogicalTransform here matches the value used above.
            frame.ScaledMinSize = frame.LogicalTransform.TransformBounds(new Rect(frame.MinSize)).Size;
        }

        public DoubleCollection BorderDashArray
        {
            get { return (DoubleCollection)GetValue(BorderDashArrayProperty); }
            set { SetValue(BorderDashArrayProperty, value); }
        }

        public static readonly DependencyProperty BorderDashArrayProperty =
            DependencyProperty.Register("BorderDashArray", typeof(DoubleCollection), typeof(ResizingFrame));

        

        private static readonly DependencyPropertyKey IsEmptyPropertyKey =
            DependencyProperty.RegisterReadOnly("IsEmpty", typeof(bool), typeof(ResizingFrame),
                    new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsEmptyProperty = IsEmptyPropertyKey.DependencyProperty;

        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            private set { SetValue(IsEmptyPropertyKey, value); }
        }

        /// <summary>
        /// Clamps value to the range from min to max; min wins when value is below it even if min
        /// exceeds max. For example, value 4 with min 5 and max 3 gives 5, and value 6 gives 3.
        /// </summary>
        double ApplyConstraint(double value, double min, double max)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            else
                return value;	// Also handles NaN because comparisons dealing with NaN are always false.
        }

        /// <summary>
        /// Sets the scaled box first, then the logical box through the inverse transform. Because
        /// the handler is suppressed, ScaledInnerBox keeps this value even if coercion adjusts
        /// InnerBox.
        /// </summary>
        private void UpdateScaledBox(Rect inner)
        {
            supress = true;
            ScaledInnerBox = inner;
            InnerBox = LogicalTransform.Inverse.TransformBounds(inner);
            supress = false;
        }

        /// <summary>
        /// Sizes to the logical OuterBox; only Rect.Empty falls back to the constraint, and a
        /// zero-size box is returned as is.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Rect outerBox = OuterBox;
            if (!outerBox.IsEmpty)
            {
                return OuterBox.Size;
            }
            return constraint;
        }

        void OnCenterCenterDragDelta(object sender, DragDeltaEventArgs e)
        {
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            // Each offset is limited so no edge leaves the outer box; with inner.Left 10 and
            // outer.Left 0, a drag of -25 is clamped to -10.
            inner.Offset(ApplyConstraint(e.HorizontalChange, outer.Left - inner.Left, outer.Right - inner.Right),
                  ApplyConstraint(e.VerticalChange, outer.Top - inner.Top, outer.Bottom - inner.Bottom));
            UpdateScaledBox(inner); 
        }

        /// <summary>
        /// The right and bottom edges stay fixed. With inner spanning 10 to 50 and a minimum width
        /// of 20, dragging by +35 asks for left 45, which is clamped to 30 for a width of 20.
        /// </summary>
        void OnLeftTopDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double left = ApplyConstraint(inner.Left + e.HorizontalChange,
                                          outer.Left,
                                          inner.Right - min.Width);
            double top = ApplyConstraint(inner.Top + e.VerticalChange,
                                         outer.Top,
                                         inner.Bottom - min.Height);
            UpdateScaledBox(new Rect(left, top, inner.Right - left, inner.Bottom - top));
        }

        /// <summary>
        /// Only the top edge moves, between outer.Top and the bottom less the minimum height.
        /// </summary>
        void OnCenterTopDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double top = ApplyConstraint(inner.Top + e.VerticalChange,
                                         outer.Top,
                                         inner.Bottom - min.Height);
            UpdateScaledBox(new Rect(inner.Left, top, inner.Width, inner.Bottom - top));
        }

        /// <summary>
        /// The right edge moves between left plus minimum width and outer.Right; the top is limited
        /// as in the top handlers.
        /// </summary>
        void OnRightTopDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double right = ApplyConstraint(inner.Right + e.HorizontalChange,
                                           inner.Left + min.Width, 
                                           outer.Right);
            double top = ApplyConstraint(inner.Top + e.VerticalChange,
                                         outer.Top,
                                         inner.Bottom - min.Height);
            UpdateScaledBox(new Rect(inner.Left, top, right - inner.Left, inner.Bottom - top));

        }

        /// <summary>
        /// Only the left edge moves; right, top and height are kept.
        /// </summary>
        void OnLeftCenterDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double left = ApplyConstraint(inner.Left + e.HorizontalChange,
                                          outer.Left,
                                          inner.Right - min.Width);
            UpdateScaledBox(new Rect(left, inner.Top, inner.Right - left, inner.Height));
        }

        /// <summary>
        /// Only the right edge moves; the left edge and height are kept.
        /// </summary>
        void OnRightCenterDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double right = ApplyConstraint(inner.Right + e.HorizontalChange,
                                           inner.Left + min.Width, 
                                           outer.Right);
            UpdateScaledBox(new Rect(inner.Left, inner.Top, right - inner.Left, inner.Height));

        }

        /// <summary>
        /// The right and top edges stay fixed; the bottom moves between top plus minimum height and
        /// outer.Bottom.
        /// </summary>
        void OnLeftBottomDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double left = ApplyConstraint(inner.Left + e.HorizontalChange,
                                          outer.Left,
                                          inner.Right - min.Width);
            double bottom = ApplyConstraint(inner.Bottom + e.VerticalChange,
                                            inner.Top + min.Height,
                                            outer.Bottom);
            UpdateScaledBox(new Rect(left, inner.Top, inner.Right - left, bottom - inner.Top));
        }

        /// <summary>
        /// With top 20, a minimum height of 10 and outer.Bottom 100, the bottom can range from 30
        /// to 100.
        /// </summary>
        void OnCenterBottomDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double bottom = ApplyConstraint(inner.Bottom + e.VerticalChange,
                                            inner.Top + min.Height, 
                                            outer.Bottom);
            UpdateScaledBox(new Rect(inner.Left, inner.Top, inner.Width, bottom - inner.Top));
        }

        /// <summary>
        /// Only the left and top edges stay fixed; both the right and bottom edges follow the drag
        /// within their limits.
        /// </summary>
        void OnRightBottomDragDelta(object sender, DragDeltaEventArgs e)
        {
            Size min = ScaledMinSize;
            Rect outer = ScaledOuterBox;
            Rect inner = ScaledInnerBox;
            double right = ApplyConstraint(inner.Right + e.HorizontalChange,
                                           inner.Left + min.Width, 
                                           outer.Right);
            double bottom = ApplyConstraint(inner.Bottom + e.VerticalChange,
                                            inner.Top + min.Height,
                                            outer.Bottom);
            UpdateScaledBox(new Rect(inner.Left, inner.Top, right - inner.Left, bottom - inner.Top));

        }
    }
}
