/*
 * Defines two client contracts and implements the HTTP one as WebApi: form POSTs, multipart file
 * uploads, GETs parsed as XML, and binary downloads to disk, with every step optionally traced to
 * a TracesConsole. Each public WebApi call builds an HttpWebRequest through GetHttpRequest, sends
 * any body through GetOutputStream, and reads the reply through GetWebResponse or GetResponse.
 * These helpers log a failure and return null instead of throwing. Uploads and downloads move data
 * in 64 KiB chunks and record progress in counters that callers read. Cancellation flags are
 * checked between chunks and stay set until a transfer consumes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace ServiceRestApi
{
    /// <summary>
    /// Session-level client contract: login, session restore and logoff, an upload lifecycle with
    /// progress and cancel, a contact list, an asynchronous binary download with progress, and raw
    /// XML GET/POST. Several members report failure through a bool result plus an out error code
    /// instead of throwing.
    /// </summary>
    public interface IRestApi
    {
        string SessionToken { get; }
        string UserId { get; }
        bool Login(string username, string password, bool expireSession, out string errorCode);
        void RestoreSession(string userId, string sessionId);
        bool LogOff(out string errorCode);
        bool AnnounceUpload(string announcePackage, out string errorCode);
        void StartAsyncUpload(string carrierPakage, bool isRemotePrinting);
        long GetUploadProgess();
        bool UploadSuccessful();
        bool CompleteUpload(out string fileUuid, out string errorCode);
        bool CancelUpload(out string errorCode);
        string GetContactList(out string errorCode);
        void StartAsyncBinaryDownload(string resourceUri, string outputFile);
        long BinaryDownloadProgress { get; set; }
        long BinaryDownloadTotalBytes { get; set; }
        bool BinaryDownloadSuccessful(out string downloadedFilename, out string originalOutputFile);
        bool GetXMLFromGet(string request, out string result);
        bool GetXmlFromPost(string request, Dictionary<string, string> fields, out string result);
    }

    /// <summary>
    /// Transport contract implemented by WebApi below. Progress counters are read-write so callers
    /// can reset them between transfers. Failed XML requests come back as null documents.
    /// </summary>
    public interface IWebApi
    {
        void DisplaySessionInfo(string apiUrl);
        XmlDocument SimplePost(string url, Dictionary<string, string> header, Dictionary<string, bool> displayParamValue);
        XmlDocument FilePost(string url, Dictionary<string, string> header, string fileParam, string fileName);
        void CancelFilePost();
        void ClearCancelFilePost();
        long UploadProgress { get; set; }
        XmlDocument XmlGet(string url);
        void BinaryGet(string url, ref string outputFile, ref string downloadedFile);
        long BinaryDownloadProgress { get; set; }
        long BinaryDownloadTotalBytes { get; set; }
    }

    #region Web API

    /// <summary>
    /// Holds one set of transfer state per instance. The upload progress, the two cancel flags and
    /// the download counters are plain fields, written by the transfer loops and read or set by
    /// callers. A cancel therefore takes effect only at the next chunk boundary.
    /// </summary>
    public class WebApi : IWebApi
    {
        /// <summary>
        /// UTF-8 is used for the url-encoded form body and for all multipart framing text.
        /// </summary>
        private static readonly Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// 64 KiB serves both as the upload write size and as the download buffer size.
        /// </summary>
        private const int HttpTransferChunk = 65536;

        private readonly WebProxy m_webProxy;
        private readonly string m_userAgent;
        private readonly TracesConsole m_consoleTraces;

        private long m_uploadProgress;
        private bool m_cancelUploadRequested;
        private bool m_cancelDownloadRequested;

        public long BinaryDownloadProgress { get; set; }
        public long BinaryDownloadTotalBytes { get; set; }

        /// <summary>
        /// The traces console is always created, but only started when useTraces is true. Until it
        /// is started, every trace write is dropped. A null proxy leaves each request with its
        /// default proxy.
        /// </summary>
        public WebApi(string userAgent, bool useTraces, string logpath, WebProxy proxy)
        {
            m_webProxy = proxy;
            m_cancelUploadRequested = false;
            m_cancelDownloadRequested = false;
            m_uploadProgress = 0;
            BinaryDownloadProgress = 0;
            BinaryDownloadTotalBytes = 0;
            m_userAgent = userAgent;
            m_consoleTraces = new TracesConsole(logpath);
            if (useTraces)
            {
                m_consoleTraces.Start();
            }
        }

        /// <summary>
        /// Builds a POST request only to trace its user agent, client certificates and effective
        /// proxy for the URL. The request is never sent.
        /// </summary>
        public void DisplaySessionInfo(string apiUrl)
        {
            m_consoleTraces.WriteLine(DateTime.Now.ToLocalTime().ToString(CultureInfo.InvariantCulture) + " : starting HTTP traces");
            var request = GetHttpRequest(apiUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = m_userAgent;
            m_consoleTraces.WriteLine("User Agent : " + request.UserAgent);
            foreach (var certif in request.ClientCertificates)
            {
                m_consoleTraces.WriteLine("Using certificate :" + certif.Subject);
            }
            if (m_webProxy != null) request.Proxy = m_webProxy;
            m_consoleTraces.WriteLine("Proxy :" + request.Proxy.GetProxy(new Uri(apiUrl)));
        }

        public void CloseTraces()
        {
            m_consoleTraces.Close();
        }

        /// <summary>
        /// Sends the dictionary as an application/x-www-form-urlencoded body and returns the reply
        /// parsed as XML. It returns null for a bad URL, an unavailable request stream or a failed
        /// response.
        /// </summary>
        public XmlDocument SimplePost(string url, Dictionary<string, string> header, Dictionary<string, bool> displayParamValue)
        {
            var request = GetHttpRequest(url);
            if (request != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = m_userAgent;
                if (m_webProxy != null) request.Proxy = m_webProxy;
                m_consoleTraces.WriteLine("Begin HTTP request ------------------------------------------------");
                m_consoleTraces.WriteLine("POST " + request.RequestUri);
                m_consoleTraces.WriteLine("Params:");
                var outputBuffer = new StringBuilder();
                // Keys are written as-is and values are URL-encoded, leaving a trailing '&'. For
                // example, {user:"a b", id:"7"} gives "user=a+b&id=7&".
                foreach (var param in header)
                {
                    outputBuffer.Append(param.Key);
                    outputBuffer.Append("=");
                    outputBuffer.Append(HttpUtility.UrlEncode(param.Value));
                    outputBuffer.Append("&");
                    // Every header key must also be a key in displayParamValue, or the indexer
                    // throws. A false entry traces the value as asterisks of the same length, so
                    // "secret" shows as "******".
                    m_consoleTraces.WriteLine("\t" + param.Key + "=" + (displayParamValue[param.Key] ? param.Value : new string('*', param.Value.Length)));
                }
                var output = Encoding.GetBytes(outputBuffer.ToString());
                // Must be set before GetOutputStream opens the request stream. It counts UTF-8
                // bytes, not characters.
                request.ContentLength = output.Length;
                using (var outputStream = GetOutputStream(request))
                {
                    if (outputStream != null)
                    {
                        outputStream.Write(output, 0, output.Length);
                        outputStream.Close();
                        return GetResponse(request);
                    }
                    m_consoleTraces.WriteLine("Internal error: No Output String for this post.");
                }
            }
            return null;
        }

        /// <summary>
        /// Uploads one file as multipart/form-data with the header entries as text fields, then
        /// returns the reply parsed as XML. It returns null for an unreadable file, a bad URL, a
        /// cancelled or failed write, or a failed response.
        /// </summary>
        public XmlDocument FilePost(string url, Dictionary<string, string> header, string fileParam, string fileName)
        {
            // The N format yields 32 hex digits, so the boundary is ten dashes followed by those
            // digits. Each part line then prefixes it with another "--".
            var boundary = string.Format("----------{0:N}", Guid.NewGuid());
            var sContentType = "multipart/form-data; boundary=" + boundary;

            var paramData = GetParametersForMultipartForm(header, boundary);
            var fileData = GetUploadedFile(fileParam, fileName, boundary);
            if (fileData == null)
            {
                m_consoleTraces.WriteLine("Internal error: cannot read file " + fileName);
                return null;
            }

            var request = GetHttpRequest(url);
            if (request != null)
            {
                request.Method = "POST";
                // -1 disables the request timeout, so a long upload is not cut off by the default
                // timeout.
                request.Timeout = -1;
                request.ContentType = sContentType;
                request.UserAgent = m_userAgent;
                if (m_webProxy != null) request.Proxy = m_webProxy;
                // ContentLength must equal exactly the bytes written. The parameter block and the
                // file block are built fully in memory first so their sizes are known before the
                // stream opens. If the parameter block is null (no header), this line
                // throws.
                request.ContentLength = paramData.Length + fileData.Length;
                m_consoleTraces.WriteLine("Begin HTTP request ------------------------------------------------");
                m_consoleTraces.WriteLine("POST " + fileName + " to " + request.RequestUri);
                m_consoleTraces.WriteLine("Params :");
                foreach (var param in header)
                {
                    m_consoleTraces.WriteLine("\t" + param.Key + "=" + param.Value);
                }
                using (var outputStream = GetOutputStream(request))
                {
                    if (outputStream != null)
                    {
                        outputStream.Write(paramData, 0, paramData.Length);
                        var remainingBytes = fileData.Length;
                        var index = 0;
                        // Only the file block is chunked; the parameter block was written in one
                        // call above. A 150000-byte file block goes out as 65536, 65536 and 18928
                        // bytes.
                        while (remainingBytes != 0)
                        {
                            // The flag is set from outside through CancelFilePost. It is polled
                            // only here, so at most one more chunk is written after the request.
                            if (m_cancelUploadRequested)
                            {
                                request.Abort();
                                m_consoleTraces.WriteLine("Upload Aborted.");
                                break;
                            }
                            var length = (remainingBytes > HttpTransferChunk) ? HttpTransferChunk : remainingBytes;
                            try
                            {
                                outputStream.Write(fileData, index, length);
                            }
                            catch (WebException e)
                            {
                                m_consoleTraces.WriteLine(e.Message);
                                // A write failure is routed into the same exit path as a user
                                // cancel, so both end with null and reset progress.
                                m_cancelUploadRequested = true;
                                break;
                            }
                            index += length;
                            remainingBytes -= length;
                            m_consoleTraces.WriteLine("Uploaded " + length + " bytes from " + fileData.Length);
                            // Progress counts bytes of the file block, including the multipart
                            // framing around the file contents, not just the file itself.
                            m_uploadProgress = index;
                        }
                        // Reports completion even if the loop broke early. The cancel branch below
                        // then overrides it with 0.
                        m_uploadProgress = fileData.Length;
                        if (m_cancelUploadRequested)
                        {
                            m_uploadProgress = 0;
                            // Cleared here so the next FilePost does not abort at its first chunk.
                            m_cancelUploadRequested = false;
                            return null;
                        }
                        // Closing the stream completes the request body before the response is
                        // requested.
                        outputStream.Close();
                        return GetResponse(request);
                    }
                    m_consoleTraces.WriteLine("Internal error: No Output String for this post.");
                }
            }
            return null;
        }

        public void CancelFilePost()
        {
            m_cancelUploadRequested = true;
        }

        /// <summary>
        /// A cancel requested while no upload runs stays set and would abort the next FilePost
        /// immediately. This clears it beforehand.
        /// </summary>
        public void ClearCancelFilePost()
        {
            m_cancelUploadRequested = false;
        }

        public long UploadProgress
        {
            get { return m_uploadProgress; }
            set { m_uploadProgress = value; }
        }

        /// <summary>
        /// No method is set, so the request uses GET by default.
        /// </summary>
        public XmlDocument XmlGet(string url)
        {
            var request = GetHttpRequest(url);
            if (request != null)
            {
                request.UserAgent = m_userAgent;
                if (m_webProxy != null) request.Proxy = m_webProxy;
                m_consoleTraces.WriteLine("Begin HTTP request ------------------------------------------------");
                m_consoleTraces.WriteLine("GET " + request.RequestUri);
                return GetResponse(request);
            }
            return null;
        }

        /// <summary>
        /// Streams a response body to disk. When the server sends an "attachment"
        /// Content-Disposition, outputFile is rewritten to a timestamped name in the same directory
        /// and originalOutputFile receives the server's name. On return, BinaryDownloadProgress
        /// equals BinaryDownloadTotalBytes.
        /// </summary>
        public void BinaryGet(string url, ref string outputFile, ref string originalOutputFile)
        {
            BinaryDownloadProgress = 0;
            BinaryDownloadTotalBytes = 0;

            var request = GetHttpRequest(url);
            if (request != null)
            {
                request.UserAgent = m_userAgent;
                if (m_webProxy != null) request.Proxy = m_webProxy;
                m_consoleTraces.WriteLine("Begin HTTP request ------------------------------------------------");
                m_consoleTraces.WriteLine("GET " + request.RequestUri);
                // Statuses that HttpWebRequest raises as WebException come back as null, so
                // nothing is written and both counters stay 0.
                var resp = GetWebResponse(request);
                if (resp != null)
                {
                    m_consoleTraces.WriteLine("Server response header:");
                    m_consoleTraces.WriteLine(resp.StatusDescription);
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        foreach (string h in resp.Headers)
                        {
                            m_consoleTraces.Write("\t" + h + ":");
                            m_consoleTraces.WriteLine(resp.GetResponseHeader(h));

                            // Header names are compared ordinally and case-sensitively. A
                            // non-numeric Content-Length makes long.Parse throw out of BinaryGet.
                            if (string.CompareOrdinal(h, "Content-Length") == 0)
                            {
                                BinaryDownloadTotalBytes = long.Parse(resp.GetResponseHeader(h));
                                continue;
                            }

                            if (string.CompareOrdinal(h, "Content-Disposition") == 0)
                            {
                                var filename = GetFileNameFromHeader(resp, h);
                                if (filename.Length > 0)
                                {
                                    originalOutputFile = filename;
                                    // With outputFile "C:\dl\x.bin" and a server name
                                    // "report.pdf", the file becomes "C:\dl\<17-digit local
                                    // timestamp down to milliseconds>_report.pdf". Only the
                                    // directory of the passed path is kept.
                                    outputFile = Path.Combine(Path.GetDirectoryName(outputFile) ?? "", DateTime.Now.ToString("yyyyMMddHHmmssfff") + '_' + filename);
                                }
                            }
                        }
                        using (var responseStream = resp.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                // FileMode.Create overwrites any existing file of that name.
                                var outputFileStream = new FileStream(outputFile, FileMode.Create);
                                var buffer = new byte[HttpTransferChunk];
                                var readEnd = false;
                                while (! readEnd)
                                {
                                    // Checked once per 64 KiB chunk. The flag is cleared when it
                                    // is consumed here, but a cancel set while no download runs
                                    // persists into the next BinaryGet.
                                    if (m_cancelDownloadRequested)
                                    {
                                        m_cancelDownloadRequested = false;
                                        request.Abort();
                                        break;
                                    }
                                    var index = 0;
                                    // Fills the buffer one byte at a time until it holds 65536
                                    // bytes or the stream ends. The final partial chunk is still
                                    // written below, and its short count ends the outer loop.
                                    while (index < HttpTransferChunk)
                                    {
                                        var bytesRead = responseStream.ReadByte();
                                        if (bytesRead != -1)
                                        {
                                            buffer[index++] = (byte)bytesRead;
                                        }
                                        else
                                        {
                                            readEnd = true;
                                            break;
                                        }
                                    }
                                    outputFileStream.Write(buffer, 0, index);
                                    BinaryDownloadProgress += index;
                                    m_consoleTraces.WriteLine("Downloaded " + BinaryDownloadProgress + " bytes from " + BinaryDownloadTotalBytes);
                                }
                                outputFileStream.Flush();
                                outputFileStream.Close();
                            }
                        }
                    }
                    else
                    {
                        m_consoleTraces.Write("\t HTTP Error:" + resp.StatusCode);
                    }
                }
            }

            // When Content-Length was seen, progress is forced to that total even after a cancel
            // or short read. Otherwise the total becomes the byte count actually written. Either
            // way, a poller sees the two values equal.
            if (BinaryDownloadTotalBytes > 0)
            {
                BinaryDownloadProgress = BinaryDownloadTotalBytes;
            }
            else
            {
                BinaryDownloadTotalBytes = BinaryDownloadProgress;
            }
        }

        /// <summary>
        /// Not part of IWebApi, so it needs a WebApi reference. It only raises the flag that
        /// BinaryGet polls between chunks.
        /// </summary>
        public void CancelFileGet()
        {
            m_cancelDownloadRequested = true;
        }

        /// <summary>
        /// Builds the text-field parts, separated by CRLF, with no trailing CRLF. The file block
        /// begins with a CRLF that terminates the last field. An empty dictionary gives an empty
        /// array, and a null one gives null.
        /// </summary>
        private static byte[] GetParametersForMultipartForm(Dictionary<string, string> header, string boundary)
        {
            if (header != null)
            {
                Stream formDataStream = new MemoryStream();
                var needsCLRF = false;

                foreach (var param in header)
                {
                    if (needsCLRF)
                    {
                        formDataStream.Write(Encoding.GetBytes("\r\n"), 0, Encoding.GetByteCount("\r\n"));
                    }
                    needsCLRF = true;

                    var postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}", boundary, param.Key, param.Value);
                    formDataStream.Write(Encoding.GetBytes(postData), 0, Encoding.GetByteCount(postData));
                }
                formDataStream.Position = 0;
                var formData = new byte[formDataStream.Length];
                formDataStream.Read(formData, 0, formData.Length);
                formDataStream.Close();
                return formData;
            }
            return null;
        }

        /// <summary>
        /// Returns the complete file part: a leading CRLF, the part header, the whole file read
        /// into memory, then the closing boundary with its trailing "--". A missing file or an
        /// invalid path argument gives null. Other I/O exceptions propagate to the caller.
        /// </summary>
        private static byte[] GetUploadedFile(string fileParam, string fileName, string boundary)
        {
            Stream formDataStream = new MemoryStream();

            formDataStream.Write(Encoding.GetBytes("\r\n"), 0, Encoding.GetByteCount("\r\n"));

            var header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n", boundary, fileParam, fileName, "application/octet-stream");

            formDataStream.Write(Encoding.GetBytes(header), 0, Encoding.GetByteCount(header));

            try
            {
                var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                var fileBuffer = new byte[fileStream.Length];
                fileStream.Read(fileBuffer, 0, fileBuffer.Length);
                fileStream.Close();

                formDataStream.Write(fileBuffer, 0, fileBuffer.Length);

                var footer = "\r\n--" + boundary + "--\r\n";
                formDataStream.Write(Encoding.GetBytes(footer), 0, Encoding.GetByteCount(footer));

                formDataStream.Position = 0;
                var formData = new byte[formDataStream.Length];
                formDataStream.Read(formData, 0, formData.Length);
                formDataStream.Close();

                return formData;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the request, traces status, headers and body, and parses the body as XML. A failed
        /// send, a WebException or an XmlException is traced and gives null.
        /// </summary>
        private XmlDocument GetResponse(HttpWebRequest request)
        {
            try
            {
                var response = GetWebResponse(request);
                if (response != null)
                {
                    m_consoleTraces.WriteLine("Server response header:");
                    m_consoleTraces.WriteLine(response.StatusDescription);
                    // Headers are traced only for 200 OK, but the body is read and parsed as XML
                    // for any status that did not throw. A non-XML body makes LoadXml throw an
                    // XmlException, which is logged below and yields null.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        foreach(string h in response.Headers)
                        {
                            m_consoleTraces.Write("\t" + h + ":");
                            m_consoleTraces.WriteLine(response.GetResponseHeader(h));
                        }
                    }
                    var reader = new StreamReader(response.GetResponseStream());
                    var textResponse = reader.ReadToEnd();
                    // Frees the connection for the next request (Mono keeps it until the close).
                    response.Close();
                    m_consoleTraces.WriteLine("Server response body:");
                    m_consoleTraces.WriteLine(textResponse);

                    m_consoleTraces.WriteLine("End Request ---------------------------------");

                    var doc = new XmlDocument();
                    doc.LoadXml(textResponse);
                    return doc;
                }
            }
            catch(WebException e)
            {
                m_consoleTraces.WriteLine(e.Message);
            }
            catch(XmlException e)
            {
                m_consoleTraces.WriteLine(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a malformed URL. It also returns null for a non-HTTP scheme, because
        /// the "as" cast fails when WebRequest.Create returns another request type.
        /// </summary>
        private HttpWebRequest GetHttpRequest(string url)
        {
            try
            {
                return WebRequest.Create(new Uri(url)) as HttpWebRequest;
            }
            catch(UriFormatException e)
            {
                m_consoleTraces.WriteLine(url);
                m_consoleTraces.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// HttpWebRequest reports error statuses as WebException, so callers see those as null and
        /// only the exception message is traced.
        /// </summary>
        private HttpWebResponse GetWebResponse(HttpWebRequest request)
        {
            try
            {
                return request.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                m_consoleTraces.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Opening the request stream is where connection failures surface for POSTs. They are
        /// traced and turned into null.
        /// </summary>
        private Stream GetOutputStream(HttpWebRequest request)
        {
            try
            {
                return request.GetRequestStream();
            }
            catch (WebException e)
            {
                m_consoleTraces.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Accepts only a value that splits on ';' into exactly "attachment" and one other part.
        /// Otherwise it returns an empty string and BinaryGet keeps outputFile unchanged.
        /// </summary>
        private string GetFileNameFromHeader(HttpWebResponse resp, string header)
        {
            var filename = "";
            var headerValue = resp.GetResponseHeader(header);
            var headerParsed = headerValue.Split(new [] { ';' });
            if (headerParsed.Length == 2 && string.CompareOrdinal(headerParsed[0], "attachment") == 0)
            {
                var secondPart = headerParsed[1];
                var filenameParsed = secondPart.Split(new [] { '=' });
                // Drops the first and last characters, which are expected to be quotes. For `
                // filename="a%20b.pdf"`, the text after '=' is "\"a%20b.pdf\"", which gives
                // "a%20b.pdf" and then decodes to "a b.pdf".
                var filenameBtw = filenameParsed[1].Substring(1, filenameParsed[1].Length - 2);
                filename = HttpUtility.UrlDecode(filenameBtw) ?? "";
                // Each character that the platform forbids in file names is replaced with '_', so
                // the name can be safely combined into a local path.
                foreach (var invalidChar in Path.GetInvalidFileNameChars())
                {
                    filename = filename.Replace(invalidChar, '_');
                }
            }
            return filename;
        }
    }
    #endregion

    #region Traces Console

    /// <summary>
    /// Forwards trace text to a TracesWindow that a BackgroundWorker shows modally on its own
    /// thread. Text is dropped unless Start has completed.
    /// </summary>
    public class TracesConsole
    {
        private readonly TracesWindow m_window;
        private readonly BackgroundWorker m_tracesWindowsThread;
        private bool m_isStarted;

        public TracesConsole(string logpath)
        {
            m_window = new TracesWindow(logpath);
            m_tracesWindowsThread = new BackgroundWorker();
            m_tracesWindowsThread.DoWork += TracesWindowsThreadDoWork;
            m_isStarted = false;
        }

        /// <summary>
        /// Blocks the caller, polling every 100 ms, until the worker is running and the window
        /// reports itself visible. Only then does it enable writes.
        /// </summary>
        public void Start()
        {
            m_tracesWindowsThread.RunWorkerAsync();
            while (!m_tracesWindowsThread.IsBusy || !m_window.Visible)
            {
                System.Threading.Thread.Sleep(100); //wait for thread started
            }
            m_isStarted = true;
        }

        public void Write(string trace)
        {
            if (m_isStarted)
                m_window.DisplayTrace(trace);
        }

        /// <summary>
        /// Sends the text and the CRLF as two separate DisplayTrace calls.
        /// </summary>
        public void WriteLine(string trace)
        {
            Write(trace);
            Write("\r\n");
        }

        /// <summary>
        /// Delegates to the window whether or not Start was called.
        /// </summary>
        public void Close()
        {
            m_window.CloseTraces();
        }

        /// <summary>
        /// ShowDialog keeps the worker thread busy for as long as the window stays open.
        /// </summary>
        private void TracesWindowsThreadDoWork(object sender, DoWorkEventArgs e)
        {
            m_window.ShowDialog();
        }
    }
    #endregion
}
