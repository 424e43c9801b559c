namespace IXVEVO.Windows.Controls
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public partial class ContentAdorner : Adorner
    {
        private FrameworkElement adorning;

        /// <summary>
        /// Adds the adorning element as this adorner's only visual child. ArrangeOverride later
        /// sizes it to the whole adorner.
        /// </summary>
        public ContentAdorner(UIElement adornedElement, FrameworkElement adorningElement)
            : base(adornedElement)
        {
            this.adorning = adorningElement;
            AddVisualChild(adorningElement);
        }

        /// <summary>
        /// Stretches the overlay over the full arranged area so it covers the adorned control.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.adorning != null)
            {
                this.adorning.Arrange(new Rect(finalSize));
            }

            return finalSize;
        }

        /// <summary>
        /// Uses the adorned control's desired size and ignores the constraint, so the overlay
        /// matches the control.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return this.AdornedElement.DesiredSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The first visual child should be the embedded visual
            if (index == 0)
            {
                return this.adorning;
            }

            // Fall back to the base implementation
            return base.GetVisualChild(index);
        }

        /// <summary>
        /// Must agree with GetVisualChild: index 0 is valid only when an adorning element exists.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get 
            {
                if (this.adorning == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
