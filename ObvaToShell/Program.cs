using System;
using System.Globalization;
using System.IO;
using System.Threading;

using EldaRel;
using ObvaTo;
using SyveLor;

namespace ObvaToShell
{
    /// <summary>
    /// The uploader's web-API helper: serves the commands that CyriZo's WebAPICommander posts on
    /// the registry channel "KeyIPC", one at a time, by calling the web-API client
    /// (ObvaTo.WebApiCommander over ServiceRestApi), and answers in the &lt;map&gt;&lt;entry key=..&gt;
    /// shape that the uploader parses. A command that could not be carried out ends with the
    /// error status and no answer.
    /// </summary>
    static class Program
    {
        const string m_IPCKey = "KeyIPC";
        const int m_PollMs = 50;

        static CIPC m_IPC;
        static WebApiCommander m_Commander;
        static string m_Certificate = "";
        static long m_UploadSize;
        // The web-API client gives the uploaded file's id only when it completes the upload, so
        // Upload.Execute.Result completes it and Upload.Complete answers with that outcome.
        static bool m_Completed;
        // The signed-in session, kept when SetUri or SetProxy replaces the web-API client.
        static string m_UserId, m_SessionId;

        static void Main()
        {
            m_IPC = new CIPC(CIPC.m_StatusCompletedOK, m_IPCKey);
            ConfigRegistry.InitDefaultValues();
            m_Commander = new WebApiCommander();

            bool shutDown = false;
            while (!shutDown)
            {
                int status = CIPC.m_StatusCompletedOK;
                string command = "";
                if (Pending(ref status, ref command))
                {
                    string[] param = new string[0];
                    string answer = null;
                    bool done;
                    try
                    {
                        m_IPC.GetParams(ref param);
                        done = Serve(command, param, ref answer);
                    }
                    catch (Exception e)
                    {
                        ProxyLogs.LogMessage("ObvaToShell " + command, e.Message);
                        done = false;
                    }
                    if (answer != null)
                    {
                        m_IPC.SetResult(answer);
                    }
                    m_IPC.SetCommandStatus(done ? CIPC.m_StatusCompletedOK : CIPC.m_StatusCompletedERROR);
                    shutDown = (command == "ShutDown");
                }
                else
                {
                    Thread.Sleep(m_PollMs);
                }
            }
        }

        /// <summary>
        /// Under Mono the uploader's writes to the channel can be caught half done, with a value
        /// missing for a moment: that is read as nothing pending yet.
        /// </summary>
        static bool Pending(ref int status, ref string command)
        {
            try
            {
                return m_IPC.GetCommandStatus(ref status) && status == CIPC.m_StatusPendingCommand && m_IPC.GetCommandStr(ref command) && command.Length > 0;
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        static bool Serve(string command, string[] param, ref string answer)
        {
            WebApiCommander.TaskCompletion completion = WebApiCommander.TaskCompletion.Failure;
            bool success;
            switch (command)
            {
                case "CkeckAlive":
                case "SetSimulation":
                case "ShutDown":
                    return true;

                case "SetUri":
                    // The server the uploader names becomes the web-API client's server.
                    ConfigRegistry.SetDefaultServiceUri(param[0]);
                    Renew();
                    return true;

                case "SetProxy":
                    // The client reads the proxy settings when it is made.
                    Renew();
                    return true;

                case "SetCertificate":
                    m_Certificate = param[0];
                    return File.Exists(m_Certificate);

                case "Autenticate":
                    string sessionToken, userId;
                    success = m_Commander.Autenticate(param[0], param[1], false, out sessionToken, out userId, out completion);
                    if (success)
                    {
                        m_UserId = userId;
                        m_SessionId = sessionToken;
                    }
                    answer = Map("status", success ? "1" : "0", "sessionid", sessionToken, "userid", userId);
                    return success || IsRefusal(completion);

                case "Deautenticate":
                    m_Commander.RestoreSession(param[0], param[1]);
                    success = m_Commander.Deautenticate(out completion);
                    answer = Map("status", success ? "1" : "0");
                    return success || IsRefusal(completion);

                case "Upload.Announce":
                    m_Commander.RestoreSession(param[0], param[1]);
                    success = m_Commander.AnnounceUpload(param[3], out completion);
                    answer = Map("status", success ? "1" : "0");
                    return success || IsRefusal(completion);

                case "Upload.Execute.Start":
                    m_UploadSize = new FileInfo(param[3]).Length;
                    m_Completed = false;
                    m_Commander.StartUpload(param[3], false);
                    return true;

                case "Upload.Execute.Progress":
                    // The bytes sent include the request's own parts beside the file: 100 is all.
                    long sent = m_Commander.GetUploadProgress();
                    answer = (m_UploadSize == 0 ? 100 : Math.Min(100, sent * 100 / m_UploadSize)).ToString(CultureInfo.InvariantCulture);
                    return true;

                case "Upload.Execute.Result":
                    string fileUuid = "";
                    if (m_Commander.UploadSucessfull())
                    {
                        m_Completed = m_Commander.CompleteUpload(out fileUuid, out completion);
                    }
                    answer = Map("fileUUID", fileUuid);
                    return true;

                case "Upload.Execute.Cancel":
                    success = m_Commander.CancelUpload(out completion);
                    answer = Map("status", success ? "1" : "0");
                    return success || IsRefusal(completion);

                case "Upload.Complete":
                    answer = Map("status", m_Completed ? "1" : "0");
                    return true;

                case "GetContactList":
                    string contacts;
                    success = m_Commander.GetContactList(out contacts, out completion);
                    answer = contacts;
                    return success;
            }
            return false;
        }

        static void Renew()
        {
            m_Commander = new WebApiCommander();
            if (m_UserId != null)
            {
                m_Commander.RestoreSession(m_UserId, m_SessionId);
            }
        }

        /// <summary>
        /// The server answered and said no (status 0), as against a time-out or an answer that
        /// could not be read, which end the command with the error status.
        /// </summary>
        static bool IsRefusal(WebApiCommander.TaskCompletion completion)
        {
            return completion != WebApiCommander.TaskCompletion.TimeOut &&
                   completion != WebApiCommander.TaskCompletion.WrongXML &&
                   completion != WebApiCommander.TaskCompletion.ServiceNotAvailable;
        }

        static string Map(params string[] keysAndValues)
        {
            var map = new System.Xml.Linq.XElement("map");
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                map.Add(new System.Xml.Linq.XElement("entry", new System.Xml.Linq.XAttribute("key", keysAndValues[i]), keysAndValues[i + 1]));
            }
            return map.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }
    }
}
