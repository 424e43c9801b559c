namespace ServiceRestApi
{
    /// <summary>
    /// Holds the result of a login or a restored session; every RestApi call checks Valid before
    /// using the token.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Creates a session configuration based on the sessionParams.
        /// sessionParams contains the resulting xml document of a login operation
        /// </summary>
        /// <param name="sessionParams"></param>
        public Session(System.Xml.XmlDocument sessionParams)
        {
            Valid = false;
            SessionCode = string.Empty;
            SessionToken = string.Empty;
            UserId = string.Empty;

            if (sessionParams != null)
            {
                System.Xml.XmlNode codeNode = sessionParams.SelectSingleNode(@"/map/entry[@key='code']");
                // The code is read before the status check, so a failed login still carries the
                // server's code, or Unknown if none is given.
                SessionCode = codeNode != null ? codeNode.InnerText : RestApi.UnknownErrorCode;

                // Login validation
                System.Xml.XmlNode statusNode = sessionParams.SelectSingleNode(@"/map/entry[@key='status']");
                // Only the exact status "1" makes the session valid.
                if (statusNode != null && string.CompareOrdinal(statusNode.InnerText, @"1") == 0)
                {
                    Valid = true;
                }
                else
                {
                    return;
                }

                // Get the session id
                System.Xml.XmlNode idNode = sessionParams.SelectSingleNode(@"/map/entry[@key='sessionid']");
                // A missing session id leaves the token empty while Valid stays true.
                if (idNode != null)
                {
                    SessionToken = idNode.InnerText;
                }

                // Get the user id
                System.Xml.XmlNode userNode = sessionParams.SelectSingleNode(@"/map/entry[@key='userid']");
                if (userNode != null)
                {
                    UserId = userNode.InnerText;
                }
            }
            else
            {
                // A null document means the request got no usable XML, so it is reported as the
                // service being unavailable.
                SessionCode = RestApi.ServiceNotAvailableErrorCode;
            }
        }

        /// <summary>
        /// Restores a session
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="userId"></param>
        public Session(string sessionId, string userId)
        {
            // Restored sessions are valid by construction, with no server answer to check.
            Valid = true;
            SessionCode = string.Empty;
            SessionToken = sessionId;
            UserId = userId;
        }


        /// <summary>
        /// Afterwards the session is invalid with an empty code, so later calls report an empty
        /// error code.
        /// </summary>
        public void Reset()
        {
            Valid = false;
            SessionCode = string.Empty;
            SessionToken = string.Empty;
            UserId = string.Empty;
        }

        /// <summary>
        /// Active session
        /// </summary>
        public bool Valid { get; private set; }

        /// <summary>
        /// Session identifier
        /// </summary>
        public string SessionToken { get; private set; }

        /// <summary>
        /// Session user
        /// </summary>
        public string UserId { get; private set; }

        public string SessionCode { get; private set; }
    }
}
