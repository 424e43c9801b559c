/*
 * Event data for MainWindowViewModel events that adds login and do-not-show-again flags; both
 * flags keep public setters, so handlers may change them after construction.
 */
namespace SolvoDex.ViewModel {
    public class ShowAskBackUpEventArgs : MainWindowVMEventArgs {
        public ShowAskBackUpEventArgs(bool userLoggedIn, bool doNotShowMeAgain, MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel) {
            UserLoggedIn = userLoggedIn;
            DoNotShowMeAgain = doNotShowMeAgain;
        }
        public bool UserLoggedIn { get; set; }
        public bool DoNotShowMeAgain { get; set; }
    }
}
