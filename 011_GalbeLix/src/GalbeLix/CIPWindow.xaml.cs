/*
 * A modal WPF dialog asks the user whether to turn metrics on and reports the answer back through
 * EnableMetrics. The constructor fills in the localized header, the window title and a
 * multi-paragraph license text, and preselects a radio button when a previous answer exists. The
 * OK, Cancel and close handlers each settle EnableMetrics before closing the window.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Net.NetworkInformation;

using TorleTec.Utils;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    public partial class CIPWindow : Window
    {
        /// <summary>
        /// Null means no answer has been recorded yet. A non-null value presets the radio buttons,
        /// and the button handlers leave the final answer here to be read once the window has
        /// closed.
        /// </summary>
        public bool? EnableMetrics { get; set; }

        public CIPWindow(bool? enableMetrics)
        {
            EnableMetrics = enableMetrics;
            // FindName only finds the named controls after the XAML has been loaded, so this call
            // must come first.
            InitializeComponent();

            //Set the product name in the controls and window title
            string productName = SolvoDex.Utils.ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
            TextBlock header = this.FindName("tbCIPHeader") as TextBlock;
            // One localized format string, with the product name in its first placeholder, feeds
            // both the header text block and the window title.
            header.Text = String.Format(SolvoDex.Constants.getLiteralString("litCIPHeader"), productName);
            this.Title = String.Format(SolvoDex.Constants.getLiteralString("litCIPHeader"), productName);

            this.FindName("tbCIPLicense");
            TextBox tbCIPLicense = this.FindName("tbCIPLicense") as TextBox;

            byte[] byteArray = new byte[] { 0x95 };
            // strRed holds a single character decoded from code page 1252. It marks each of the
            // six item lines, with two spaces before it and one after.
            string strRed = Encoding.GetEncoding(1252).GetString(byteArray);

            // The text is built by appending to Text: paragraphs 1 to 3 with a blank line between
            // them, then six item lines, then a blank line and paragraph 4. Only paragraph 2 has
            // the product name formatted into it.
            tbCIPLicense.Text = SolvoDex.Constants.getLiteralString("litCIPParagraph1");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + String.Format(SolvoDex.Constants.getLiteralString("litCIPParagraph2"), productName);
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + SolvoDex.Constants.getLiteralString("litCIPParagraph3");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem1");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem2");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem3");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem4");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem5");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + "  " + strRed + " " + SolvoDex.Constants.getLiteralString("litCIPItem6");
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + Environment.NewLine;
            tbCIPLicense.Text = tbCIPLicense.Text + SolvoDex.Constants.getLiteralString("litCIPParagraph4");

            // With no previous answer neither button is set here, so whatever the XAML declares is
            // shown.
            if (EnableMetrics != null)
            {
                RadioButton yesButton = this.FindName("rbCIPYes") as RadioButton;
                RadioButton noButton = this.FindName("rbCIPNo") as RadioButton;
                // The cast runs only after the null check above, so EnableMetrics has a value
                // here.
                if((bool) EnableMetrics == true)
                {
                    yesButton.IsChecked = true;
                    noButton.IsChecked = false;
                }
                else
                {
                    yesButton.IsChecked = false;
                    noButton.IsChecked = true;
                }
            }

        }

        /// <summary>
        /// An earlier true or false is kept as it is, and an unset value becomes false, so leaving
        /// through this button always leaves a definite answer.
        /// </summary>
        private void Cancel_Button(object sender, RoutedEventArgs e)
        {
            //First call, return previous state.
            if (EnableMetrics == null)
            {
                EnableMetrics = false;
            }
            Close();
        }

        private void Ok_Button(object sender, RoutedEventArgs e)
        {
            RadioButton yesButton = this.FindName("rbCIPYes") as RadioButton;
            // Only the yes button is read: any state other than checked records false.
            if (yesButton.IsChecked.Value)
            {
                EnableMetrics = true;
            }
            else
            {
                EnableMetrics = false;
            }
            Close();
        }

        /// <summary>
        /// Uses the same rule as Cancel_Button: an unset answer becomes false, and an existing one
        /// stays.
        /// </summary>
        private void close_button_Click(object sender, RoutedEventArgs e)
        {
            //First call, return previous state.
            if (EnableMetrics == null)
            {
                EnableMetrics = false;
            }
            Close();
        }
     }
}
