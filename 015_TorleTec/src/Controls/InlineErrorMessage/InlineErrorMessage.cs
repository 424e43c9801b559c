/*
 * Shows an error text as an adorner on the element placed in Content and animates it in and out as
 * ErrorMessage changes. The three dependency properties feed their change callbacks, which all
 * funnel into ResetAdorner. ResetAdorner tears down the single adorner held in
 * m_errorMessageAdorner and rebuilds it from the current message, opacity and template. It also
 * keeps an IsVisibleChanged handler on the content, so the adorner is rebuilt whenever the content
 * becomes visible or hidden. OnApplyTemplate runs that same handler once to show any message set
 * before the template was applied.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System;
using TorleTec.Adorners;

namespace TorleTec.Controls.InlineErrorMessage
{
    /// <summary>
    /// Makes a XAML child element of this control be assigned to Content, which is the element the
    /// error adorner is attached to.
    /// </summary>
    [ContentProperty("Content")]
    public class InlineErrorMessage : ContentControl
    {
        /// <summary>
        /// The one adorner currently in the content's adorner layer, or null when nothing is shown;
        /// ResetAdorner replaces it, and the animation callbacks read it.
        /// </summary>
        private ErrorMessageAdorner m_errorMessageAdorner;

        /// <summary>
        /// Static, so the ErrorMessage change callbacks of every instance share one lock, not one
        /// per control.
        /// </summary>
        private static object errorMessageLock = new object();

        static InlineErrorMessage()
        {
            // Null default means no message, so no adorner is created until a non-empty string is
            // set.
            ErrorMessageProperty = DependencyProperty.Register("ErrorMessage"
                , typeof(string)
                , typeof(InlineErrorMessage)
                , new UIPropertyMetadata(null, ErrorMessageChangedCallback));

            // Defaults to fully opaque; the value is passed to the adorner each time it is
            // rebuilt.
            ErrorMessageOpacityProperty = DependencyProperty.Register("ErrorMessageOpacity"
                , typeof(double)
                , typeof(InlineErrorMessage)
                , new UIPropertyMetadata(1.0, ErrorMessageOpacityChangedCallback));

            // A null template is passed to the adorner as is.
            ErrorMessageControlTemplateProperty = DependencyProperty.Register("ErrorMessageControlTemplate"
                , typeof(ControlTemplate)
                , typeof(InlineErrorMessage)
                , new UIPropertyMetadata(null, ErrorMessageControlTemplateChangedCallBack));

            // Makes the control look up its default style by its own type rather than
            // ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InlineErrorMessage)
                , new FrameworkPropertyMetadata(typeof(InlineErrorMessage)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Calls the visibility handler directly, with null and default arguments that it
            // ignores, so a message already set gets its adorner and the handler gets attached.
            m_decoratedErrorElement_IsVisibleChanged(null, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Removes any existing adorner, then adds a new one only when an adorner layer exists and
        /// newMessage is non-empty, so an empty message leaves nothing shown.
        /// </summary>
        private void ResetAdorner(InlineErrorMessage inlineErrorMessage
            , FrameworkElement controlContent
            , string newMessage
            , double opacity
            , ControlTemplate controlTemplate
            )
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(controlContent);

            // Unsubscribing before subscribing again below keeps exactly one handler attached
            // however often this runs; a plain += would stack a handler per rebuild.
            controlContent.IsVisibleChanged -= m_decoratedErrorElement_IsVisibleChanged;

            if (adornerLayer != null
                && inlineErrorMessage.m_errorMessageAdorner != null )
            {
                adornerLayer.Remove(inlineErrorMessage.m_errorMessageAdorner);
                inlineErrorMessage.m_errorMessageAdorner = null;
            }

            adornerLayer = AdornerLayer.GetAdornerLayer(controlContent);

            // Resubscribed every time, so callers that only change opacity or template still keep
            // visibility tracking alive.
            controlContent.IsVisibleChanged += m_decoratedErrorElement_IsVisibleChanged;

            if (adornerLayer != null
                && !string.IsNullOrEmpty(newMessage))
            {
                inlineErrorMessage.m_errorMessageAdorner = new ErrorMessageAdorner(controlContent
                    , controlTemplate
                    , newMessage
                    , opacity);

                adornerLayer.Add(inlineErrorMessage.m_errorMessageAdorner);
            }

        }

        /// <summary>
        /// Chooses between three transitions from the old and new values: empty to text animates
        /// in, text to empty animates out, and text to text swaps the adorner without animation.
        /// Empty to empty does nothing.
        /// </summary>
        private static void ErrorMessageChangedCallback(DependencyObject dependencyObject
            , DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs
            )
        {
            lock (errorMessageLock)
            {
                InlineErrorMessage inlineErrorMessage = dependencyObject as InlineErrorMessage;
                FrameworkElement controlContent = inlineErrorMessage.Content as FrameworkElement;
                if (inlineErrorMessage != null
                    && controlContent != null)
                {
                    string newMessage = dependencyPropertyChangedEventArgs.NewValue as string;
                    string oldMessage = dependencyPropertyChangedEventArgs.OldValue as string;

                    // Disappear path: the adorner is rebuilt with the old message so there is
                    // still something to animate out.
                    if (string.IsNullOrEmpty(newMessage)
                        && !string.IsNullOrEmpty(oldMessage))
                    {
                        // Remove/Disappear the error
                        StopAnimations(inlineErrorMessage);

                        inlineErrorMessage.ResetAdorner(inlineErrorMessage
                            , controlContent
                            , oldMessage
                            , inlineErrorMessage.ErrorMessageOpacity
                            , inlineErrorMessage.ErrorMessageControlTemplate
                        );

                        // Content slides up 40 over one second while the clip rectangle moves down
                        // 40 in the content's own coordinates. Because Clip is transformed by
                        // RenderTransform, the clip's top stays at 40 - 40 = 0 on screen, and the
                        // text slides up past a fixed edge.
                        if (inlineErrorMessage.m_errorMessageAdorner != null)
                        {
                            IEasingFunction ease = new CubicEase { EasingMode = EasingMode.EaseIn };
                            TimeSpan ts = TimeSpan.FromSeconds(1);
                            var translateTransform = new TranslateTransform();
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.RenderTransform = translateTransform;
                            var doubleAnimation = new DoubleAnimation(0, -40, ts) 
                            { 
                                EasingFunction = ease,
                            };
                            // Clip size is a snapshot of this control's ActualWidth and
                            // ActualHeight at the moment the animation starts.
                            Rect rectFrom = new Rect(0, 0, inlineErrorMessage.ActualWidth, inlineErrorMessage.ActualHeight);
                            Rect rectTo = new Rect(0, 40, inlineErrorMessage.ActualWidth, inlineErrorMessage.ActualHeight);
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip = new RectangleGeometry();
                            var rectAnimation = new RectAnimation(rectFrom, rectTo, ts)
                            {
                                EasingFunction = ease,
                            };
                            // When the slide ends, the adorner is rebuilt from the current
                            // ErrorMessage. If it is still empty, the adorner is removed; if a new
                            // message arrived meanwhile, that message is shown.
                            rectAnimation.Completed += (sender, e) =>
                                {
                                    if (inlineErrorMessage != null
                                        && inlineErrorMessage.m_errorMessageAdorner != null)
                                    {
                                        inlineErrorMessage.ResetAdorner(inlineErrorMessage
                                            , controlContent
                            , inlineErrorMessage.ErrorMessage
                            , inlineErrorMessage.ErrorMessageOpacity
                            , inlineErrorMessage.ErrorMessageControlTemplate
                                        );
                                    }
                                };
                            translateTransform.BeginAnimation(TranslateTransform.YProperty
                                , doubleAnimation
                                );
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip.BeginAnimation(RectangleGeometry.RectProperty
                                , rectAnimation
                                );
                        }
                    }
                    else if (!string.IsNullOrEmpty(newMessage)
                        && string.IsNullOrEmpty(oldMessage))
                    {
                        // Create the error message
                        StopAnimations(inlineErrorMessage);

                        // Appear path: any running animations are stopped and the adorner is
                        // rebuilt with the new message before animating it in.
                        inlineErrorMessage.ResetAdorner(inlineErrorMessage
                             , controlContent
                             , newMessage
                             , inlineErrorMessage.ErrorMessageOpacity
                             , inlineErrorMessage.ErrorMessageControlTemplate
                         );

                        if (inlineErrorMessage.m_errorMessageAdorner != null)
                        {
                            // Exponential ease-out with exponent 6 makes most of the 40-unit slide
                            // happen early, then settles slowly at its final position.
                            IEasingFunction ease = new ExponentialEase { Exponent = 6, EasingMode = EasingMode.EaseOut };
                            TimeSpan ts = TimeSpan.FromSeconds(1);
                            var translateTransform = new TranslateTransform();
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.RenderTransform = translateTransform;
                            // Mirror of the disappear animation: Y goes from -40 to 0 while the
                            // clip's local top goes from 40 to 0, so the clip edge stays fixed on
                            // screen at 40 - 40 = 0 as the text slides down into view.
                            var doubleAnimation = new DoubleAnimation(-40, 0, ts)
                            {
                                EasingFunction = ease,
                            };
                            Rect rectFrom = new Rect(0, 40, inlineErrorMessage.ActualWidth, inlineErrorMessage.ActualHeight);
                            Rect rectTo = new Rect(0, 0, inlineErrorMessage.ActualWidth, inlineErrorMessage.ActualHeight);
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip = new RectangleGeometry();
                            var rectAnimation = new RectAnimation(rectFrom, rectTo, ts)
                            {
                                EasingFunction = ease,
                            };
                            // Dropping the clip once the text is in place stops later size changes
                            // from being cut to the width and height captured when the animation
                            // started.
                            rectAnimation.Completed += (sender, e) =>
                            {
                                if (inlineErrorMessage !=null
                                    && inlineErrorMessage.m_errorMessageAdorner !=null)
                                {
                                    inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip = null;
                                }
                            };
                            translateTransform.BeginAnimation(TranslateTransform.YProperty
                                , doubleAnimation
                                );
                            inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip.BeginAnimation(RectangleGeometry.RectProperty
                                , rectAnimation
                                );
                        }
                    }
                    else if (!string.IsNullOrEmpty(newMessage)
                        && !string.IsNullOrEmpty(oldMessage))
                    {
                        // Change the error message and keep it showing
                        inlineErrorMessage.ResetAdorner(inlineErrorMessage
                             , controlContent
                             , newMessage
                             , inlineErrorMessage.ErrorMessageOpacity
                             , inlineErrorMessage.ErrorMessageControlTemplate
                         );

                    }
                }
            }
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the animation so the property goes back to its
        /// base value, keeping an older slide from running against a newly built adorner.
        /// </summary>
        private static void StopAnimations(InlineErrorMessage inlineErrorMessage)
        {
            if (inlineErrorMessage.m_errorMessageAdorner != null)
            {
                // The Y animation is only removed when the render transform's matrix is not the
                // identity.
                if (!inlineErrorMessage.m_errorMessageAdorner.ContentControl.RenderTransform.Value.IsIdentity)
                {
                    inlineErrorMessage.m_errorMessageAdorner.ContentControl.RenderTransform.BeginAnimation(TranslateTransform.YProperty
                        , null
                        );
                }
                // The clip animation is only removed when a clip is set.
                if (inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip != null)
                {
                    inlineErrorMessage.m_errorMessageAdorner.ContentControl.Clip.BeginAnimation(RectangleGeometry.RectProperty
                        , null
                        );
                }
            }

        }

        /// <summary>
        /// Opacity changes rebuild the adorner only while one is shown, using the new value instead
        /// of the property getter.
        /// </summary>
        private static void ErrorMessageOpacityChangedCallback(DependencyObject dependencyObject
            , DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs
            )
        {
            InlineErrorMessage inlineErrorMessage = dependencyObject as InlineErrorMessage;
            FrameworkElement controlContent = inlineErrorMessage.Content as FrameworkElement;
            // Cast without a check is valid because the property is registered as double with a
            // double default.
            double newValue = (double)dependencyPropertyChangedEventArgs.NewValue;

            if (inlineErrorMessage != null
                && controlContent != null
                && inlineErrorMessage.m_errorMessageAdorner != null)
            {
                inlineErrorMessage.ResetAdorner(inlineErrorMessage
                    , controlContent
                    , inlineErrorMessage.ErrorMessage
                    , newValue
                    , inlineErrorMessage.ErrorMessageControlTemplate
                );
            }
        }

        /// <summary>
        /// A new template always triggers a rebuild; with an empty ErrorMessage this just removes
        /// any adorner.
        /// </summary>
        private static void ErrorMessageControlTemplateChangedCallBack(DependencyObject dependencyObject
            , DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs
            )
        {
            InlineErrorMessage inlineErrorMessage = dependencyObject as InlineErrorMessage;
            FrameworkElement controlContent = inlineErrorMessage.Content as FrameworkElement;
            if (inlineErrorMessage != null
                && controlContent != null)
            {
                ControlTemplate newValue = dependencyPropertyChangedEventArgs.NewValue as ControlTemplate;
                inlineErrorMessage.ResetAdorner(inlineErrorMessage
                    , controlContent
                    , inlineErrorMessage.ErrorMessage
                    , inlineErrorMessage.ErrorMessageOpacity
                    , newValue
                );
            }
        }

        /// <summary>
        /// Ignores its arguments and rebuilds from the current property values. This lets
        /// OnApplyTemplate call it directly and rebuilds the adorner when the content's visibility
        /// changes.
        /// </summary>
        void m_decoratedErrorElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            FrameworkElement controlContent = Content as FrameworkElement;
            if (controlContent != null)
            {
                ResetAdorner(this
                    , controlContent
                    , ErrorMessage
                    , ErrorMessageOpacity
                    , ErrorMessageControlTemplate
                );
            }
        }

        /// <summary>
        /// Assigned in the static constructor so the change callbacks are registered together with
        /// the property.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty;

        /// <summary>
        /// Null or empty hides the error; any other string is shown, and each change runs
        /// ErrorMessageChangedCallback.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return (string)GetValue(ErrorMessageProperty);
            }
            set
            {
                SetValue(ErrorMessageProperty, value);
            }
        }

        public static readonly DependencyProperty ErrorMessageOpacityProperty;

        /// <summary>
        /// Changing this while an error is shown replaces the adorner immediately, with no
        /// animation.
        /// </summary>
        public double ErrorMessageOpacity
        {
            get
            {
                return (double)GetValue(ErrorMessageOpacityProperty);
            }
            set
            {
                SetValue(ErrorMessageOpacityProperty, value);
            }
        }

        public static readonly DependencyProperty ErrorMessageControlTemplateProperty;

        /// <summary>
        /// Template handed to ErrorMessageAdorner when it is built; changing it rebuilds the
        /// adorner.
        /// </summary>
        public ControlTemplate ErrorMessageControlTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(ErrorMessageControlTemplateProperty);
            }
            set
            {
                SetValue(ErrorMessageControlTemplateProperty, value);
            }
        }
    }
}
