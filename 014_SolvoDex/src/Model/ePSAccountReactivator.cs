using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace SolvoDex.Model
{
    /// <summary>
    /// Asks the cloud to send a user's activation mail again: a POST of the user name to the
    /// server's /heleni/resendactivation, answered with a &lt;map&gt; whose "status" entry is 1
    /// when the mail is sent.
    /// </summary>
    public class ePSAccountReactivator
    {
        private readonly string m_userName;
        private readonly string m_server;
        private readonly string m_userAgent;

        public event EventHandler<ePSAccountReactivatorReponseEventArgs> ResponseReceived;

        public ePSAccountReactivator(string userName, string server, string userAgent)
        {
            m_userName = userName;
            m_server = server.StartsWith("http") ? server : "https://" + server;
            m_userAgent = userAgent;
        }

        public void SendRequestAsync()
        {
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = m_userAgent;
            client.UploadValuesCompleted += (sender, e) =>
            {
                bool success = false;
                if (e.Error == null)
                {
                    try
                    {
                        XElement status = XElement.Parse(Encoding.UTF8.GetString(e.Result)).Elements("entry")
                            .FirstOrDefault(entry => (string)entry.Attribute("key") == "status");
                        success = status != null && status.Value == "1";
                    }
                    catch (System.Xml.XmlException)
                    {
                    }
                }
                client.Dispose();
                if (ResponseReceived != null)
                {
                    ResponseReceived(this, new ePSAccountReactivatorReponseEventArgs(new ePSAccountReactivatorResponse(success)));
                }
            };
            client.UploadValuesAsync(new Uri(m_server.TrimEnd('/') + "/heleni/resendactivation"), new NameValueCollection { { "username", m_userName } });
        }
    }

    public class ePSAccountReactivatorResponse
    {
        public ePSAccountReactivatorResponse(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }

    public class ePSAccountReactivatorReponseEventArgs : EventArgs
    {
        public ePSAccountReactivatorReponseEventArgs(ePSAccountReactivatorResponse response)
        {
            Response = response;
        }

        public ePSAccountReactivatorResponse Response { get; private set; }
    }
}
