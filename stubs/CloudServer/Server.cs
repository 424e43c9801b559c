// Stand-in for the print cloud's web API, the REST service under /heleni that ServiceRestApi
// (017) calls for the uploaders: an HTTP/1.1 server on 127.0.0.1 that signs in the users of a
// users file and keeps their sessions, announced and uploaded packages, contacts (added or
// renamed by a POST to the user's contacts), cloud printers and remote print events (an event
// lists the jobs of the package printed, whose files and page previews, the thumbnails the
// package carries, are downloaded); it takes metric files (POST /heleni/metrics) and requests
// to send an account's activation mail again (POST /heleni/public/resendactivation). It answers
// as the service does:
// HTTP 200 with an XML <map> of <entry key="..."> values, "status" 1 or 0 and a "code".
//
// Users file:
//   <users>
//     <user name="ann@example.com" password="..." id="u1" verified="true" quota="bytes">
//       <contact name="Bob" email="bob@example.com" />
//       <printer id="p1" name="Plotter" model="T7100" serialNumber="SN1" printSeconds="3" />
//     </user>
//   </users>
// verified="false" refuses the sign-in as NotVerified; quota (optional) bounds the bytes of the
// user's completed uploads; a printer takes printSeconds to print a job.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace CloudServer
{
    public class Server
    {
        private class Upload
        {
            public string UserId;
            public string AuthorizationToken;
            public string Name;
            public long Size;
            public string State;            // announced, uploaded, completed, cancelled
            public string FileUuid;
            public string FileName;
            public string StoredFile;
        }

        private class PrintEvent
        {
            public string UserId;
            public string PrinterName;
            public string PrintTicket;
            public string FileUuid;
            public DateTime Done;
        }

        private readonly XElement m_users;
        private readonly string m_storageFolder;
        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_sessions = new Dictionary<string, string>();     // token, user id
        private readonly Dictionary<string, Upload> m_uploads = new Dictionary<string, Upload>();      // completion token
        private readonly Dictionary<string, PrintEvent> m_events = new Dictionary<string, PrintEvent>();

        public TextWriter Log = TextWriter.Null;

        public Server(string usersFile, string storageFolder)
        {
            m_users = XElement.Load(usersFile);
            m_storageFolder = storageFolder;
            Directory.CreateDirectory(storageFolder);
        }

        /// <summary>
        /// Serves the prefix, for example http://127.0.0.1:8080/, on a thread of its own.
        /// </summary>
        public void Start(string prefix)
        {
            m_listener.Prefixes.Add(prefix);
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                var fields = new Dictionary<string, string>();
                byte[] file = null;
                string fileName = null;
                ReadBody(request, fields, ref fileName, ref file);
                foreach (string key in request.QueryString.AllKeys.Where(k => k != null))
                {
                    fields[key] = request.QueryString[key];
                }

                string[] path = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                XElement reply;
                lock (m_lock)
                {
                    reply = path.Length > 1 && path[0] == "heleni"
                        ? Route(request.HttpMethod, path.Skip(1).ToArray(), fields, fileName, file, context.Response)
                        : Fail("NotFound");
                }
                Log.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + (reply == null ? "binary" : reply.ToString(SaveOptions.DisableFormatting)));
                if (reply != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
            catch (Exception e)
            {
                // A client that went away, such as a cancelled upload.
                Log.WriteLine(context.Request.Url.AbsolutePath + ": " + e.Message);
                context.Response.Abort();
            }
        }

        /// <summary>
        /// path is the request path below /heleni, split at its slashes.
        /// </summary>
        private XElement Route(string method, string[] path, Dictionary<string, string> fields, string fileName, byte[] file, HttpListenerResponse response)
        {
            string call = method + " " + path.Length + " " + path.Last();
            if (call == "POST 1 login")
            {
                return Login(fields);
            }
            if (call == "POST 1 metrics")
            {
                return Metric(fileName, file);
            }
            if (call == "POST 2 resendactivation" && path[0] == "public")
            {
                return ResendActivation(Field(fields, "username"));
            }
            string userId = path[0];
            string token = Field(fields, "sessionToken");
            if (call == "GET 3 @all" && path[1] == "contacts")
            {
                return m_sessions.ContainsValue(userId) ? Contacts(userId) : Fail("WrongSessionID");
            }
            if (call == "POST 2 logout")
            {
                return Logout(userId, token);
            }

            string error = CheckSession(userId, token);
            if (error != null)
            {
                return Fail(error);
            }
            switch (call)
            {
                case "POST 2 announceupload":
                    return Announce(userId, file);
                case "POST 3 upload":
                case "POST 3 complete":
                case "POST 3 cancel":
                    return UploadStep(userId, path[1], path[2], fields, fileName, file);
                case "GET 2 downloadJob":
                    return Download(userId, fields, response);
                case "GET 2 previewJob":
                    return Preview(userId, fields, response);
                case "GET 2 printers":
                    return Printers(userId);
                case "POST 2 contacts":
                    return SetContact(userId, Field(fields, "email"), (Field(fields, "firstName") + " " + Field(fields, "lastName")).Trim());
            }
            if ((call == "POST 4 info" && path[1] == "events") || (method == "GET" && path.Length == 3 && path[1] == "eventId"))
            {
                return EventInfo(userId, path[2]);
            }
            if (method == "GET" && path.Length == 5 && path[1] == "printer" && path[3] == "eventId")
            {
                return Print(userId, path[2], path[4], fields);
            }
            return Fail("NotFound");
        }

        private XElement Login(Dictionary<string, string> fields)
        {
            XElement user = m_users.Elements("user").FirstOrDefault(u => (string)u.Attribute("name") == Field(fields, "username"));
            if (user == null || (string)user.Attribute("password") != Field(fields, "password"))
            {
                return Fail("BadAuthentication");
            }
            if ((string)user.Attribute("verified") == "false")
            {
                return Fail("NotVerified");
            }
            string token = Guid.NewGuid().ToString("N");
            m_sessions[token] = (string)user.Attribute("id");
            return Ok("sessionid", token, "userid", m_sessions[token]);
        }

        /// <summary>
        /// Keeps a metric file that a client posts in the "metrics" folder of the storage folder.
        /// </summary>
        private XElement Metric(string fileName, byte[] file)
        {
            if (file == null)
            {
                return Fail("BadPackage");
            }
            string folder = Path.Combine(m_storageFolder, "metrics");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(fileName.Replace('\\', '/'))), file);
            return Ok();
        }

        /// <summary>
        /// Sends an account that is not verified yet its activation mail again: the mail is
        /// recorded as a line in activation-mails.txt of the storage folder.
        /// </summary>
        private XElement ResendActivation(string userName)
        {
            XElement user = m_users.Elements("user").FirstOrDefault(u => (string)u.Attribute("name") == userName);
            if (user == null || (string)user.Attribute("verified") != "false")
            {
                return Fail("NotAuthorized");
            }
            File.AppendAllText(Path.Combine(m_storageFolder, "activation-mails.txt"), userName + "\n");
            return Ok();
        }

        private XElement Logout(string userId, string token)
        {
            if (token == null || CheckSession(userId, token) != null)
            {
                return Fail("BadDeautentication");
            }
            m_sessions.Remove(token);
            return Ok();
        }

        private string CheckSession(string userId, string token)
        {
            string owner;
            if (token == null || !m_sessions.TryGetValue(token, out owner))
            {
                return "WrongSessionID";
            }
            return owner == userId ? null : "NotAuthorized";
        }

        private XElement Contacts(string userId)
        {
            XElement[] contacts = User(userId).Elements("contact").ToArray();
            return new XElement("response",
                new XElement("startIndex", 0),
                new XElement("totalResults", contacts.Length),
                contacts.Select((contact, i) => new XElement("entry",
                    new XElement("id", i + 1),
                    new XElement("displayName", (string)contact.Attribute("name")),
                    new XElement("email", (string)contact.Attribute("email")))));
        }

        /// <summary>
        /// Adds the contact of that e-mail address to the user's contacts, or gives it the name.
        /// </summary>
        private XElement SetContact(string userId, string email, string name)
        {
            if (string.IsNullOrEmpty(email))
            {
                return Fail("BadRequest");
            }
            XElement contact = User(userId).Elements("contact").FirstOrDefault(c => (string)c.Attribute("email") == email);
            if (contact == null)
            {
                User(userId).Add(contact = new XElement("contact", new XAttribute("email", email)));
            }
            contact.SetAttributeValue("name", name);
            return Ok();
        }

        /// <summary>
        /// Takes the announce package (see stubs/PackingLib) and opens an upload for it.
        /// </summary>
        private XElement Announce(string userId, byte[] announcePackage)
        {
            XElement package;
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(announcePackage ?? new byte[0])))
                using (Stream manifest = zip.GetEntry("package.xml").Open())
                {
                    package = XElement.Load(manifest);
                }
            }
            catch (Exception)
            {
                return Fail("BadPackage");
            }
            long size = (long?)package.Attribute("size") ?? 0;
            long? quota = (long?)User(userId).Attribute("quota");
            long used = m_uploads.Values.Where(u => u.UserId == userId && u.State == "completed").Sum(u => u.Size);
            if (quota.HasValue && used + size > quota.Value)
            {
                return Fail("QuotaExceeded");
            }
            var upload = new Upload { UserId = userId, AuthorizationToken = NewToken(), Name = (string)package.Attribute("name"), Size = size, State = "announced" };
            string completionToken = NewToken();
            m_uploads[completionToken] = upload;
            return Ok("authorizationToken", upload.AuthorizationToken, "completionToken", completionToken);
        }

        private XElement UploadStep(string userId, string completionToken, string step, Dictionary<string, string> fields, string fileName, byte[] file)
        {
            Upload upload;
            if (!m_uploads.TryGetValue(completionToken, out upload) || upload.UserId != userId
                || upload.AuthorizationToken != Field(fields, "authorizationToken"))
            {
                return Fail("NotAuthorized");
            }
            if (step == "upload" && upload.State == "announced" && file != null)
            {
                upload.FileUuid = NewToken();
                upload.FileName = Path.GetFileName((fileName ?? "").Replace('\\', '/'));
                upload.StoredFile = Path.Combine(m_storageFolder, upload.FileUuid + ".pkg");
                File.WriteAllBytes(upload.StoredFile, file);
                upload.State = "uploaded";
                return Ok("fileUUID", upload.FileUuid);
            }
            if (step == "complete" && upload.State == "uploaded")
            {
                upload.State = "completed";
                return Ok();
            }
            if (step == "cancel" && (upload.State == "announced" || upload.State == "uploaded"))
            {
                upload.State = "cancelled";
                if (upload.StoredFile != null)
                {
                    File.Delete(upload.StoredFile);
                }
                return Ok();
            }
            return Fail("NotAuthorized");
        }

        /// <summary>
        /// Sends a completed upload to one of the user's printers; the print event is followed
        /// through EventInfo.
        /// </summary>
        private XElement Print(string userId, string printerId, string fileUuid, Dictionary<string, string> fields)
        {
            XElement printer = User(userId).Elements("printer").FirstOrDefault(p => (string)p.Attribute("id") == printerId);
            bool uploaded = m_uploads.Values.Any(u => u.UserId == userId && u.FileUuid == fileUuid && u.State == "completed");
            if (printer == null || !uploaded)
            {
                return Fail("NotFound");
            }
            string eventId = NewToken();
            m_events[eventId] = new PrintEvent
            {
                UserId = userId,
                PrinterName = (string)printer.Attribute("name"),
                PrintTicket = Field(fields, "autodeskPayload"),
                FileUuid = fileUuid,
                Done = DateTime.Now.AddSeconds((double?)printer.Attribute("printSeconds") ?? 0)
            };
            return Ok("eventId", eventId);
        }

        private XElement EventInfo(string userId, string eventId)
        {
            PrintEvent printEvent;
            if (!m_events.TryGetValue(eventId, out printEvent) || printEvent.UserId != userId)
            {
                return Fail("NotFound");
            }
            XElement reply = Ok();
            XElement[] jobs = Manifest(m_uploads.Values.First(u => u.FileUuid == printEvent.FileUuid)).Elements("job").ToArray();
            reply.Add(new XElement("event",
                new XElement("eventId", eventId),
                new XElement("jobStatus", DateTime.Now < printEvent.Done ? "PROCESSING" : "COMPLETED"),
                new XElement("printerName", printEvent.PrinterName),
                new XElement("printTicket", printEvent.PrintTicket),
                jobs.Select((job, i) => new XElement("file",
                    new XElement("id", printEvent.FileUuid + "-" + (i + 1)),
                    new XElement("name", (string)job.Attribute("name")),
                    new XElement("format", Path.GetExtension((string)job.Attribute("file")).TrimStart('.')),
                    new XElement("status", "ADDED")))));
            return reply;
        }

        /// <summary>
        /// The printers of the user's account, as the users file lists them.
        /// </summary>
        private XElement Printers(string userId)
        {
            XElement reply = Ok();
            reply.Add(User(userId).Elements("printer").Select(printer => new XElement("printer",
                new XElement("id", (string)printer.Attribute("id")),
                new XElement("name", (string)printer.Attribute("name")),
                new XElement("model", (string)printer.Attribute("model") ?? ""),
                new XElement("serialNumber", (string)printer.Attribute("serialNumber") ?? ""))));
            return reply;
        }

        private static XElement Manifest(Upload upload)
        {
            using (var zip = new ZipArchive(File.OpenRead(upload.StoredFile)))
            using (Stream manifest = zip.GetEntry("package.xml").Open())
            {
                return XElement.Load(manifest);
            }
        }

        /// <summary>
        /// The preview of a page of a job of a completed upload (jobId "fileUUID-N", pageNumber):
        /// the page's thumbnail that the package carries (&lt;page thumb=".."/&gt; of the job).
        /// </summary>
        private XElement Preview(string userId, Dictionary<string, string> fields, HttpListenerResponse response)
        {
            int page;
            XElement job;
            Upload upload = JobOfUpload(userId, Field(fields, "jobId"), out job);
            XElement thumb = job == null || !int.TryParse(Field(fields, "pageNumber"), out page) ? null : job.Elements("page").ElementAtOrDefault(page - 1);
            return SendEntry(upload, thumb == null ? null : (string)thumb.Attribute("thumb"), response);
        }

        /// <summary>
        /// The completed upload that a job id names, "fileUUID-N" giving its Nth job.
        /// </summary>
        private Upload JobOfUpload(string userId, string jobId, out XElement job)
        {
            job = null;
            string[] id = (jobId ?? "").Split('-');
            Upload upload = m_uploads.Values.FirstOrDefault(u => u.UserId == userId && u.FileUuid == id[0] && u.State == "completed");
            int index;
            if (upload != null && id.Length == 2 && int.TryParse(id[1], out index))
            {
                job = Manifest(upload).Elements("job").ElementAtOrDefault(index - 1);
            }
            return upload;
        }

        /// <summary>
        /// Sends an entry of an upload's package as a file attachment.
        /// </summary>
        private static XElement SendEntry(Upload upload, string entry, HttpListenerResponse response)
        {
            if (upload == null || entry == null)
            {
                return Fail("NotFound");
            }
            using (var zip = new ZipArchive(File.OpenRead(upload.StoredFile)))
            using (Stream data = zip.GetEntry(entry).Open())
            using (var content = new MemoryStream())
            {
                data.CopyTo(content);
                return SendFile(Path.GetFileName(entry), content.ToArray(), response);
            }
        }

        private static XElement SendFile(string fileName, byte[] content, HttpListenerResponse response)
        {
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + HttpUtility.UrlEncode(fileName) + "\"");
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            return null;
        }

        /// <summary>
        /// Sends a completed upload back as a file attachment under the name it was uploaded
        /// with; a job id "fileUUID-N" sends the file of its Nth job.
        /// </summary>
        private XElement Download(string userId, Dictionary<string, string> fields, HttpListenerResponse response)
        {
            XElement job;
            Upload upload = JobOfUpload(userId, Field(fields, "jobId"), out job);
            if (job != null)
            {
                return SendEntry(upload, (string)job.Attribute("file"), response);
            }
            if (upload == null || upload.FileUuid != Field(fields, "jobId"))
            {
                return Fail("NotFound");
            }
            return SendFile(upload.FileName, File.ReadAllBytes(upload.StoredFile), response);
        }

        private XElement User(string userId)
        {
            return m_users.Elements("user").First(u => (string)u.Attribute("id") == userId);
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static XElement Ok(params string[] entries)
        {
            return Map("1", "OK", entries);
        }

        private static XElement Fail(string code)
        {
            return Map("0", code);
        }

        private static XElement Map(string status, string code, params string[] entries)
        {
            var map = new XElement("map",
                new XElement("entry", new XAttribute("key", "status"), status),
                new XElement("entry", new XAttribute("key", "code"), code));
            for (int i = 0; i + 1 < entries.Length; i += 2)
            {
                map.Add(new XElement("entry", new XAttribute("key", entries[i]), entries[i + 1]));
            }
            return map;
        }

        /// <summary>
        /// Reads a form body, url-encoded or multipart; a multipart file part gives its file name
        /// and bytes.
        /// </summary>
        private static void ReadBody(HttpListenerRequest request, Dictionary<string, string> fields, ref string fileName, ref byte[] file)
        {
            if (!request.HasEntityBody)
            {
                return;
            }
            var buffer = new MemoryStream();
            request.InputStream.CopyTo(buffer);
            byte[] body = buffer.ToArray();
            string contentType = request.ContentType ?? "";
            if (!contentType.StartsWith("multipart/form-data"))
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string key in form.AllKeys.Where(k => k != null))
                {
                    fields[key] = form[key];
                }
                return;
            }

            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(contentType.IndexOf("boundary=") + "boundary=".Length));
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int partStart = position + delimiter.Length + 2;        // past the CRLF
                int next = IndexOf(body, delimiter, partStart);
                int headersEnd = IndexOf(body, headerEnd, partStart);
                if (next < 0 || headersEnd < 0)
                {
                    break;
                }
                string headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
                int dataStart = headersEnd + headerEnd.Length;
                int dataLength = next - 2 - dataStart;                  // the CRLF before the delimiter
                string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                Match partFile = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (partFile.Success)
                {
                    fileName = partFile.Groups[1].Value;
                    file = new byte[dataLength];
                    Array.Copy(body, dataStart, file, 0, dataLength);
                }
                else
                {
                    fields[name] = Encoding.UTF8.GetString(body, dataStart, dataLength);
                }
                position = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
