/*
 * Attached properties that let a PasswordBox's Password, which is not a dependency property, take
 * part in data binding. Setting BindPassword to true hooks the box's PasswordChanged event; typing
 * then copies Password into BoundPassword, and a bound value written to BoundPassword is copied
 * back into Password. The private UpdatingPassword flag marks writes that started from the box so
 * they are not pushed back into it.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalbeLix
{
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// Binding target for the password text, defaulting to an empty string; every change
        /// reaches OnBoundPasswordChanged.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssistant), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        /// <summary>
        /// Opt-in switch; while it is false, BoundPassword changes are not applied to the box.
        /// </summary>
        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged));
        
        private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        /// <summary>
        /// Copies a new BoundPassword into the box. The handler is detached during the write so
        /// that setting Password does not fire HandlePasswordChanged and loop back into
        /// BoundPassword, then it is attached again.
        /// </summary>
        static void OnBoundPasswordChanged( DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;
            
            if (d == null || !GetBindPassword(d))
                return;

            box.PasswordChanged -= new RoutedEventHandler(HandlePasswordChanged);

            string newValue = (string)e.NewValue;
            
            // When the change came from HandlePasswordChanged the box already holds this text, so
            // it is not reassigned.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newValue;
            }

           box.PasswordChanged += new RoutedEventHandler(HandlePasswordChanged);
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            // when the BindPassword attached property is set on a PasswordBox, 
            // start listening to its PasswordChanged event

            PasswordBox passwordBox = dp as PasswordBox;

            if (passwordBox == null)
                return;

           
            // Unsubscribing on the old value and subscribing on the new one keeps toggling the
            // flag from stacking handlers.
            bool wasBound = (bool)(e.OldValue);
            bool needToBind = (bool)(e.NewValue);

            if (wasBound)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }

            if (needToBind)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

         private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
 
            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(passwordBox, true);

            // push the new password into the BoundPassword property
            SetBoundPassword(passwordBox, passwordBox.Password);
            // Cleared after the write so later changes coming from the bound source are applied to
            // the box again.
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
