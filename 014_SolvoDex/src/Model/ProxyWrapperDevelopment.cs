/*
 * Answers the binary-download calls locally. It records the last request, reports progress 100 at
 * once, and returns a file description naming the test PDF or its first preview when the recorded
 * request matches the fixed expected one. Any other request gets an authentication-error map.
 * Other calls still go through the base class to the uploader.
 */
using System;

namespace SolvoDex.Model
{
    class ProxyWrapperDevelopment : ProxyWrapper
    {
        public static string AuthenticationErrorResponse = @"<?xml version=""1.0"" encoding=""UTF8""?><map><entry key=""status"">0</entry><entry key=""message"">Authentication Error</entry></map>";

        public ProxyWrapperDevelopment() : base()
        {
        }

        /// <summary>
        /// These members hide rather than override, so they run only when called through a
        /// ProxyWrapperDevelopment reference; calls through IProxy or ProxyWrapper reach the base
        /// versions.
        /// </summary>
        public new void Account_WebAPIBinaryRequest(string request)
        {
            mCurrentRequest = request;
        }

        public new void Account_WebAPIBinaryProgress(out short progress)
        {
            progress = 100;
        }

        public new void Account_WebAPIBinaryDownload(out string fileDescription)
        {
            // here is where we decide if we are in a real job or if we are in a preview
            if (mCurrentRequest == mExpectedRequest.Request)
            {
                fileDescription = @"<?xml version=""1.0"" encoding=""UTF8""?><binaryStream>" +
                            @"<file>" + mExpectedRequest.FilePath + @"</file>" +
                            @"</binaryStream>";
            }
            else if (mCurrentRequest == mExpectedRequest.PreviewRequests[0])       
            {
                fileDescription = @"<?xml version=""1.0"" encoding=""UTF8""?><binaryStream>" +
                            @"<file>" + mExpectedRequest.PreviewPaths[0] + @"</file>" +
                            @"</binaryStream>";
            }
            else
            {
                fileDescription = AuthenticationErrorResponse;
            }
        }

        private String mCurrentRequest = String.Empty;
        private readonly RealFileIDBinaryRequest mExpectedRequest = new RealFileIDBinaryRequest();
    }
}
