/*
 * Event data carrying the URL string a handler should open, assigned only by the constructor.
 */
using System;

namespace SolvoDex.ViewModel {
    public class EWSPagesDialogEventArgs : EventArgs {
        public EWSPagesDialogEventArgs(string URLToOpen)
            : base() {
            this.URLToOpen = URLToOpen;
        }
        public string URLToOpen { get; private set; }
    }
}
