using System.Collections.Generic;

namespace ObvaTo
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Xml;

    using EldaRel;
    using ServiceRestApi;

    /// <summary>
    /// ObvaTo - class to call to the Web API which enables to interact with the IXVEVO-R remote Print system
    /// </summary>
    public class WebApiCommander : IWebApiCommander
    {
        /// <summary>
        /// TaskCompletion - defines the different completion codes for the webApi interaction with server
        /// </summary>
        public enum TaskCompletion
        {
            Success,
            Failure,
            TimeOut,
            WrongXML,
            QuotaExceeded,
            SessionExpired,
            NotAuthorized,
            NotVerified,
            ServiceNotAvailable
        }

        #region Variables

        private string m_lastDownloadedFile;
        private string m_lastOriginalDownloadedFilename;

        private readonly IRestApi m_restApi;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Default constructor - a session must be performed after this constructor
        /// </summary>
        public WebApiCommander()
        {
            WebProxy proxy = null;

            string proxyIp;
            string proxyPort;
            ConfigRegistry.GetManualProxy(out proxyIp, out proxyPort);
            if (proxyIp.Length > 0)
            {
                // The proxy is only built when a manual proxy address is configured; int.Parse
                // throws if the configured port is empty or not a number, so the port must be set
                // whenever the address is.
                proxy = new WebProxy(proxyIp, int.Parse(proxyPort));
                string proxyUser;
                string proxyPassword;
                ConfigRegistry.GetHttpProxyCredentials(out proxyUser, out proxyPassword);
                // Credentials are attached only when a proxy user name is configured; otherwise
                // the proxy is contacted without authentication.
                if (proxyUser.Length > 0)
                {
                    proxy.Credentials  = new NetworkCredential(proxyUser, proxyPassword);
                }
            }
            // ServiceUri is set only by this constructor; with the injected-RestApi constructor it
            // stays null.
            ServiceUri = ConfigRegistry.GetServiceUri();
            m_restApi = new RestApi(
                ServiceUri, 
                new WebApi(HTTP.GetUserAgent(), ConfigRegistry.GetTracesEnabled(), ProxyLogs.LogPath(), proxy),
                ConfigRegistry.GetSslDisabled());
            m_lastDownloadedFile = string.Empty;
            m_lastOriginalDownloadedFilename = string.Empty;
        }

        /// <summary>
        /// Used to inject an IRestApi directly, so no registry, proxy or service address is read
        /// and ServiceUri is left null.
        /// </summary>
        public WebApiCommander(IRestApi testRestApi)
        {
            m_restApi = testRestApi;
            m_lastDownloadedFile = string.Empty;
            m_lastOriginalDownloadedFilename = string.Empty;
        }

        public string ServiceUri { get; private set; }

        #endregion

        #region Interface

        /// <summary>
        /// Establishes an authenticated session with the Web API service
        /// </summary>
        /// <param name="username">The username (email) of the user to be autenticated</param>
        /// <param name="password">The password used for autentication</param>
        /// <param name="expireSession">defines if sessionId has to be kept in memory between each page loading </param> 
        /// <param name="completionCode">The reason for failure or success of autentication procedure</param>
        /// <param name="sessionToken">The sessionId attribute provided by the web api service on succesfull autentication</param>
        /// <param name="userId">The userID attribute provided by the web api service on succesfull autentication</param>
        /// <returns>True if the web api service detects and authenticates the user, false otherwise</returns>
        public bool Autenticate(string username, string password, bool expireSession, out string sessionToken, out string userId, out TaskCompletion completionCode)
        {
            // Each RestApi error code is matched by exact ordinal comparison, so any code not
            // listed below, including null, falls through to WrongXML.
            string errorResponse;
            
            bool autenticationSuccessful = m_restApi.Login(username, password, expireSession, out errorResponse);

            if (autenticationSuccessful)
            {
                completionCode = TaskCompletion.Success;
                sessionToken = m_restApi.SessionToken;
                userId = m_restApi.UserId;
            }
            else
            {
                if (string.CompareOrdinal(errorResponse, RestApi.BadAutenticationErrorCode) == 0)
                {
                    completionCode = TaskCompletion.Failure;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
                {
                    completionCode = TaskCompletion.TimeOut;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
                {
                    completionCode = TaskCompletion.ServiceNotAvailable;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.NotVerifiedErrorCode) == 0)
                {
                    completionCode = TaskCompletion.NotVerified;
                }
                else
                {
                    completionCode = TaskCompletion.WrongXML;
                }
                // On failure both outputs are set to empty strings rather than null, so callers
                // can test Length without a null check.
                sessionToken = "";
                userId = "";
            }
            return autenticationSuccessful;
        }
        
        /// <summary>
        /// Restores the session
        /// </summary>
        public void RestoreSession(string userId, string sessionId)
        {
            // The download progress counter is reset before the session is restored, so a progress
            // figure left from an earlier session is not reported against the new one.
            m_restApi.BinaryDownloadProgress = 0L;
            m_restApi.RestoreSession(userId, sessionId);
        }

        /// <summary>
        /// Ends an authenticated session with the Web API service
        /// </summary>
        /// <param name="completionCode">The reason for failure or success of deautentication procedure</param>
        /// <returns>True if the autentication session is correctly ended, false otherwhise</returns>
        public bool Deautenticate(out TaskCompletion completionCode)
        {
            string errorResponse;

            bool deautenticationSuccessful = m_restApi.LogOff(out errorResponse);

            // Deautentication checks BadDeautenticationErrorCode, not the login error code, to map
            // a refused logoff to Failure.
            if (deautenticationSuccessful)
            {
                completionCode = TaskCompletion.Success;
            }
            else if (string.CompareOrdinal(errorResponse, RestApi.BadDeautenticationErrorCode) == 0)
            {
                completionCode = TaskCompletion.Failure;
            }
            else if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
            {
                completionCode = TaskCompletion.TimeOut;
            }
            else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
            {
                completionCode = TaskCompletion.ServiceNotAvailable;
            }
            else
            {
                completionCode = TaskCompletion.WrongXML;
            }
            return deautenticationSuccessful;
        }

        /// <summary>
        /// Allows preregistering a file that is meant to be uploaded
        /// </summary>
        /// <param name="announcePackageName">The package zip file name to be created</param>
        /// <param name="taskCompletionCode">The reason for failure or success of the announce procedure</param>
        /// <returns>True if announce succesfull, False otherwise</returns>
        public bool AnnounceUpload(string announcePackageName, out TaskCompletion taskCompletionCode)
        {
            // A wrong-id error is reported as SessionExpired, the same as an expired session, so
            // callers can handle both with a fresh login; any unlisted code becomes Failure.
            string errorResponse;
            bool successfulAnnouncement = m_restApi.AnnounceUpload(announcePackageName, out errorResponse);
            if (!successfulAnnouncement)
            {
                // Error in announce
                if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.TimeOut;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ErrorCodeWrongXML) == 0)
                {
                    taskCompletionCode = TaskCompletion.WrongXML;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ErrorNotAuthorized) == 0)
                {
                    taskCompletionCode = TaskCompletion.NotAuthorized;
                }
                else if (
                    (string.CompareOrdinal(errorResponse, RestApi.ErrorSessionExpired) == 0) ||
                    (string.CompareOrdinal(errorResponse, RestApi.WrongIdErrorCode) == 0))
                {
                    taskCompletionCode = TaskCompletion.SessionExpired;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.QuotaExccededErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.QuotaExceeded;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.ServiceNotAvailable;
                }
                else
                {
                    taskCompletionCode = TaskCompletion.Failure;
                }
            }
            else
            {
                taskCompletionCode = TaskCompletion.Success;
            }
            return successfulAnnouncement;            
        }

        /// <summary>
        /// Invokes the actual file uploading
        /// </summary>
        /// <param name="carrierPackage">The zip file name to be uploaded</param>
        /// <param name="isRemotePrinting">Print Remotely indication</param>
        public void StartUpload(string carrierPackage, bool isRemotePrinting)
        {
            // The upload runs asynchronously; GetUploadProgress and UploadSucessfull are used to
            // follow it, and CompleteUpload is called once it has finished.
            m_restApi.StartAsyncUpload(carrierPackage, isRemotePrinting);
        }

        /// <summary>
        /// Gets the file uploading progress
        /// </summary>
        /// <returns>File uploading progress</returns>
        public long GetUploadProgress()
        {
            return m_restApi.GetUploadProgess();
        }

        /// <summary>
        /// Checks if uploading is successful
        /// </summary>
        /// <returns>Is upload successful</returns>
        public bool UploadSucessfull()
        {
            return m_restApi.UploadSuccessful();
        }

        /// <summary>
        /// Switches from file uploading state to file print state
        /// </summary>
        /// <param name="fileUuid">The identifier returned for the uploaded file</param>
        /// <param name="taskCompletionCode">The reason for failure or success</param>
        /// <returns>Unify Upload Complete Error Code</returns>
        public bool CompleteUpload(out string fileUuid, out TaskCompletion taskCompletionCode)
        {
            // fileUuid stays empty on every failure path and only receives the service response on
            // success.
            fileUuid = string.Empty;
            string errorResponse;
            string completeUploadResponse;
            bool successfulCompleteUpload = m_restApi.CompleteUpload(out completeUploadResponse, out errorResponse);
            if (!successfulCompleteUpload)
            {
                if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.TimeOut;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ErrorCodeWrongXML) == 0)
                {
                    taskCompletionCode = TaskCompletion.WrongXML;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.ServiceNotAvailable;
                }
                else
                {
                    taskCompletionCode = TaskCompletion.Failure;
                }
            }
            else
            {
                fileUuid = completeUploadResponse;
                taskCompletionCode = TaskCompletion.Success;
            }
            return successfulCompleteUpload;
        }

        /// <summary>
        /// Cancels file uploading
        /// </summary>
        /// <param name="taskCompletionCode">The reason for failure or success</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool CancelUpload(out TaskCompletion taskCompletionCode)
        {
            string errorResponse;
            bool successfulCancelUpload = m_restApi.CancelUpload(out errorResponse);
            if (!successfulCancelUpload)
            {
                if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.TimeOut;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ErrorCodeWrongXML) == 0)
                {
                    taskCompletionCode = TaskCompletion.WrongXML;
                }
                else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
                {
                    taskCompletionCode = TaskCompletion.ServiceNotAvailable;
                }
                else
                {
                    taskCompletionCode = TaskCompletion.Failure;
                }
            } 
            else
            {
                taskCompletionCode = TaskCompletion.Success;
            }
            return successfulCancelUpload;
        }

        /// <summary>
        /// Gets the contact list for the logged user and available servers
        /// </summary>
        /// <param name="contactsTicket">The returned XML with the contact list</param>
        /// <param name="completionCode">The reason for failure or success</param>
        /// <returns>true if successfull, false otherwise</returns>
        public bool GetContactList(out string contactsTicket, out TaskCompletion completionCode)
        {
            // Success here depends on the returned contact XML being non-empty, not just on the
            // absence of a known error code.
            string errorResponse;
            contactsTicket = m_restApi.GetContactList(out errorResponse);
            if (string.CompareOrdinal(errorResponse, RestApi.TimeOutErrorCode) == 0)
            {
                completionCode = TaskCompletion.TimeOut;
            }
            else if (string.CompareOrdinal(errorResponse, RestApi.ErrorCodeWrongXML) == 0)
            {
                completionCode = TaskCompletion.WrongXML;
            }
            else if (string.CompareOrdinal(errorResponse, RestApi.ServiceNotAvailableErrorCode) == 0)
            {
                completionCode = TaskCompletion.ServiceNotAvailable;
            }
            else
            {
                // An empty contact list with no recognised error is reported as Failure.
                completionCode = contactsTicket.Length > 0 ? TaskCompletion.Success : TaskCompletion.Failure;
            }
            return completionCode == TaskCompletion.Success;
        }

        /// <summary>
        /// Executes a request by using the RestApi commands and the already established session
        /// </summary>        
        /// <param name="request">The service related info of the request</param>
        /// <param name="result">The response returned by the service</param>
        public bool ExecuteRestApiGet(string request, out string result)
        {
            return m_restApi.GetXMLFromGet(request, out result);
        }

        /// <summary>
        /// Executes a post request by using the RestApi commands and the already established session
        /// </summary>        
        /// <param name="request">The service related info of the request</param>
        /// <param name="fields">The fields to be included in the post request body</param>
        /// <param name="result">The response returned by the service</param>
        public bool ExecuteRestApiPost(string request, Dictionary<string, string> fields, out string result)
        {
            return m_restApi.GetXmlFromPost(request, fields, out result);
        }

        /// <summary>
        /// Starts a binary download by using the RestApi commands and the already established session
        /// </summary>        
        /// <param name="resourceUrl">The resource to be downloaded</param>
        public void ExecuteBinaryRestApiGetStart(string resourceUrl)
        {
            if (!Directory.Exists(Definitions.HPrintPackagesFolder() + "\\Downloads"))
                Directory.CreateDirectory(Definitions.HPrintPackagesFolder() + "\\Downloads");

            // The name has no zero padding, so different times can give the same name: 2024-1-11
            // 10:05:03 and 2024-11-1 10:05:03 both give "2024111100503.dat"-style collisions, and
            // two downloads in the same second share a name.
            var timeStamp = DateTime.Now.ToLocalTime();
            var templateFilename =
                            timeStamp.Year.ToString(CultureInfo.InvariantCulture) +
                            timeStamp.Date.Month.ToString(CultureInfo.InvariantCulture) +
                            timeStamp.Day.ToString(CultureInfo.InvariantCulture) +
                            timeStamp.Hour.ToString(CultureInfo.InvariantCulture) +
                            timeStamp.Minute.ToString(CultureInfo.InvariantCulture) +
                            timeStamp.Second.ToString(CultureInfo.InvariantCulture) +
                        ".dat";

            m_restApi.StartAsyncBinaryDownload(resourceUrl, string.Format("{0}\\{1}\\{2}", Definitions.HPrintPackagesFolder(), "Downloads", templateFilename));
        }

        /// <summary>
        /// Retrieves the download progress within the Rest Api
        /// </summary>
        /// <param name="progress">The allocated buffer to store the output response containing progress</param>
        public bool ExecuteBinaryRestApiGetProgress(out string progress)
        {
            // Progress is a whole percentage; when the total size is still unknown (0) it reports
            // "0" to avoid dividing by zero. For example 512 of 2048 bytes gives "25".
            progress = m_restApi.BinaryDownloadTotalBytes == 0
                           ? "0"
                           : (m_restApi.BinaryDownloadProgress*100/m_restApi.BinaryDownloadTotalBytes).ToString(
                               CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Retrieves the download result within the Rest Api
        /// </summary>
        /// <param name="result">The allocated buffer to store the output response containing the last downloaded file</param> 
        public bool ExecuteBinaryRestApiGetResult(out string result)
        {
            // Busy-waits without sleeping until the progress counter reaches the total, so this
            // call blocks the calling thread for the whole download.
            while (m_restApi.BinaryDownloadProgress < m_restApi.BinaryDownloadTotalBytes)
                /* wait for download end */;

            // The downloaded path and original file name are kept in fields as well as written
            // into the returned XML.
            if (m_restApi.BinaryDownloadSuccessful(out m_lastDownloadedFile, out m_lastOriginalDownloadedFilename))
            {
                var swriter = new StringWriter();
                var tWriter = new XmlTextWriter(swriter);

                tWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");

                tWriter.WriteStartElement("binaryStream");
                tWriter.WriteStartElement("file");
                tWriter.WriteString(m_lastDownloadedFile);
                tWriter.WriteEndElement();
                tWriter.WriteStartElement("originalFileName");
                tWriter.WriteString(m_lastOriginalDownloadedFilename);
                tWriter.WriteEndElement();
                tWriter.WriteEndElement();

                result = swriter.ToString();
                return true;
            }
            result = string.Empty;
            return false;
        }

        
        /// <summary>
        /// Retrieves remote printing status as a general, print completed or print failed code
        /// </summary>
        public string GetRemotePrintStatus(string userId, string sessionToken, string eventId, out string printerName)
        {
            // Builds "/{userId}/events/{eventId}/info"; the session token is sent in the POST
            // body, not in the path.
            var requestStatus = "/" + userId + "/" + "events" + "/" + eventId + "/" + "info";
            printerName = string.Empty;

            string res;
            var dataToPost = new Dictionary<string, string> {{"sessionToken", sessionToken}};
            m_restApi.GetXmlFromPost(requestStatus, dataToPost, out res);
            
            var doc = new XmlDocument();
            // Setting XmlResolver to null stops the document from resolving external DTDs or
            // entities while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(res);

            var node = doc.SelectSingleNode("/map/event/jobStatus");

            // "N/A" is returned when the response has no jobStatus; printerName then stays empty.
            if (node == null) return "N/A";

            var pNode = doc.SelectSingleNode("/map/event/printerName");
            if (pNode != null) printerName = pNode.InnerText;

            return node.InnerText;
        }

        #endregion
    }
}
