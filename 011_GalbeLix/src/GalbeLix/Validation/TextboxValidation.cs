/*
 * Restricts WPF TextBox input to whole numbers, decimals or percentages through six attached
 * properties, and clamps the entered value to a minimum and maximum. Setting any of these
 * properties runs a change callback that registers the TextBox once, hooking four of its events
 * and caching its settings in a status object held in a static dictionary keyed by weak
 * references. PreviewTextInput and PreviewKeyDown reject keystrokes before they reach the text,
 * TextChanged rewrites the text into the chosen format, and LostFocus applies the range limits.
 * Parsing and formatting use en-US with a fixed "." separator, so the user's own culture never
 * changes how numbers are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;


namespace GalbeLix.Validation
{
    public static class TextboxValidation
    {
        #region Private members

        /// <summary>
        /// Number of decimal places RoundDecimalsToMaxLenght keeps when NumDecimals is not set;
        /// also what GetNumDecimals returns in design mode.
        /// </summary>
        private const int DefaultNumDecimals = 2;
        /// <summary>
        /// One entry per registered TextBox. The key is a WeakReference, so this static map does
        /// not keep a TextBox alive; dead entries are purged each time a box registers.
        /// </summary>
        private static readonly Dictionary<WeakReference, TextboxStatus> currentTextBoxes = new Dictionary<WeakReference, TextboxStatus>();
        private const string PERCENT_SIGN = "%";
        /// <summary>
        /// Fixed separator, matching the en-US culture below, so "1.5" parses the same on every
        /// machine.
        /// </summary>
        private static string DecimalSeparator { get { return ".";} }
        private static readonly CultureInfo cultureInfo = new CultureInfo("en-US");
        private static CultureInfo CultureInfo
        {
            get { return cultureInfo; }
        }


        /// <summary>
        /// Cached copy of a TextBox's attached settings, read by the event handlers instead of
        /// querying the dependency properties on every keystroke.
        /// </summary>
        private class TextboxStatus
        {
            /// <summary>
            /// Reads the values through the Get methods, so a box created in design mode caches the
            /// design-mode defaults.
            /// </summary>
            public TextboxStatus(DependencyObject d)
            {
                AllowDecimals = GetAllowDecimals(d);
                IsNumericOnly = GetIsNumericOnly(d);
                IsPercentage = GetIsPercentage(d);
                MaxNumber = GetMaxNumber(d);
                MinNumber = GetMinNumber(d);
                NumDecimals = GetNumDecimals(d);
                HandlingInput = false;
            }
            /// <summary>
            /// Set while TextChangedHandler rewrites the text, so the TextChanged events raised by
            /// its own assignments return at once instead of recursing.
            /// </summary>
            public bool HandlingInput { get; set; }
            public bool IsNumericOnly { get; set; }
            public bool IsPercentage { get; set; }
            public bool AllowDecimals { get; set; }
            public int NumDecimals { get; set; }
            public double? MinNumber { get; set; }
            public double? MaxNumber { get; set; }
        }
        #endregion

        #region IsPercentage

        /// <summary>
        /// Default false. Setting it on anything other than a TextBox fails in the change
        /// callback's cast.
        /// </summary>
        public static readonly DependencyProperty IsPercentageProperty = DependencyProperty.RegisterAttached(
            "IsPercentage", typeof(bool), typeof(TextboxValidation), new UIPropertyMetadata(false, OnIsPercentageChanged));

        public static bool GetIsPercentage(DependencyObject d)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return false;
            return (bool)d.GetValue(IsPercentageProperty);
        }

        /// <summary>
        /// Turning percentage on turns the other two modes off, so at most one mode is active
        /// through these setters. Passing false does not cascade, so the three setters never call
        /// each other in a loop.
        /// </summary>
        public static void SetIsPercentage(DependencyObject d, bool value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;
            
            if (value)
            {
                SetAllowDecimals(d, false);
                SetIsNumericOnly(d, false);
            }
            
            d.SetValue(IsPercentageProperty, value);
        }

        /// <summary>
        /// Registers the box if needed, then updates its cached status, because a box registered
        /// earlier by another property keeps its old snapshot otherwise.
        /// </summary>
        private static void OnIsPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.IsPercentage = (bool)e.NewValue;
        }

        #endregion

        #region AllowDecimals

        public static readonly DependencyProperty AllowDecimalsProperty = DependencyProperty.RegisterAttached(
            "AllowDecimals", typeof(bool), typeof(TextboxValidation), new UIPropertyMetadata(false, OnAllowDecimalsChanged));

        public static bool GetAllowDecimals(DependencyObject d)
        {
            // In design mode this reports true, unlike the other two mode getters, which report
            // false.
            if (DesignerProperties.GetIsInDesignMode(d)) return true;
            return (bool)d.GetValue(AllowDecimalsProperty);
        }

        /// <summary>
        /// Same exclusion rule as SetIsPercentage: enabling decimals disables percentage and
        /// whole-number mode.
        /// </summary>
        public static void SetAllowDecimals(DependencyObject d, bool value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;

            if (value)
            {
                SetIsPercentage(d, false);
                SetIsNumericOnly(d, false);
            }
            d.SetValue(AllowDecimalsProperty, value);
        }

        private static void OnAllowDecimalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.AllowDecimals = (bool)e.NewValue;
        }

        #endregion

        #region NumDecimals

        /// <summary>
        /// Has no exclusion rule; it only matters in AllowDecimals mode, where
        /// RoundDecimalsToMaxLenght reads it.
        /// </summary>
        public static readonly DependencyProperty NumDecimalsProperty = DependencyProperty.RegisterAttached(
            "NumDecimals", typeof(int), typeof(TextboxValidation), new UIPropertyMetadata(DefaultNumDecimals, OnNumDecimalsChanged));

        public static int GetNumDecimals(DependencyObject d)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return DefaultNumDecimals;
            return (int)d.GetValue(NumDecimalsProperty);
        }

        public static void SetNumDecimals(DependencyObject d, int value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;

            d.SetValue(NumDecimalsProperty, value);
        }

        private static void OnNumDecimalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.NumDecimals = (int)e.NewValue;
        }

        #endregion

        #region IsNumericOnly

        public static readonly DependencyProperty IsNumericOnlyProperty = DependencyProperty.RegisterAttached(
            "IsNumericOnly", typeof(bool), typeof(TextboxValidation), new UIPropertyMetadata(false, OnIsNumericOnlyChanged));

        public static bool GetIsNumericOnly(DependencyObject d)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return false;
            return (bool)d.GetValue(IsNumericOnlyProperty);
        }

        /// <summary>
        /// Enabling whole-number mode disables decimals and percentage.
        /// </summary>
        public static void SetIsNumericOnly(DependencyObject d, bool value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;

            if (value)
            {
                SetAllowDecimals(d, false);
                SetIsPercentage(d, false);
            }
            d.SetValue(IsNumericOnlyProperty, value);
        }

        private static void OnIsNumericOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.IsNumericOnly = (bool)e.NewValue;
        }

        #endregion

        #region MaxNumber

        /// <summary>
        /// Defaults to Int32.MaxValue as a double. Null turns the maximum check off, but
        /// CheckInvalidChars then writes "0".
        /// </summary>
        public static readonly DependencyProperty MaxNumberProperty = DependencyProperty.RegisterAttached(
            "MaxNumber", typeof(double?), typeof(TextboxValidation), new UIPropertyMetadata((double?)Int32.MaxValue, OnMaxNumberChanged));

        public static double? GetMaxNumber(DependencyObject d)
        {
            // Design mode reports 0 for both limits.
            if (DesignerProperties.GetIsInDesignMode(d)) return 0;
            return (double?)d.GetValue(MaxNumberProperty);
        }

        public static void SetMaxNumber(DependencyObject d, double? value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;

            d.SetValue(MaxNumberProperty, value);
        }

        private static void OnMaxNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.MaxNumber = (double?)e.NewValue;
        }

        #endregion

        #region MinNumber

        /// <summary>
        /// Defaults to Int32.MinValue. Null turns the minimum check off, and CheckPercentageFormat
        /// then falls back to 0.
        /// </summary>
        public static readonly DependencyProperty MinNumberProperty = DependencyProperty.RegisterAttached(
            "MinNumber", typeof(double?), typeof(TextboxValidation), new UIPropertyMetadata((double?)Int32.MinValue, OnMinNumberChanged));

        public static double? GetMinNumber(DependencyObject d)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return 0;
            return (double?)d.GetValue(MinNumberProperty);
        }

        public static void SetMinNumber(DependencyObject d, double? value)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;

            d.SetValue(MinNumberProperty, value);
        }

        private static void OnMinNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox)d;

            AddTargetReferenceToList(textBox);

            var status = GetStatus(textBox);
            status.MinNumber = (double?)e.NewValue;
        }

        #endregion

        #region Private methods


        /// <summary>
        /// Called by every change callback. It registers a TextBox at most once, so its handlers
        /// are attached at most once even when several properties are set.
        /// </summary>
        private static void AddTargetReferenceToList(TextBox textBox)
        {
            // Clean dead objects
            var weakReferences = currentTextBoxes.Keys;
            // ToList copies the dead keys first, because removing from the dictionary while
            // enumerating its live Keys collection would throw.
            var deadWrs = weakReferences.Where(wr => !wr.IsAlive).ToList();
            
            while(deadWrs.Count > 0)
            {
                currentTextBoxes.Remove(deadWrs[0]);
                deadWrs.RemoveAt(0);
            }

            // Check if request textboxt is already on collection and add it if not
            if (currentTextBoxes.Keys.Count(x => x.Target == textBox) == 0)
            {
                // The handlers are static, so the subscriptions hold no reference back to this
                // class's state. The status is built right after the key is added, from the values
                // present at that moment.
                textBox.PreviewTextInput += new TextCompositionEventHandler(PreviewTextInput);
                textBox.PreviewKeyDown += new KeyEventHandler(ReviewKeyDown);
                textBox.TextChanged += TextChangedHandler;
                textBox.LostFocus += LostFocus;

                // A short weak reference (trackResurrection false): IsAlive becomes false once the
                // TextBox is collected.
                currentTextBoxes.Add(new WeakReference(textBox, false), new TextboxStatus(textBox));
            }
        }

        /// <summary>
        /// Applies the range limits when the user leaves the box. Each assignment to Text here
        /// raises TextChanged, which reformats the new value, for example appending "%".
        /// </summary>
        private static void LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            var value = textBox.Text.Trim();
            var status = GetStatus(textBox);

            if (status.AllowDecimals)
            {
                if (textBox.Text.Length > 0)
                {
                    if(textBox.Text.Last().ToString() == DecimalSeparator)
                        {
                            // A value left as "12." becomes "12" before the range checks.
                            textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                        }
                }
                // The minimum is checked first, and it turns empty text into "0" and returns at
                // once, so an empty box ends as "0" whatever MinNumber is. The maximum check then
                // sees "0".
                CheckMinNumberRange(textBox, status);
                CheckMaxNumberRange(textBox, status);
            }
            else if (status.IsNumericOnly)
            {
                CheckMinNumberRange(textBox, status);
                CheckMaxNumberRange(textBox, status);
            }
            else if (status.IsPercentage)
            {
                CheckMinNumberRange(textBox, status);
                CheckMaxNumberRange(textBox, status);
            }
        }
        
        /// <summary>
        /// Linear scan comparing targets by reference. For an unregistered box SingleOrDefault
        /// yields null and the indexer throws. The handlers are attached only in
        /// AddTargetReferenceToList, so their senders are always registered.
        /// </summary>
        private static TextboxStatus GetStatus(TextBox textBox)
        {
            var targetReference = currentTextBoxes.Keys.SingleOrDefault(x => x.Target == textBox);
            return currentTextBoxes[targetReference];
        }

        /// <summary>
        /// Normalises the text after every change, using the HandlingInput flag to ignore the
        /// TextChanged events its own rewrites cause.
        /// </summary>
        private static void TextChangedHandler(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            var status = GetStatus(textBox);

            if (status.HandlingInput)
                {
                    return;
                }
                status.HandlingInput = true;
             
                // The branches are exclusive. With more than one mode flag set, whole-number mode
                // wins, then percentage, then decimals.
                if (status.IsNumericOnly)
                {
                    CleanZeros(textBox, status);
                    CheckInvalidChars(textBox, status);
                }
                else if (status.IsPercentage)
                {
                    CleanZeros(textBox, status);
                    CheckInvalidChars(sender, status);
                    CheckPercentageFormat(textBox, status);
                }
                else if (status.AllowDecimals)
                {
                    CleanZeros(textBox, status);
                    CheckInvalidChars(sender, status);
                    CheckDecimalFormat(textBox, status);
                }
                status.HandlingInput = false;
        }

        /// <summary>
        /// Cancels a keystroke by setting Handled before the character reaches the text. Text
        /// assigned in code does not pass here; CheckInvalidChars in TextChanged covers that case.
        /// </summary>
        private static void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            var status = GetStatus(textBox);

            if (status.IsNumericOnly || status.AllowDecimals || status.IsPercentage)
            {
                // Rejects a second ".", so "1.2" followed by "." is blocked.
                if (status.AllowDecimals && !CheckDecimalInputIsCorrect(textBox.Text, e.TextComposition.Text))
                {
                    e.Handled = true;
                    return;
                }

                if (status.IsPercentage && !CheckPercentageInputIsCorrect(textBox.Text, e.TextComposition.Text))
                {
                    e.Handled = true;
                    return;
                }

                // Any input other than "." must be all digits. "%" is rejected here too, so the
                // percent sign only appears through CheckPercentageFormat or text assigned in
                // code.
                if (e.TextComposition.Text != DecimalSeparator)
                {
                    // Check if characters are digits
                    foreach (char c in e.Text)                      
                        if (!Char.IsDigit(c))                       
                            e.Handled = true;
                }

                else if (!status.AllowDecimals && e.TextComposition.Text == DecimalSeparator)
                {
                    // A "." reaching this point in whole-number or percentage mode is cancelled.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Clamps values above MaxNumber. Empty text and a lone "." are left for the minimum check
        /// or for further typing.
        /// </summary>
        private static void CheckMaxNumberRange(TextBox textBox, TextboxStatus status)
        {
            if (!status.IsNumericOnly && !status.AllowDecimals && !status.IsPercentage) return;

            if (textBox.Text.Trim().Length == 0) return;
            if (textBox.Text == DecimalSeparator) return;

            // If starts with a decimal separator add 0
            if (textBox.Text[0].ToString() == DecimalSeparator)
            {
                // ".5" becomes "0.5" before parsing.
                textBox.Text = ("0" + textBox.Text);
                SelectLastChar(textBox);
            }

            double value;
            //remove "%" if exits
            string textOperation = textBox.Text;
            if (status.IsPercentage)
            {
                // Strips the sign so the number parses; "%" alone becomes "0".
                textOperation = textBox.Text.Replace(PERCENT_SIGN, string.Empty);
                if (textOperation.Trim().Length == 0)
                    textOperation = "0";
            }

            // NumberStyles.Float allows signs, a decimal point and exponents, but no thousands
            // separators; text that fails to parse is left unchanged.
            if (double.TryParse(textOperation, NumberStyles.Float, CultureInfo, out value))
            {
                // Example: MaxNumber 100 in percentage mode, text "150%", value 150 > 100, so the
                // text becomes "100%" and is fully selected.
                if (status.MaxNumber != null && 
                    value > status.MaxNumber.GetValueOrDefault() &&
                    status.MaxNumber != null)
                {
                    textBox.Text = status.MaxNumber.Value.ToString(CultureInfo) + (status.IsPercentage ? PERCENT_SIGN : string.Empty);
                    textBox.SelectAll();
                }
            }
        }
        /// <summary>
        /// Mirror of CheckMaxNumberRange for values below MinNumber.
        /// </summary>
        private static void CheckMinNumberRange(TextBox textBox, TextboxStatus status)
        {
            if (!status.IsNumericOnly && !status.AllowDecimals && !status.IsPercentage) return;
            if (textBox.Text.Trim().Length == 0)
            {
                textBox.Text = "0";
                textBox.SelectAll();
                return;
            }
            if (textBox.Text == DecimalSeparator) return;

            // If starts with a decimal separator add 0
            if (textBox.Text[0].ToString() == DecimalSeparator)
            {
                // ".5" becomes "0.5" before parsing, as in the maximum check.
                textBox.Text = ("0" + textBox.Text);
                SelectLastChar(textBox);
            }

            double value;
            //remove "%" if exits
            string textOperation = textBox.Text;
            if (status.IsPercentage)
            {
                textOperation = textBox.Text.Replace(PERCENT_SIGN, string.Empty);
                if (textOperation.Trim().Length == 0)
                    textOperation = "0";
            }

            if (double.TryParse(textOperation, NumberStyles.Float, CultureInfo, out value))
            {
                if (status.MinNumber != null &&
                    value < status.MinNumber.GetValueOrDefault() &&
                    status.MinNumber != null)
                {
                    // Example: MinNumber 10, percentage mode, text "5%" becomes "10%".
                    textBox.Text = status.MinNumber.Value.ToString(CultureInfo) + (status.IsPercentage ? PERCENT_SIGN : string.Empty);
                    if (!status.IsPercentage)
                    {
                        textBox.SelectAll();
                    }
                    else
                    {
                        // Selects the digits but not the trailing "%", so typing replaces only the
                        // number.
                        textBox.SelectionStart = 0;
                        textBox.SelectionLength = textBox.Text.Length - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the text already holds a "%" and the new input is exactly "%".
        /// </summary>
        private static bool CheckPercentageInputIsCorrect(string text, string newString)
        {
            // Check if there is already a separator
            bool isCorrect = true;
            var hasPercent = text.Contains(PERCENT_SIGN);

            //Check if entering separator and if it already exists
            if (hasPercent && (newString == PERCENT_SIGN))
            {
                isCorrect = false;
            }
            
            return isCorrect;
        }

        /// <summary>
        /// Returns false only when the text already holds the separator and the new input is
        /// exactly the separator.
        /// </summary>
        private static bool CheckDecimalInputIsCorrect(string text, string newString)
        {
            // Check if there is already a separator
            bool isCorrect = true;
            var hasDecimalSeparator = text.Contains(DecimalSeparator);

            //Check if entering separator and if it already exists
            if (hasDecimalSeparator && (newString == DecimalSeparator))
            {
                isCorrect = false;              
            }

            return isCorrect;
        }

        /// <summary>
        /// A WPF TextBox does not raise PreviewTextInput for the space key, so spaces are blocked
        /// here in every restricted mode.
        /// </summary>
        private static void ReviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var status = GetStatus(sender as TextBox);
                if (status.IsNumericOnly || status.AllowDecimals || status.IsPercentage)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Removes one leading zero per change, so "05" becomes "5" and "05%" becomes "5%". A zero
        /// before the separator, as in "0.5", is kept. "007" only becomes "07", because the
        /// TextChanged event caused by this assignment is ignored while HandlingInput is set.
        /// </summary>
        private static void CleanZeros(TextBox textBox, TextboxStatus status)
        {
            if (textBox.Text.Length >= 2)
            {
                if (textBox.Text[1].ToString() == DecimalSeparator)
                {
                    return;
                }
            }
            if (textBox.Text.Length > 1)
            {
                if (textBox.Text[0] == '0')
                {
                    // In percentage mode "0%" becomes "%" here; CheckPercentageFormat then turns
                    // it back into "0%".
                    textBox.Text = textBox.Text.Substring(1);
                    SelectLastChar(textBox);
                }
            }
        }

        /// <summary>
        /// Keeps exactly one "%" at the end of the text and leaves the caret just before it, so
        /// typed digits land in front of the sign.
        /// </summary>
        private static void CheckPercentageFormat(TextBox textBox, TextboxStatus status)
        {
             if (textBox.Text == PERCENT_SIGN)
            {
                textBox.Text = "0" + PERCENT_SIGN;
                SelectLastChar(textBox);
            }

             if (textBox.Text.Contains(PERCENT_SIGN))
             {
                 var index = textBox.Text.IndexOf(PERCENT_SIGN);
                 // Anything after the first "%" is dropped: "12%3" becomes "12%".
                 if (index != textBox.Text.Length - 1)
                 {
                     textBox.Text = textBox.Text.Substring(0, index + 1);
                 }

                 if (textBox.Text.Trim() == PERCENT_SIGN)
                 {
                     // Reached when nothing but the sign is left, for example after "%5" was cut
                     // to "%". The minimum is added by plain concatenation, which formats the
                     // double in the current culture rather than en-US. With the default minimum
                     // the text becomes "-2147483648%".
                     double minNumber = status.MinNumber != null ? status.MinNumber.Value : 0;
                     textBox.Text = minNumber + textBox.Text;
                 }

                 SelectLastDigit(textBox);
             }
             else
             {
                 // Text without a sign gets one: "5" becomes "5%". Clearing the box therefore
                 // leaves "%".
                 textBox.Text = textBox.Text + PERCENT_SIGN;
                 SelectLastDigit(textBox);
             }

        }
        /// <summary>
        /// Places the caret before the last character. Callers run it only when the text contains
        /// "%", so the text is never empty here.
        /// </summary>
        private static void SelectLastDigit(TextBox textBox)
        {
            textBox.SelectionStart = textBox.Text.Length - 1;
            textBox.SelectionLength = 0;
        }
        /// <summary>
        /// Runs in decimals mode after the invalid-character check: it normalises separators,
        /// expands a lone "." to "0." and trims extra decimals.
        /// </summary>
        private static void CheckDecimalFormat(TextBox textBox, TextboxStatus status)
        {
            // Check whether there are more decimals than allowed.
            var correction = GetSeparatorCorrection(textBox.Text);
            textBox.Text = correction;
            
            // If the first char is a '.', add a 0
            if (textBox.Text == DecimalSeparator)
            {
                textBox.Text = ("0" + DecimalSeparator);
                SelectLastChar(textBox);
            }

            RoundDecimalsToMaxLenght(textBox, status);
        }

        /// <summary>
        /// Accepts digits, plus "." in decimals mode and "%" in percentage mode. The first other
        /// character, such as "-" or a letter, triggers the replacement below.
        /// </summary>
        private static void CheckInvalidChars(object sender, TextboxStatus status)
        {
            var node = (sender as TextBox);
            char[] chars = node.Text.ToCharArray();
            foreach (var item in chars)
            {
                if (!Char.IsDigit(item))
                {
                    if (status.AllowDecimals && item.ToString() == DecimalSeparator)
                        continue;
                    else if(status.IsPercentage && item.ToString() == PERCENT_SIGN)
                        continue;
                    else // change value of node to default value
                    {
                        // Any other character replaces the whole text with MaxNumber, formatted in
                        // en-US. With the default that is "2147483647". A null MaxNumber gives "0".
                        node.Text = status.MaxNumber.GetValueOrDefault().ToString(CultureInfo);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Example: NumDecimals 2 and text "1.2345" gives 4 decimals, so the text becomes "1.23".
        /// Math.Round defaults to rounding half to even, so with NumDecimals 0 the text "2.5"
        /// becomes "2".
        /// </summary>
        private static void RoundDecimalsToMaxLenght(TextBox textBox, TextboxStatus status)
        {
            // Return if has no decimals, no rounding needed
            int decimalLength = GetDecimalsLenght(textBox.Text);
            // For text without a separator GetDecimalsLenght counts every character, so an integer
            // longer than NumDecimals is parsed and written back unchanged in value.
            if (decimalLength <= status.NumDecimals) return;

            // Correct the number in case it was a text typing error
            double number;
            // AllowThousands lets en-US group separators parse; if parsing fails the text is kept
            // as typed.
            if (!Double.TryParse(textBox.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo, out number)) return;

            // round the value
            string result = Math.Round(number, status.NumDecimals).ToString(cultureInfo);
            textBox.Text = result;
            SelectLastChar(textBox);
        }

        /// <summary>
        /// Maps both "." and "," to the fixed separator: "1,5" becomes "1.5".
        /// </summary>
        private static string GetSeparatorCorrection(string text)
        {
            return text.Replace(".", DecimalSeparator).Replace(",", DecimalSeparator);
        }

        /// <summary>
        /// Places the caret after the last character with no selection, so typing continues at the
        /// end after a rewrite.
        /// </summary>
        private static void SelectLastChar(TextBox textBox)
        {
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;
        }

        /// <summary>
        /// Counts the characters after the first separator: "3.14" gives 2 and "3." gives 0.
        /// </summary>
        private static int GetDecimalsLenght(string number)
        {
            string fixedNumber = GetSeparatorCorrection(number);
            int separatorPosition = fixedNumber.IndexOf(DecimalSeparator) + 1;

            // IndexOf returns -1 when there is no separator, so separatorPosition is 0 and the
            // whole length is returned: "123" gives 3.
            return fixedNumber.Length - separatorPosition;
        }

        #endregion
    }
}
