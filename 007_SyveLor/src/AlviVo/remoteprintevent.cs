/*
 * Sends one remote print request to the web API and reports whether the server accepted it. Print
 * parses the stored query into a call target, body fields and a request kind. It then borrows the
 * shared web API object from the coordinator and sends a GET or POST. The XML reply goes to
 * ProcessServerResponse, which pulls out the status flag, error code and event id. The web API is
 * handed back to the coordinator only when one was obtained.
 */
namespace AlviVo
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml;
    using SyveLor;
    using ObvaTo;
    using GalriRix.Utils;

    /// <summary>
    /// The http querystring management class
    /// </summary>
    public class RemotePrintEvent
    {
        #region Public Methods

        /// <summary>
        /// The constructor for an ask for print session event on the IXVEVO-R Proxy
        /// </summary>
        /// <param name="printQuery">The http querystring which contains all the information about the http request for the proxy server</param>
        /// <param name="proxyCoordinator">The coordinator through which the cooperation of the different involved processes is ensured</param>
        public RemotePrintEvent(string printQuery, ICoordinator proxyCoordinator)
        {
            m_proxyCoordinator = proxyCoordinator;
            m_printQuery = printQuery;
        }

        /// <summary>
        /// Returns true only when the request kind is GET or POST, a web API was obtained, the call
        /// succeeded and the reply has status and code entries with status "1"; every other path
        /// returns false. eventId can still be filled from the reply when false is returned.
        /// </summary>
        public bool Print(out string eventId)
        {
            eventId = string.Empty;
            bool status = false;
            
            Dictionary<string, string> queryFields;
            XmlUri.TypeRequest requestType;
            var webApiCallInfo = XmlUri.GetUriAndFields(m_proxyCoordinator, m_printQuery, out queryFields, out requestType);

            if (requestType == XmlUri.TypeRequest.Post || requestType == XmlUri.TypeRequest.Get)
            {
                var counter = 0;
                IWebApiCommander webApi;
                // GetWebApi is tried up to 20 times. The 20th failure breaks before sleeping, so
                // there are 19 pauses of one second, about 19 s in all, before the loop gives up.
                while (!m_proxyCoordinator.GetWebApi(out webApi))
                {
                    if (++counter == 20) break;
                    Thread.Sleep(1000);
                }
                if (webApi != null)
                {
                    string result;
                    switch (requestType)
                    {
                        case XmlUri.TypeRequest.Post:
                            if (webApi.ExecuteRestApiPost(webApiCallInfo, queryFields, out result)) //Rest.Post
                            {
                                string errorCode;
                                bool remoteStatus;
                                if (ProcessServerResponse(result, out remoteStatus, out errorCode, out eventId))
                                {
                                    status = remoteStatus;
                                }
                            }
                            break;
                        case XmlUri.TypeRequest.Get:
                            {
                                if (webApi.ExecuteRestApiGet(webApiCallInfo, out result))
                                {
                                    var errorCode = "";
                                    bool remoteStatus;
                                    if (ProcessServerResponse(result, out remoteStatus, out errorCode, out eventId))
                                    {
                                        status = remoteStatus;
                                    }
                                }
                            }
                            break;
                    }
                    m_proxyCoordinator.ReleaseWebApi();
                }
            }
            return status;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads a reply shaped like &lt;map&gt;&lt;entry key="status"&gt;1&lt;/entry&gt;&lt;entry
        /// key="code"&gt;0&lt;/entry&gt;&lt;entry key="eventId"&gt;x&lt;/entry&gt;&lt;/map&gt;;
        /// that example gives status true, code "0" and eventId "x", and returns true. The result
        /// is true only when both the status and code entries exist, and malformed XML is
        /// swallowed, leaving the defaults and false.
        /// </summary>
        private bool ProcessServerResponse(string response, out bool status, out string errorCode, out string eventId)
        {
            var knownResponseCode = false;
            status = false;
            errorCode = null;
            eventId = string.Empty;

            var doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // reply.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(response);
                var nodeStatus = doc.SelectSingleNode("/map/entry[@key='status']");
                var nodeCode = doc.SelectSingleNode("/map/entry[@key='code']");
                var nodeEventId = doc.SelectSingleNode("/map/entry[@key='eventId']");
                if ((nodeStatus != null) && (nodeCode != null))
                {
                    status = (string.CompareOrdinal(nodeStatus.InnerText, "1") == 0);
                    errorCode = nodeCode.InnerText;
                    knownResponseCode = true;
                }
                if (nodeEventId != null)
                {
                    eventId = nodeEventId.InnerText;
                }
            }
            catch (XmlException)
            {
            }
            return knownResponseCode;
        }

        #endregion

        #region Variables

        private readonly string m_printQuery;
        private readonly ICoordinator m_proxyCoordinator;

        #endregion
    }
}
