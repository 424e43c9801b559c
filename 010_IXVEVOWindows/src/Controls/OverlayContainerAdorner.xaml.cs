/*
 * Lays out child elements placed in an adorner over another element. The children collection makes
 * this adorner their visual parent and ownerElement their logical parent, and the visual-child
 * overrides expose that collection so the children render. In ArrangeOverride each FloatingPad is
 * placed at its Location, moved back inside the arranged area when it would overflow, and the
 * corrected position is written back to Location. Every other child sits at the top-left corner at
 * its desired size.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace IXVEVO.Windows.Controls
{
  /// <summary>
  /// Interaction logic for OverlayContainerAdorner.xaml
  /// </summary>
  public partial class OverlayContainerAdorner : Adorner
  {
    UIElementCollection children;

    public OverlayContainerAdorner(UIElement adornedElement, FrameworkElement ownerElement)
      : base(adornedElement)
    {
      children = new UIElementCollection(this, ownerElement);
    }

    public UIElementCollection Children
    {
      get { return children; }
    }

    /// <summary>
    /// ReadLocalValue returns UnsetValue when nothing was set directly on the element. Mapping that
    /// to null lets the caller cast to a nullable alignment and tell an explicit setting from none.
    /// </summary>
    object GetNullableLocalValue(DependencyObject d, DependencyProperty dp)
    {
      object value = d.ReadLocalValue(dp);
      return value != DependencyProperty.UnsetValue ? value : null;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      foreach (UIElement child in children)
      {
        var fixedChild = child as FloatingPad;
        if (fixedChild != null)
        {
          var location = fixedChild.Location;
          Size desiredSize = fixedChild.DesiredSize;
          var margin = fixedChild.Margin;
          HorizontalAlignment? ha = (HorizontalAlignment?)GetNullableLocalValue(fixedChild, FrameworkElement.HorizontalAlignmentProperty);
          VerticalAlignment? va = (VerticalAlignment?)GetNullableLocalValue(fixedChild, FrameworkElement.VerticalAlignmentProperty);
          // Without an explicit alignment, one is inferred. Too wide for the space plus margins
          // gives Center, left of the left margin gives Left, past the right edge gives Right, and
          // otherwise X is kept. Example: width 500, desired 100, margins 10 and X 450 give
          // 450+100+10 = 560 > 500, so Right puts X at 500-100-10 = 390.
          if (!ha.HasValue)
          {
            if (desiredSize.Width + margin.Left + margin.Right > finalSize.Width)
              ha = HorizontalAlignment.Center;
            else if (location.X < margin.Left)
              ha = HorizontalAlignment.Left;
            else if (location.X + desiredSize.Width + margin.Right > finalSize.Width)
              ha = HorizontalAlignment.Right;
          }
          if (ha != null)
          {
            switch (ha.Value)
            {
              case HorizontalAlignment.Center:
                // Width 500, desired 600 and margins 10 give X = (500-600-20)/2+10 = -50, so the
                // pad overflows equally on both sides.
                location.X = (finalSize.Width - desiredSize.Width - margin.Left - margin.Right) / 2 + margin.Left;
                break;
              case HorizontalAlignment.Stretch:
                location.X = margin.Left;
                // Stretch arises only from a local value, because inference never picks it; the
                // width is clamped at zero when the margins exceed the space.
                desiredSize.Width = Math.Max(finalSize.Width - margin.Left - margin.Right, 0);
                break;
              case HorizontalAlignment.Left:
                location.X = margin.Left;
                break;
              case HorizontalAlignment.Right:
                location.X = finalSize.Width - desiredSize.Width - margin.Right;
                break;
            }
          }
          if (!va.HasValue)
          {
            if (desiredSize.Height + margin.Top + margin.Bottom > finalSize.Height)
              va = VerticalAlignment.Center;
            else if (location.Y < margin.Top)
              va = VerticalAlignment.Top;
            else if (location.Y + desiredSize.Height + margin.Bottom > finalSize.Height)
              va = VerticalAlignment.Bottom;
          }
          if (va != null)
          {
            switch (va.Value)
            {
              case VerticalAlignment.Center:
                location.Y = (finalSize.Height - desiredSize.Height - margin.Top - margin.Bottom) / 2 + margin.Top;
                break;
              case VerticalAlignment.Stretch:
                location.Y = margin.Top;
                desiredSize.Height = Math.Max(finalSize.Height - margin.Top - margin.Bottom, 0);
                break;
              case VerticalAlignment.Top:
                location.Y = margin.Top;
                break;
              case VerticalAlignment.Bottom:
                location.Y = finalSize.Height - desiredSize.Height - margin.Bottom;
                break;
            }
          }
          fixedChild.Location = location;
          fixedChild.Arrange(new Rect(location, desiredSize));
        }
        else
        {
          child.Arrange(new Rect(child.DesiredSize));
        }
      }
      return finalSize; // Returns the final Arranged size
    }

    protected override int VisualChildrenCount
    {
      get
      {
        return children.Count;
      }
    }

    protected override Visual GetVisualChild(int index)
    {
      return children[index];
    }
  }
}
