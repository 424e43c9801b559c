/*
 * Binds to the history manager view model and listens to its PropertyChanged from construction
 * until the window closes, so the handler never fires for a closed window.
 */
using System.ComponentModel;
using System.Windows;
using ViewModel;

namespace HPePrintNShareProxyUI
{
    /// <summary>
    /// Signs in through the history manager's SignInCommand and closes once the user is signed in.
    /// </summary>
    public partial class SignInWindow : Window
    {
        private readonly IHistoryManagerViewModel m_historyManager;

        public SignInWindow(IHistoryManagerViewModel historyManager)
        {
            InitializeComponent();
            m_historyManager = historyManager;
            DataContext = historyManager;
            historyManager.PropertyChanged += SignedIn;
            Closed += (sender, e) => historyManager.PropertyChanged -= SignedIn;
        }

        private void SignIn(object sender, RoutedEventArgs e)
        {
            // Remember me unchecked, or undetermined, makes the session expire.
            var login = new LoginInformation { UserName = userName.Text, Password = password.Password, SessionExpires = rememberMe.IsChecked != true };
            if (m_historyManager.SignInCommand.CanExecute(login))
            {
                m_historyManager.SignInCommand.Execute(login);
            }
        }

        private void SignedIn(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsUserLogged" && m_historyManager.IsUserLogged)
            {
                // Close is queued on the window's dispatcher rather than called inside the
                // handler, so it runs on the window's thread after the property change has been
                // handled.
                Dispatcher.BeginInvoke((System.Action)Close);
            }
        }
    }
}
