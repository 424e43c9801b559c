using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace ServiceRestApi
{
    /// <summary>
    /// API access to the online web services.
	/// Services;
	/// - Generates a new session id and logs it in
	/// - Logs out of a session
	/// - Sends an announcement for upload
	/// - Uploads a file
	/// - Cancels an announced upload operation
	/// - Completes an announced upload operation
	/// - Gets the contact list
    /// </summary>
    public class RestApi : IRestApi
    {


        /// <summary>
        /// These codes sit beside the codes the server returns in its "code" entry; callers compare
        /// errorCode against both kinds.
        /// </summary>
        public static string AlreadyInErrorCode = "AlreadyIn";
        public static string BadDeautenticationErrorCode = "BadDeautentication";
        public static string BadAutenticationErrorCode = "BadAuthentication";
        public static string NotVerifiedErrorCode = "NotVerified";
        public static string TimeOutErrorCode = "TimeOut";
        public static string ErrorCodeWrongXML = "WrongXMLAnswer";
        public static string ErrorNotAuthorized = "NotAuthorized";
        public static string ErrorSessionExpired = "SessionExpired";
        public static string QuotaExccededErrorCode = "QuotaExceeded";
        public static string WrongIdErrorCode = "WrongSessionID";
        public static string UnknownErrorCode = "Unknown";
        public static string ServiceNotAvailableErrorCode = "ServiceNotAvailable";

        private const string LoginApi = @"/login";
        private const string LogoutApi = @"/logout";
        private const string AnnounceUploadApi = @"/announceupload";
        private const string ExecuteUploadApi = @"/upload";
        private const string CompleteUploadApi = @"/complete";
        private const string ContactsApi = @"/contacts/@all";
        private const string CancelApi = @"/cancel";

        // This refers to the root path used in the hosting service for this rest api
        private const string RestApiPath = @"heleni";

        private readonly string m_serviceUri;
        private readonly IWebApi m_webApi;

        // Currently active session
        private Session m_currentSession;

        // Parameters for the Upload operation
        private UploadParams m_uploadParams;

        // Background upload and its results
        private BackgroundWorker m_uploadWorker;

        private bool m_lastUploadSucessfull;
        
        private bool m_uploadInProgress;

        // Background download and its results
        private BackgroundWorker m_downloadWorker;

        /// <summary>
        /// BackgroundWorker passes a single argument object, so both upload inputs travel together
        /// in this struct.
        /// </summary>
        private struct UploadParamsForThread
        {
            public string CarrierPackage;
            public bool IsRemotePrinting;
        }

        private bool m_lastDownloadSucessfull;

        private string m_lastDownloadFilename;

        private string m_lastDownloadOriginalFilename;

        private bool m_downloadInProgress;

        public long BinaryDownloadProgress
        {
            get
            {
                return m_webApi.BinaryDownloadProgress;
            }
            set
            {
                m_webApi.BinaryDownloadProgress = value;
            }
        }

        public long BinaryDownloadTotalBytes
        {
            get
            {
                return m_webApi.BinaryDownloadTotalBytes;
            }
            // The setter discards the value; the total comes only from the web layer.
            set
            {
            }
        }

        public RestApi(string serviceUri, IWebApi webApi, bool disableSsl)
        {
            // Every request URI starts from this value, so the scheme is fixed for the life of the
            // instance.
            m_serviceUri = SetProtocolAtUri(serviceUri, disableSsl);
            m_webApi = webApi;
            // An empty Session starts invalid with the code ServiceNotAvailable, so calls made
            // before Login report that code.
            m_currentSession = new Session(null);
            // An empty UploadParams has an empty authorization token, so the first AnnounceUpload
            // sends none.
            m_uploadParams = new UploadParams(null);
            m_uploadWorker = null;
            m_lastUploadSucessfull = false;
            m_uploadInProgress = false;
            m_lastDownloadSucessfull = false;
            m_downloadInProgress = false;

            // The login URI has no user segment, so it can be built before any session exists.
            m_webApi.DisplaySessionInfo(GetUri(LoginApi));
        }
            
        public string SessionToken
        {
            get
            {
                return m_currentSession.SessionToken;
            }
        }

        public string UserId
        {
            get
            {
                return m_currentSession.UserId;
            }
        }

        /// <summary>
        /// Makes sure that the protocol provided for the URI target is enabled.
        /// Then drops the protocol
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="disableSsl"></param>
        /// <returns></returns>
        private static string SetProtocolAtUri(string serviceUri, bool disableSsl)
        {
            string uriWithoutProtocol;

            if (serviceUri.StartsWith(@"http://"))
            {
                uriWithoutProtocol = serviceUri.Remove(0, @"http://".Length);
            }
            else
            {
                if (serviceUri.StartsWith(@"https://"))
                {
                    uriWithoutProtocol = serviceUri.Remove(0, @"https://".Length);
                }
                else
                {
                    uriWithoutProtocol = serviceUri;
                }
            }

            if (disableSsl)
            {
                return @"http://" + uriWithoutProtocol;
            }
            else
            {
                return @"https://" + uriWithoutProtocol;
            }
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="expireSession"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public bool Login(string username, string password, bool expireSession, out string errorCode)
        {
            // Build up post fields
            Dictionary<string, string> postFields = new Dictionary<string, string>();
            Dictionary<string, bool> displayParamValue = new Dictionary<string, bool>();

            postFields["username"] = username;
            displayParamValue["username"] = true;

            postFields["password"] = password;
            // The password alone is masked in the traces; every value is URL encoded.
            displayParamValue["password"] = false;

            postFields["sessionExpire"] = expireSession ? @"Y" : @"N";
            displayParamValue["sessionExpire"] = true;

            // The previous session is replaced even when login fails, so a failed Login leaves the
            // client logged out.
            m_currentSession = new Session(m_webApi.SimplePost(GetUri(LoginApi), postFields, displayParamValue));
            errorCode = m_currentSession.SessionCode;

            return m_currentSession.Valid;
        }


        /// <summary>
        /// The ids are taken as given with no server check; the session counts as valid until a
        /// request fails.
        /// </summary>
        public void RestoreSession(string userId, string sessionId)
        {
            m_currentSession = new Session(sessionId, userId);
        }

        /// <summary>
        /// Logoff
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public bool LogOff(out string errorCode)
        {
            if (m_currentSession.Valid)
            {
                // Build up post fields
                Dictionary<string, string> postFields = new Dictionary<string, string>();
                Dictionary<string, bool> displayParamValue = new Dictionary<string, bool>();

                postFields["sessionToken"] = m_currentSession.SessionToken;
                displayParamValue["sessionToken"] = true;

                bool logOffSucessfull = ValidOperation(m_webApi.SimplePost(GetUri(m_currentSession.UserId, LogoutApi), postFields, displayParamValue), out errorCode);
                if (logOffSucessfull)
                {
                    // The session is cleared only when the server confirms; on failure the token
                    // is kept so the logout can be retried.
                    m_currentSession.Reset();
                }
                return logOffSucessfull;
            }
            else
            {
                errorCode = m_currentSession.SessionCode;
                return false;
            }
        }

        /// <summary>
        /// Announce the start of an upload operation.
        /// 
        /// It returns the autorization token to be used with the upload package.
        /// </summary>
        /// <param name="announcePackage"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public bool AnnounceUpload(string announcePackage, out string errorCode)
        {
            if (m_currentSession.Valid)
            {
                // Build up post fields
                Dictionary<string, string> postFields = new Dictionary<string, string>();

                postFields["sessionToken"] = m_currentSession.SessionToken;

                // Once an announce has been accepted, the next announce sends that earlier
                // authorization token back.
                if (m_uploadParams.AuthorizationToken.Length > 0)
                {
                    postFields["authorizationToken"] = m_uploadParams.AuthorizationToken;
                }

                // The upload parameters are replaced whatever the outcome, so a rejected announce
                // drops the earlier tokens.
                m_uploadParams = new UploadParams(m_webApi.FilePost(GetUri(m_currentSession.UserId, AnnounceUploadApi), postFields, @"announcementPackage", announcePackage));

                errorCode = m_uploadParams.ErrorCode;

                return m_uploadParams.Accepted;
            }
            else
            {
                errorCode = m_currentSession.SessionCode;
                return false;
            }
        }


        /// <summary>
        /// Asynchronous upload of a document
        /// </summary>
        /// <param name="carrierPakage"></param>
        public void StartAsyncUpload(string carrierPakage, bool isRemotePrinting)
        {
            // A new worker is created on each call; starting a second upload before the first ends
            // puts two workers on the shared fields.
            m_uploadWorker = new BackgroundWorker();
            m_uploadWorker.DoWork += UploadDoWork;
            // This is set before the worker runs so that UploadSuccessful, called at once, still
            // waits.
            m_uploadInProgress = true;
            // Progress is reset before starting because CancelUpload waits for it to return to
            // zero.
            m_webApi.UploadProgress = 0;
            // Note: we need to construct a struct because we pass more than one value as argument
            m_uploadWorker.RunWorkerAsync(new UploadParamsForThread { CarrierPackage = carrierPakage, IsRemotePrinting = isRemotePrinting });
        }


        /// <summary>
        /// Gets the upload progress
        /// </summary>
        /// <returns></returns>
        public long GetUploadProgess()
        {
            return m_webApi.UploadProgress;
        }


        /// <summary>
        /// Cancel an upload operation currently in progress
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public bool CancelUpload(out string errorCode)
        {
            // Cancel the http communication
            m_webApi.CancelFilePost();

            // Wait until the upload progress is reset, or the upload is over when the cancel came
            // after its last bytes
            while (m_webApi.UploadProgress != 0 && m_uploadInProgress)
            {
                System.Threading.Thread.Sleep(10);
            }
            // An upload that ended by itself, whether it sent bytes or none, never saw the request:
            // it must not abort the next post.
            if (!m_uploadInProgress)
            {
                m_webApi.ClearCancelFilePost();
            }

            // Build up post fields
            Dictionary<string, string> postFields = new Dictionary<string, string>();
            Dictionary<string, bool> displayParamValue = new Dictionary<string, bool>();

            // The cancel request is sent without checking that the session or announce are valid,
            // so empty tokens may be posted.
            postFields["sessionToken"] = m_currentSession.SessionToken;
            displayParamValue["sessionToken"] = true;

            postFields["authorizationToken"] = m_uploadParams.AuthorizationToken;
            displayParamValue["authorizationToken"] = true;

            return ValidOperation(m_webApi.SimplePost(GetUri(m_currentSession.UserId, m_uploadParams.CompletionToken, CancelApi), postFields, displayParamValue), out errorCode);
        }

        /// <summary>
        /// Checks if the last upload operation was successfull
        /// </summary>
        /// <returns></returns>
        public bool UploadSuccessful()
        {
            // Make sure it has ended
            while (m_uploadInProgress)
            {
                System.Threading.Thread.Sleep(10);
            }

            return m_lastUploadSucessfull;
        }

        /// <summary>
        /// Completes an upload operation for the current upload parameters
        /// </summary>
        /// <returns>The file unique identifier</returns>
        public bool CompleteUpload(out string fileUuid, out string errorCode)
        {
            fileUuid = string.Empty;
            if (m_currentSession.Valid)
            {
                // Accepted refers to the last announce only; whether the upload itself succeeded
                // is not checked here.
                if (m_uploadParams.Accepted)
                {
                    // Build up post fields
                    Dictionary<string, string> postFields = new Dictionary<string, string>();
                    Dictionary<string, bool> displayParamValue = new Dictionary<string, bool>();

                    postFields["sessionToken"] = m_currentSession.SessionToken;
                    displayParamValue["sessionToken"] = true;

                    postFields["authorizationToken"] = m_uploadParams.AuthorizationToken;
                    displayParamValue["authorizationToken"] = true;

                    // The uuid is filled only after a successful background upload; otherwise it
                    // stays empty.
                    fileUuid = m_uploadParams.FileUuid;
                    return ValidOperation(m_webApi.SimplePost(GetUri(m_currentSession.UserId, m_uploadParams.CompletionToken, CompleteUploadApi), postFields, displayParamValue), out errorCode);
                }
                else
                {
                    errorCode = m_uploadParams.ErrorCode;
                    return false;
                }
            }
            else
            {
                errorCode = m_currentSession.SessionCode;
                return false;
            }
        }

        /// <summary>
        /// Get the complete contact list.
        /// 
        /// Returns emply string on error
        /// </summary>
        public string GetContactList(out string errorCode)
        {
            if (m_currentSession.Valid)
            {
                // A null answer means no parseable XML came back and is reported as
                // WrongXMLAnswer.
                XmlDocument ans = m_webApi.XmlGet(GetUri(m_currentSession.UserId, ContactsApi));
                if (ans != null)
                {
                    if (ValidContacts(ans, out errorCode))
                    {
                        return ans.InnerXml;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    errorCode = ErrorCodeWrongXML;
                    return string.Empty;
                }
            }
            else
            {
                errorCode = m_currentSession.SessionCode;
                return string.Empty;
            }
        }

        /// <summary>
        /// Last download was succesfull
        /// </summary>
        /// <param name="downloadedFilename"></param>
        /// <returns></returns>
        public bool BinaryDownloadSuccessful(out string downloadedFilename, out string originalDownloadedFilename)
        {
            // Make sure it has ended
            while (m_downloadInProgress)
            {
                System.Threading.Thread.Sleep(10);
            }

            downloadedFilename = m_lastDownloadFilename;
            originalDownloadedFilename = m_lastDownloadOriginalFilename;
            return m_lastDownloadSucessfull;
        }

        /// <summary>
        /// Get an XML document from a Get operation.
        /// 
        /// The request has to be a rest API URI.
        /// The resulting answer is returned as a string. Xml document is tested 
        /// to be valid, but no testing is done on the inner content.
        /// </summary>
        public bool GetXMLFromGet(string request, out string result)
        {
            // The request is joined straight after the root path, so it needs its own leading "/".
            XmlDocument ans = m_webApi.XmlGet(GetUri(request));
            if (ans != null)
            {
                result = ans.InnerXml;
                return true;
            }
            result = string.Empty;
            return false;
        }

        /// <summary>
        /// Get an XML document from a Post operation.
        /// 
        /// The request has to be a rest API URI.
        /// The resulting answer is returned as a string. Xml document is tested 
        /// to be valid, but no testing is done on the inner content.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="result"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public bool GetXmlFromPost(string request, Dictionary<string, string> fields, out string result)
        {
            Dictionary<string, bool> displayParamValue = new Dictionary<string, bool>();
            // Every field is shown in the traces; all are URL encoded when the post is built.
            foreach (var p in fields)
            {
                displayParamValue[p.Key] = true;
            }

            XmlDocument ans = m_webApi.SimplePost(GetUri(request), fields, displayParamValue);

            if (ans != null)
            {
                result = ans.InnerXml;
                return true;
            }
            result = string.Empty;
            return false;
        }

        /// <summary>
        /// Download the resource pointed out in the background.
        /// 
        /// The resource is a rest API path, it is completed to a full URI internally.
        /// 
        /// The outputFile is a suggestion for the file output. It is also a 
        /// way to tell the class the root where to download to.
        /// </summary>
        public void StartAsyncBinaryDownload(string resourceUri, string outputFile)
        {
            m_downloadWorker = new BackgroundWorker();
            m_downloadWorker.DoWork += DownloadDoWork;
            // Progress is reset and the flag set before the worker starts, so a waiting caller
            // cannot read the old state.
            m_webApi.BinaryDownloadProgress = 0;
            m_downloadInProgress = true;
            Dictionary<string, string> args = new Dictionary<string, string>();
            args["resourceUri"] = resourceUri;
            args["outputFile"] = outputFile;
            m_downloadWorker.RunWorkerAsync(args);
        }

        /// <summary>
        /// Get the download progress
        /// </summary>
        /// <returns></returns>
        public long GetBinaryDownloadProgress()
        {
            return m_webApi.BinaryDownloadProgress;
        }

        // ====================================================
        // PRIVATE API
        // ====================================================

        private void UploadDoWork(object sender, DoWorkEventArgs e)
        {
            UploadParamsForThread args = (UploadParamsForThread)e.Argument;
            string carrierPackage = args.CarrierPackage;
            // Cleared first so a skipped upload, with no valid session or accepted announce,
            // reports failure.
            m_lastUploadSucessfull = false;

            if (m_currentSession.Valid && m_uploadParams.Accepted)
            {
                // Build up post fields
                Dictionary<string, string> postFields = new Dictionary<string, string>();

                postFields["sessionToken"] = m_currentSession.SessionToken;
                postFields["authorizationToken"] = m_uploadParams.AuthorizationToken;
                if (args.IsRemotePrinting)
                {
                    postFields["remoteprinting"] = "true";
                }
                else
                {
                    postFields["remoteprinting"] = "false";
                }

                string errorCode;
                var ans = m_webApi.FilePost(GetUri(m_currentSession.UserId, m_uploadParams.CompletionToken, ExecuteUploadApi), postFields, @"package", carrierPackage);
                m_lastUploadSucessfull = ValidOperation(ans, out errorCode);
                if (m_lastUploadSucessfull)
                {
                    // FileUuid is the only field of UploadParams that can change, and
                    // CompleteUpload reads it later.
                    m_uploadParams.FileUuid = GetFileUuid(ans);
                }
            }

            // Clearing this releases UploadSuccessful, so the success flag and uuid are written
            // before it.
            m_uploadInProgress = false;
        }

        private void DownloadDoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<string, string> args = (Dictionary<string, string>)e.Argument;
            string resourceUri = (string)args["resourceUri"];
            string outputFile = (string)args["outputFile"];

            m_lastDownloadSucessfull = false;
            string originalDownloadedFileName = string.Empty;
            // The web layer may change outputFile to the actual path, and it fills in the
            // server-side file name.
            m_webApi.BinaryGet(GetUri(resourceUri), ref outputFile, ref originalDownloadedFileName);
            // Success is set once BinaryGet returns, whatever the web layer did.
            m_lastDownloadSucessfull = true;
            m_lastDownloadFilename = outputFile;
            m_lastDownloadOriginalFilename = originalDownloadedFileName;
            // Cleared last so BinaryDownloadSuccessful never reads half-written file names.
            m_downloadInProgress = false;
        }

        /// <summary>
        /// Checks the status and error code of an upload operation
        /// </summary>
        /// <param name="restAnswer"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        private static bool ValidOperation(XmlDocument restAnswer, out string errorCode)
        {
            // A null answer gives false with an empty error code, so callers cannot tell it apart
            // by the code.
            bool valid = false;
            errorCode = string.Empty;

            if (restAnswer != null)
            {
                XmlNode status = restAnswer.SelectSingleNode(@"/map/entry[@key='status']");
                if (status != null)
                {
                    // Only the exact text "1" counts as success; " 1" or "true" fail.
                    if (string.CompareOrdinal(status.InnerText, @"1") == 0)
                    {
                        valid = true;
                    }
                    else
                    {
                        XmlNode code = restAnswer.SelectSingleNode(@"/map/entry[@key='code']");
                        errorCode = code != null ? code.InnerText : ErrorCodeWrongXML;
                    }
                }
                else
                {
                    errorCode = ErrorCodeWrongXML;
                }
            }

            return valid;
        }

        private string GetFileUuid(XmlDocument restAnswer)
        {
            string fileUuid = string.Empty;
            if (restAnswer != null)
            {
                XmlNode uuid = restAnswer.SelectSingleNode(@"/map/entry[@key='fileUUID']");
                if (uuid != null)
                {
                    fileUuid = uuid.InnerText;
                }
            }
            return fileUuid;
        }

        private static bool ValidContacts(XmlDocument restAnswer, out string errorCode)
        {
            // For the contact list, a status entry means an error, because a good answer is a
            // response document with no status map.
            XmlNode status = restAnswer.SelectSingleNode(@"/map/entry[@key='status']");
            if (status != null)
            {
                XmlNode code = restAnswer.SelectSingleNode(@"/map/entry[@key='code']");
                errorCode = code != null ? code.InnerText : RestApi.ErrorCodeWrongXML;
                return false;
            }
            else
            {
                // A good contact answer is recognised only by the totalResults element.
                XmlNode code = restAnswer.SelectSingleNode(@"/response/totalResults");
                if (code != null)
                {
                    errorCode = string.Empty;
                    return true;
                }
                else
                {
                    errorCode = RestApi.ErrorCodeWrongXML;
                    return false;
                }
            }
        }

        /// <summary>
        /// Completes the URI for a generic operation
        /// </summary>
        /// <param name="Api"></param>
        /// <returns></returns>
        private string GetUri(string api)
        {
            StringBuilder result = new StringBuilder(m_serviceUri);
            result.Append(@"/" + RestApiPath);
            result.Append(api);
            return result.ToString();
        }

        /// <summary>
        /// Completes the URI for an operation
        /// </summary>
        /// <param name="Api"></param>
        /// <returns></returns>
        private string GetUri(string userId, string api)
        {
            // Gives service/heleni/userId/api; with an empty user id the path holds "//".
            StringBuilder result = new StringBuilder(m_serviceUri);
            result.Append(@"/" + RestApiPath);
            result.Append(@"/" + userId);
            result.Append(api);
            return result.ToString();
        }

        /// <summary>
        /// Completes the URI for an operation that requires the completion token
        /// </summary>
        /// <param name="Api"></param>
        /// <returns></returns>
        private string GetUri(string userId, string completionToken, string api)
        {
            StringBuilder result = new StringBuilder(m_serviceUri);
            result.Append(@"/" + RestApiPath);
            result.Append(@"/" + userId);
            result.Append(@"/" + completionToken);
            result.Append(api);
            return result.ToString();
        }
    }
}
