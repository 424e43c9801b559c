/*
 * Event data exposing a ProgressRenderViewModel through the ProgressRenderVW property, which only
 * the constructor assigns.
 */
using System;

namespace SolvoDex.ViewModel {
    public class ShowProgressRenderEventArgs : EventArgs {
        public ShowProgressRenderEventArgs(ProgressRenderViewModel progressRenderVM) {
            this.ProgressRenderVW = progressRenderVM;
        }
        public ProgressRenderViewModel ProgressRenderVW { get; private set; }
    }
}
