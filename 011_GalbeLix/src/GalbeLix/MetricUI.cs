/*
 * Records usage metrics by letting XAML tag elements with an attached "ID" property. Setting the
 * ID hooks the element's preview mouse-down and key-down events. A mouse press or Return key on
 * the element is then reported to the static Metric as a button click with that ID. A shared
 * last-event field stops one routed event from being counted more than once.
 */
namespace GalbeLix
{
    using System.Windows;
    using System.Windows.Input;
    using SolvoDex.Utils;
    using Metrics;

    public class MetricUI : UIElement
    {
        // Property used to register a button id
        public static DependencyProperty IDProperty;
        /// <summary>
        /// The metrics sink is shared by all tagged elements, and while it is null clicks are
        /// detected but not recorded.
        /// </summary>
        public static IMetric Metric;

        // Used to make sure we only fire once when there is a double event (Mouse up + key down)
        private static object lastEvent;

        static MetricUI()
        {
            IDProperty = DependencyProperty.RegisterAttached(
                "ID",
                typeof(string),
                typeof(MetricUI),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnIDChanged)));
        }

        public static void SetID(UIElement element, string value)
        {
            element.SetValue(IDProperty, value);
        }

        public static string GetID(UIElement element)
        {
            return (string)element.GetValue(IDProperty);
        }

        /// <summary>
        /// Handlers are added each time the ID changes and are never removed, so an element whose
        /// ID changes twice receives each event twice; the second call sees the same args and is
        /// skipped.
        /// </summary>
        private static void OnIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElment = d as UIElement;
            var contentElement = d as ContentElement;
            if (uiElment != null)
            {
                // Subscribe for both preview keydown and preview mouse down
                uiElment.PreviewMouseDown += new MouseButtonEventHandler(element_PreviewMouseDown);
                uiElment.PreviewKeyDown += new KeyEventHandler(element_PreviewKeyDown);
            }
            else if (contentElement != null)
            {
                // Subscribe for both preview keydown and preview mouse down
                contentElement.PreviewMouseDown += new MouseButtonEventHandler(element_PreviewMouseDown);
                contentElement.PreviewKeyDown += new KeyEventHandler(element_PreviewKeyDown);
            }
        }

        private static void element_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e != lastEvent)
            {
                // The event is recorded here even for keys other than Return, so the same key
                // event cannot trigger a click further along the route.
                lastEvent = e;

                if (e.Key == Key.Return)
                {
                    ButtonClick(sender);
                }
            }
        }

        private static void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e != lastEvent)
            {
                lastEvent = e;

                // Any mouse button counts as a click.
                ButtonClick(sender);
            }
        }

        /// <summary>
        /// The ID is read from the element that raised the handler, not from the event's original
        /// source.
        /// </summary>
        private static void ButtonClick(object sender)
        {
            var uiElement = sender as UIElement;
            var contentElement = sender as ContentElement; 
            
            if (Metric != null)
            {
                if (uiElement != null)
                {
                    Metric.ButtonClick(
                        (string)uiElement.GetValue(IDProperty));
                }
                else if (contentElement != null)
                {
                    Metric.ButtonClick(
                        (string)contentElement.GetValue(IDProperty));
                }
            }
        }
    }
}
