using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace TorleTec.Adorners
{
    /// <summary>
    /// Lays an error message over the adorned element, in a ContentControl the size of that
    /// element. The control template, when given, shapes the message; without one the text is
    /// shown as it is. The message lets clicks through to the element under it.
    /// </summary>
    public class ErrorMessageAdorner : Adorner
    {
        private readonly ContentControl m_contentControl;

        public ErrorMessageAdorner(FrameworkElement adornedElement
            , ControlTemplate controlTemplate
            , string message
            , double opacity
            )
            : base(adornedElement)
        {
            m_contentControl = new ContentControl { Content = message, Opacity = opacity };
            if (controlTemplate != null)
            {
                m_contentControl.Template = controlTemplate;
            }
            IsHitTestVisible = false;
            AddVisualChild(m_contentControl);
        }

        public ContentControl ContentControl
        {
            get { return m_contentControl; }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_contentControl;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_contentControl.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_contentControl.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
