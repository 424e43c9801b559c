/*
 * Carries a Location dependency property, defaulting to (0,0); a change marks the parent's
 * arrangement as invalid, so the pad is placed again.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// Content that OverlayContainerAdorner places at Location over the adorned element.
    /// </summary>
    public class FloatingPad : ContentControl
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register("Location", typeof(Point), typeof(FloatingPad),
                    new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public Point Location
        {
            get { return (Point)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }
    }
}
