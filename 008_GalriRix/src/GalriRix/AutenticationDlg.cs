/*
 * Builds a fixed-size sign-in dialog in code and pre-fills it from a remembered user name. The
 * caller shows it modally and, on DialogResult.OK, reads the typed name, the password and the
 * remember-me state through the three getters, which simply return the controls' current values.
 */
using System;
using System.Windows.Forms;

namespace GalriRix
{
    /// <summary>
    /// Asks for the user name and password of the print cloud account. OK closes it with
    /// DialogResult.OK; the caller then reads the fields and the remember-me choice.
    /// </summary>
    public class AutenticationDlg : Form
    {
        private TextBox textBoxUserName;
        private TextBox textBoxPassword;
        private CheckBox checkBoxRememberMe;

        public AutenticationDlg(string userName)
        {
            Label labelUserName = new Label();
            Label labelPassword = new Label();
            Button buttonOK = new Button();
            Button buttonCancel = new Button();
            textBoxUserName = new TextBox();
            textBoxPassword = new TextBox();
            checkBoxRememberMe = new CheckBox();

            labelUserName.Text = "User name:";
            labelUserName.SetBounds(12, 15, 80, 20);
            textBoxUserName.SetBounds(95, 12, 190, 20);
            textBoxUserName.Name = "textBoxUserName";
            labelPassword.Text = "Password:";
            labelPassword.SetBounds(12, 45, 80, 20);
            textBoxPassword.SetBounds(95, 42, 190, 20);
            textBoxPassword.Name = "textBoxPassword";
            // The password box shows the system mask character, but its Text, and so GetPassword,
            // still returns the typed characters.
            textBoxPassword.UseSystemPasswordChar = true;
            checkBoxRememberMe.Text = "Remember me";
            checkBoxRememberMe.SetBounds(95, 70, 190, 20);
            checkBoxRememberMe.Name = "checkBoxRememberMe";
            buttonOK.Text = "OK";
            buttonOK.SetBounds(129, 100, 75, 23);
            // Setting DialogResult on the buttons is what ends a modal ShowDialog with that
            // result, so neither button needs a click handler.
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.Text = "Cancel";
            buttonCancel.SetBounds(210, 100, 75, 23);
            buttonCancel.DialogResult = DialogResult.Cancel;

            this.Text = "Document Share Uploader";
            this.ClientSize = new System.Drawing.Size(297, 135);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            // AcceptButton and CancelButton make Enter act as OK and Escape act as Cancel, even
            // while focus is in a text box.
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.Controls.AddRange(new Control[] { labelUserName, textBoxUserName, labelPassword, textBoxPassword, checkBoxRememberMe, buttonOK, buttonCancel });

            // A remembered user name is offered, so only the password is left to type.
            textBoxUserName.Text = userName;
            // Remember me starts checked only when a name is passed in. A stored name gives a
            // checked box with focus in the password box; null or empty gives an unchecked box
            // with focus in the user name box.
            checkBoxRememberMe.Checked = !String.IsNullOrEmpty(userName);
            this.ActiveControl = String.IsNullOrEmpty(userName) ? textBoxUserName : textBoxPassword;
        }

        /// <summary>
        /// The getters read the controls live, so they return the values at the time of the call,
        /// whether the dialog ended with OK or with Cancel.
        /// </summary>
        public string GetUserName()
        {
            return textBoxUserName.Text;
        }

        public string GetPassword()
        {
            return textBoxPassword.Text;
        }

        public bool RememberMe()
        {
            return checkBoxRememberMe.Checked;
        }
    }
}
