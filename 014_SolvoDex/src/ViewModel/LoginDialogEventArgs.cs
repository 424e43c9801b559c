/*
 * Event data pairing a LoginViewModel with a flag for whether the request came from remote
 * printing; the constructor fixes both values.
 */
using System;

namespace SolvoDex.ViewModel {
    public class LoginDialogEventArgs : EventArgs {
        public LoginDialogEventArgs(LoginViewModel loginVM, bool calledFromRemotePrint)
            : base() {
            this.LoginVM = loginVM;
            this.CalledFromRemotePrint = calledFromRemotePrint;
        }
        public LoginViewModel LoginVM { get; private set; }
        public bool CalledFromRemotePrint { get; private set; }
    }
}
