/*
 * Carries the new Coordinator.ProxyRequests value to PendingProxyRequestChanged subscribers.
 */
using System;

namespace SyveLor
{
    public class PendingProxyRequestChangedEventArgs : EventArgs
    {
        public PendingProxyRequestChangedEventArgs(Coordinator.ProxyRequests proxyRequests)
	    {
            this.ProxyRequests = proxyRequests;
	    }

        public Coordinator.ProxyRequests ProxyRequests { get; set; }
    }
}
