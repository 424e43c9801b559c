/*
 * Carries manual proxy settings to NewProxy subscribers; the port is kept as a string and the
 * password as plain text.
 */
using System;

namespace SyveLor
{
    public class ChangeWebProxyArgs : EventArgs
    {
        public ChangeWebProxyArgs(string proxyName, string proxyPort, string proxyUserName, string proxyPassword)
        {
            this.ProxyName = proxyName;
            this.ProxyPort = proxyPort;
            this.ProxyUserName = proxyUserName;
            this.ProxyPassword = proxyPassword;
        }

        public string ProxyName { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
    }
}
