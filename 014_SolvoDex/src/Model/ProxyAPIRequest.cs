/*
 * Wraps calls to the cloud web API made through the IProxy. Each ProxyAPIRequest subclass fills a
 * RestApiCommand in Run and passes it to Send, which serializes it, waits for the XML reply, and
 * maps exceptions and refusals to Error. The subclass then reads its results from the reply, but
 * only on Success. BinaryFileAPIRequest drives the uploader's three-step binary download instead:
 * start, poll progress, then fetch the description of the downloaded file. It reports the outcome
 * both as a return value and through a FileDownloaded event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EldaRel;

namespace SolvoDex.Model
{
    /// <summary>
    /// The uploader's service as the print app reaches it (ProxyWrapper).
    /// </summary>
    public interface IProxy : IUploaderService
    {
    }

    public interface IRestApiCommandUri
    {
        void UseUserIDToken();
        void UseCompletionToken();
        string ShareID { set; }
        string PrinterID { set; }
        string EventID { set; }
        string FileID { set; }
        string Command { set; }
    }

    public interface IRestApiCommandFields
    {
        bool UseSessionToken { get; set; }
        string FieldsFileID { set; }
        void SetKeyValue(string key, string value);
        string GetValue(string key);
    }

    /// <summary>
    /// A request of the cloud's web API made through the uploader; the reply is XML, and a
    /// &lt;map&gt; whose "status" entry is 0 is a refusal.
    /// </summary>
    public abstract class ProxyAPIRequest
    {
        public enum RequestResult
        {
            Success,
            Error
        }

        protected readonly IProxy m_proxy;

        protected ProxyAPIRequest(IProxy proxy)
        {
            m_proxy = proxy;
        }

        public abstract RequestResult Run();

        /// <summary>
        /// response is null whenever an exception is caught, including for an unparsable reply;
        /// callers read it only on Success.
        /// </summary>
        protected RequestResult Send(RestApiCommand command, out XElement response)
        {
            response = null;
            try
            {
                string reply;
                m_proxy.Account_WebAPIRequest(command.ToXML(), out reply);
                response = XElement.Parse(reply);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Web API request failed: " + e);
                return RequestResult.Error;
            }
            // A reply that parses counts as a success unless IsRefusal says otherwise.
            return IsRefusal(response) ? RequestResult.Error : RequestResult.Success;
        }

        /// <summary>
        /// Looks only at direct entry children keyed "status". A map root holding such an entry
        /// with value 0 is a refusal; a status of 1, no status entry, or a root other than map
        /// counts as success.
        /// </summary>
        internal static bool IsRefusal(XElement response)
        {
            XElement status = response.Elements("entry").FirstOrDefault(entry => (string)entry.Attribute("key") == "status");
            return response.Name == "map" && status != null && status.Value == "0";
        }
    }

    /// <summary>
    /// One file of a cloud event.
    /// </summary>
    public class RemoteFileInfo
    {
        public string FileID { get; set; }
        public string FileName { get; set; }
        public string FileFormat { get; set; }
        public string Status { get; set; }
    }

    public class EventInfo
    {
        public EventInfo()
        {
            Files = new List<RemoteFileInfo>();
        }

        public List<RemoteFileInfo> Files { get; private set; }
    }

    /// <summary>
    /// The files of a cloud event: each &lt;file&gt; of the reply with its id, name, format and
    /// status.
    /// </summary>
    public class GetEventInfoAPIRequest : ProxyAPIRequest
    {
        public GetEventInfoAPIRequest(IProxy proxy)
            : base(proxy)
        {
        }

        public string EventID { get; set; }
        public EventInfo EventInfo { get; private set; }

        /// <summary>
        /// Sends a GET for the event with the session token and the user id token. On Error,
        /// EventInfo keeps whatever an earlier run left, or null if there was none.
        /// </summary>
        public override RequestResult Run()
        {
            var command = new RestApiCommand { Type = RestApiCommand.REQUEST_TYPE.GET, UseSessionToken = true };
            command.UseUserIDToken();
            command.EventID = EventID;
            XElement response;
            RequestResult result = Send(command, out response);
            if (result == RequestResult.Success)
            {
                EventInfo = new EventInfo();
                // Takes every file element at any depth. A missing id, name, format or status
                // child becomes null through the string cast.
                foreach (XElement file in response.Descendants("file"))
                {
                    EventInfo.Files.Add(new RemoteFileInfo
                    {
                        FileID = (string)file.Element("id"),
                        FileName = (string)file.Element("name"),
                        FileFormat = (string)file.Element("format"),
                        Status = (string)file.Element("status")
                    });
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Adds a contact to the signed-in user's contacts, or gives the contact of that e-mail
    /// address its names: a POST to the user's contacts with the address and the names.
    /// </summary>
    public class SetContactAPIRequest : ProxyAPIRequest
    {
        private readonly string m_email;
        private readonly string m_firstName;
        private readonly string m_lastName;

        public SetContactAPIRequest(IProxy proxy, string email, string firstName, string lastName)
            : base(proxy)
        {
            m_email = email;
            m_firstName = firstName;
            m_lastName = lastName;
        }

        public override RequestResult Run()
        {
            // The reply body is discarded: the result only tells whether the call failed or was
            // refused.
            var command = new RestApiCommand { Type = RestApiCommand.REQUEST_TYPE.POST, UseSessionToken = true };
            command.UseUserIDToken();
            command.Command = "contacts";
            command.SetKeyValue("email", m_email);
            command.SetKeyValue("firstName", m_firstName);
            command.SetKeyValue("lastName", m_lastName);
            XElement response;
            return Send(command, out response);
        }
    }

    /// <summary>
    /// The printers of the user's cloud account: each &lt;printer&gt; of the reply.
    /// </summary>
    public class GetPrinterListAPIRequest : ProxyAPIRequest
    {
        public GetPrinterListAPIRequest(IProxy proxy)
            : base(proxy)
        {
            // The list is created once, so each successful Run appends to it, and a second Run
            // adds the printers again.
            Printers = new List<RemotePrinterDesc>();
        }

        public List<RemotePrinterDesc> Printers { get; private set; }

        public override RequestResult Run()
        {
            var command = new RestApiCommand { Type = RestApiCommand.REQUEST_TYPE.GET, UseSessionToken = true };
            command.UseUserIDToken();
            command.Command = "printers";
            XElement response;
            RequestResult result = Send(command, out response);
            if (result == RequestResult.Success)
            {
                // Missing child elements become null fields of the descriptor.
                foreach (XElement printer in response.Descendants("printer"))
                {
                    Printers.Add(new RemotePrinterDesc((string)printer.Element("id"), (string)printer.Element("name"),
                        (string)printer.Element("model"), (string)printer.Element("serialNumber")));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Downloads a file through the uploader: the request is started, its progress polled until
    /// 100, then the reply names the file (&lt;binaryStream&gt;&lt;file&gt;PATH&lt;/file&gt;). A
    /// refusal of the cloud comes as the file's content, a &lt;map&gt; whose "status" is 0.
    /// </summary>
    public class BinaryFileAPIRequest
    {
        public class FileDownloadedEventArgs : EventArgs
        {
            public FileDownloadedEventArgs(bool wasDownloadedOk)
            {
                WasDownloadedOk = wasDownloadedOk;
            }

            public bool WasDownloadedOk { get; private set; }
        }

        protected readonly IProxy m_proxy;
        /// <summary>
        /// Reset to null at the start of each DownloadSync and set only when that download
        /// succeeds.
        /// </summary>
        private string m_returnedFile;

        public event EventHandler<FileDownloadedEventArgs> FileDownloaded;

        public BinaryFileAPIRequest(IProxy proxy)
        {
            m_proxy = proxy;
        }

        public string FileID { get; set; }
        public RestApiCommand RestApiCommand { get; set; }

        /// <summary>
        /// Blocks the calling thread, sleeping 100 ms between progress reads until the uploader
        /// reports at least 100. The file counts only if the description names an existing file
        /// that is not a refusal. Every failure, exceptions included, leaves the result null.
        /// </summary>
        public virtual bool DownloadSync()
        {
            m_returnedFile = null;
            try
            {
                m_proxy.Account_WebAPIBinaryRequest(RestApiCommand.ToXML());
                short progress;
                do
                {
                    Thread.Sleep(100);
                    m_proxy.Account_WebAPIBinaryProgress(out progress);
                } while (progress < 100);
                string description;
                m_proxy.Account_WebAPIBinaryDownload(out description);
                // Element looks only for a direct file child of the description's root.
                XElement file = XElement.Parse(description).Element("file");
                if (file != null && File.Exists(file.Value) && !IsRefusal(file.Value))
                {
                    m_returnedFile = file.Value;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Binary web API request failed: " + e);
            }
            bool ok = m_returnedFile != null;
            // Raised on success and failure alike, synchronously on the calling thread, once the
            // result is known.
            if (FileDownloaded != null)
            {
                FileDownloaded(this, new FileDownloadedEventArgs(ok));
            }
            return ok;
        }

        /// <summary>
        /// A downloaded file that is not XML makes XElement.Load throw XmlException and is
        /// accepted. Other exceptions, such as I/O errors, reach DownloadSync's catch and fail the
        /// download.
        /// </summary>
        private static bool IsRefusal(string file)
        {
            try
            {
                return ProxyAPIRequest.IsRefusal(XElement.Load(file));
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }

        public string GetPathToReturnedFile()
        {
            return m_returnedFile;
        }
    }

    public class DownloadJobAPIRequest : BinaryFileAPIRequest
    {
        public DownloadJobAPIRequest(IProxy proxy)
            : base(proxy)
        {
        }

        /// <summary>
        /// Builds a fresh GET downloadJob command carrying FileID as a field, replacing any command
        /// set before, then runs the base download.
        /// </summary>
        public override bool DownloadSync()
        {
            var command = new RestApiCommand { Type = RestApiCommand.REQUEST_TYPE.GET, UseSessionToken = true };
            command.UseUserIDToken();
            command.Command = "downloadJob";
            command.FieldsFileID = FileID;
            RestApiCommand = command;
            return base.DownloadSync();
        }

        /// <summary>
        /// Same value as GetPathToReturnedFile: null unless the last download succeeded.
        /// </summary>
        public string JobPath
        {
            get { return GetPathToReturnedFile(); }
        }
    }
}
