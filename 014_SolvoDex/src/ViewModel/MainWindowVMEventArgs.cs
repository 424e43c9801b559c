using System;

namespace SolvoDex.ViewModel {
    /// <summary>
    /// This class is created to be base class of all events' args passed MainWindowViewModel
    /// </summary>
    public class MainWindowVMEventArgs : EventArgs {
        public MainWindowVMEventArgs(MainWindowViewModel mWVM)
            : base() {
            this.MWVM = mWVM;
        }
        /// <summary>
        /// Every derived event args type exposes the main window view model through this property.
        /// </summary>
        public MainWindowViewModel MWVM { get; private set; }

        // Caller can set this property to true, or is set to true by the event handle to specify that controls must re-render taking the current paper/roll
        public bool ApplyCurrentPaper { get; set; }
    }
}
