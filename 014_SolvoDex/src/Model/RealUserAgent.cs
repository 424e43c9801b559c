/*
 * Builds the user-agent string in the form name/version (referrer; DR; os; x64; language; hash).
 * The referrer, the DR marker and x64 appear only when they apply. The string is built the first
 * time UserAgent is read and built again on every assignment to CurrentReferrer. Each build raises
 * UserAgentChanged with the new string. The last field is what the hash service returns for the
 * characters of the installation's UUID.
 */
using System;
using System.Text;

namespace SolvoDex.Model
{
    public class RealUserAgent : IUserAgent
    {
        private string userAgent;
        private string referrer;
        private IUuid uuid;
        private IHash hash;

        private readonly string appName;
        private readonly bool is64bitOs;
        private readonly string appVersion;
        private readonly string osVersion;
        private readonly string languageTag;

        /// <summary>
        /// The referrer starts empty and the string starts null, so the first read of UserAgent
        /// builds it.
        /// </summary>
        public RealUserAgent(IUuid uuid, IHash hash, string appName, string appVersion, string osVersion,
                         bool is64bitOs, string languageTag)
        {
            this.uuid = uuid;
            this.hash = hash;
            this.userAgent = null;
            this.referrer = String.Empty;
            this.appName = appName;
            this.appVersion = appVersion;
            this.osVersion = osVersion;
            this.is64bitOs = is64bitOs;
            this.languageTag = languageTag;
        }

        public string CurrentReferrer
        {
            get { return this.referrer; }
            set
            {
                this.referrer = value;
                this.RegenerateUserAgent();
            }
        }

        public string UserAgent
        {
            get
            {
                if (userAgent == null)
                {
                    RegenerateUserAgent();
                }
                return userAgent;
            }
        }

        #region UserAgent Generation code

        private static Object _lockUserAgent = new Object();

        /// <summary>
        /// The string is built under a lock shared by every instance. UserAgentChanged is raised
        /// after the lock is released, so handlers never run while holding it. The event argument
        /// reads UserAgent, which is non-null by then, so the read does not build the string a
        /// second time.
        /// </summary>
        private void RegenerateUserAgent()
        {
            var generateEv = false;
            lock (_lockUserAgent)
            {
                generateEv = true;
                this.userAgent = CreateUserAgent();
            }

            if (generateEv)
            {
                EventHandler<UserAgentChangedEventArgs> handler = UserAgentChanged;
                if (handler != null)
                    handler(this, new UserAgentChangedEventArgs(this.UserAgent));
            }
        }

        /// <summary>
        /// Worked example: appName "App", version "2.1", referrer "web", installed from a driver,
        /// osVersion "10.0", 64-bit and tag "en-US" give "App/2.1 (web; DR; 10.0; x64; en-US; "
        /// followed by the hash and ")". With an empty referrer, the "web; " part is left out
        /// entirely.
        /// </summary>
        private string CreateUserAgent()
        {
            var userAgentSB = new StringBuilder();
            userAgentSB.Append(appName);
            userAgentSB.Append('/');
            userAgentSB.Append(appVersion);
            userAgentSB.Append(" (");

            if (!String.IsNullOrEmpty(CurrentReferrer))
            {
                userAgentSB.Append(CurrentReferrer);
                userAgentSB.Append("; ");
            }

            if (this.uuid.AppInstalledFromDriver)
                userAgentSB.Append("DR; ");

            userAgentSB.Append(osVersion);
            userAgentSB.Append("; ");

            if (is64bitOs)
                userAgentSB.Append("x64; ");

            userAgentSB.Append(this.languageTag);
            userAgentSB.Append("; ");
            userAgentSB.Append(this.hash.Hash(this.uuid.Uuid.ToCharArray()));
            userAgentSB.Append(")");

            return userAgentSB.ToString();
        }

        #endregion // UserAgent Generation code

        public event EventHandler<UserAgentChangedEventArgs> UserAgentChanged;
    }
}
