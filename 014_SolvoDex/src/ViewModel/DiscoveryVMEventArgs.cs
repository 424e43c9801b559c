/*
 * Carries a DiscoveryViewModel with an event; the constructor sets it once.
 */
using System;
using SolvoDex.Model;

namespace SolvoDex.ViewModel
{
	public class DiscoveryVMEventArgs : EventArgs
	{
		public DiscoveryViewModel DiscoveryVM { get; private set; }

        public DiscoveryVMEventArgs(DiscoveryViewModel discoveryVM)
        {
            DiscoveryVM = discoveryVM;
        }
    }
}
