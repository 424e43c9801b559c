using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace TorleTec.Utils
{
    /// <summary>
    /// What the cloud answered to a request to send the account activation e-mail again.
    /// </summary>
    public class ePSAccountReactivatorResponse
    {
        public bool Success { get; set; }
    }

    public class ePSAccountReactivatorReponseEventArgs : EventArgs
    {
        public ePSAccountReactivatorReponseEventArgs(ePSAccountReactivatorResponse response)
        {
            Response = response;
        }

        public ePSAccountReactivatorResponse Response { get; private set; }
    }

    /// <summary>
    /// Asks the cloud's web API to send the activation e-mail of a not yet verified account again.
    /// The reply is an XML map whose "status" entry is 1 when the mail was sent.
    /// </summary>
    public class ePSAccountReactivator
    {
        private readonly string m_user;
        private readonly string m_serverUrl;
        private readonly string m_userAgent;

        public event EventHandler<ePSAccountReactivatorReponseEventArgs> ResponseReceived;

        /// <summary>
        /// serverUrl is the cloud's address, with or without its protocol; the uploader's "http"
        /// setting turns https into http, as for the client's other web API requests.
        /// </summary>
        public ePSAccountReactivator(string user, string serverUrl, string userAgent)
        {
            m_user = user;
            m_serverUrl = serverUrl;
            m_userAgent = userAgent;
        }

        /// <summary>
        /// Sends the request on a pool thread; ResponseReceived is raised there.
        /// </summary>
        public void SendRequestAsync()
        {
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = m_userAgent;
            client.UploadValuesCompleted += (sender, e) =>
            {
                bool success = false;
                try
                {
                    XElement reply = XElement.Parse(Encoding.UTF8.GetString(e.Result));
                    foreach (XElement entry in reply.Elements("entry"))
                    {
                        if ((string)entry.Attribute("key") == "status")
                        {
                            success = entry.Value == "1";
                        }
                    }
                }
                catch (Exception)
                {
                }
                client.Dispose();
                EventHandler<ePSAccountReactivatorReponseEventArgs> handler = ResponseReceived;
                if (handler != null)
                {
                    handler(this, new ePSAccountReactivatorReponseEventArgs(new ePSAccountReactivatorResponse { Success = success }));
                }
            };
            client.UploadValuesAsync(new Uri(ServerAddress() + "/heleni/public/resendactivation"), "POST", new NameValueCollection { { "username", m_user } });
        }

        private string ServerAddress()
        {
            string address = m_serverUrl.Contains("://") ? m_serverUrl.Substring(m_serverUrl.IndexOf("://") + 3) : m_serverUrl;
            using (RegistryKey settings = Registry.CurrentUser.OpenSubKey(@"Software\MellaDor\HPrintUploader"))
            {
                bool http = settings != null && Convert.ToInt32(settings.GetValue("http", 0)) == 1;
                return (http ? "http://" : "https://") + address.TrimEnd('/');
            }
        }
    }
}
