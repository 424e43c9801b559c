/*
 * Adapts a System.Net WebResponse to IWebResponse by forwarding the body stream and the content
 * length to the response given at construction, adding no logic of its own.
 */
using System.IO;
using System.Net;

namespace SolvoDex.Model.FirmwareUpgrade
{
    public class RealWebResponse : IWebResponse
    {
        private WebResponse response;

        public RealWebResponse(WebResponse response)
        {
            this.response = response;
        }

        public Stream GetResponseStream()
        {
            return response.GetResponseStream();
        }

        public long ContentLength
        {
            get
            {
                return response.ContentLength;
            }
        }
    }
}
