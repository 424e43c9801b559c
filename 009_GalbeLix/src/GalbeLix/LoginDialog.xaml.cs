/*
 * Login window that closes itself when its LoginViewModel raises CanCloseLoginDialog. Whenever the
 * DataContext becomes a LoginViewModel, the dialog subscribes to that event and keeps the view
 * model in a field so the handler can be detached later, either when the event fires (result true)
 * or when Cancel is pressed (result false). Pressing Enter in the password box runs the view
 * model's LoginCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SolvoDex.Utils;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        private LoginViewModel m_loginVM = null ; //need so we can remove the event handler.
        public LoginDialog()
        {
            InitializeComponent();
            this.DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(LoginDialog_DataContextChanged);

        }

        void LoginDialog_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Contexts that are not a LoginViewModel, including null when the context is cleared,
            // are ignored and leave any earlier subscription in place.
            LoginViewModel loginVM = e.NewValue as LoginViewModel;

            if (loginVM == null)
                return;

            m_loginVM = loginVM;
            m_loginVM.CanCloseLoginDialog += new EventHandler(loginVM_CanCloseLoginDialog);
        }

        private void loginVM_CanCloseLoginDialog(object sender, EventArgs e)
        {
            // Removing with a new delegate works because delegate equality compares target and
            // method, so the subscription made in the DataContext handler is matched.
            m_loginVM.CanCloseLoginDialog -= new EventHandler(loginVM_CanCloseLoginDialog);
            this.DialogResult = true;
        }

        private void Login_Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            m_loginVM.CanCloseLoginDialog -= new EventHandler(loginVM_CanCloseLoginDialog);
            this.DialogResult = false;
        }

        /// <summary>
        /// capturing a key-down of the enter key on the password edit box and activate
        /// the login button's command
        /// </summary>
        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            PasswordBox txtbx = sender as PasswordBox;
            if (sender == null)
                return;

            // Enter with an empty password does nothing, so the command only runs once something
            // has been typed.
            if (e.Key == Key.Return && txtbx.Password.Length > 0)
            {
                LoginViewModel vm = (LoginViewModel)(this.DataContext);
                vm.LoginCommand.Execute(vm);
            }
        }
    }
}
