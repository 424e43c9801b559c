/*
 * Carries a DiscoveryViewModel to event handlers; the reference is set once in the constructor.
 */
using System;

namespace SolvoDex.ViewModel {
    public class DiscoveryWizardEventArgs : EventArgs {
        public DiscoveryWizardEventArgs(DiscoveryViewModel discoveryVM)
            : base() {
            this.DiscoveryVM = discoveryVM;
        }
        public DiscoveryViewModel DiscoveryVM { get; private set; }
    }
}
