/*
 * Abstracts the web API client: sign-in and sign-out, a staged upload of announce and carrier
 * packages, remote print status, and generic REST calls. Most methods return a bool, and many also
 * hand back a WebApiCommander.TaskCompletion code through an out parameter. Callers therefore get
 * both a flag and a completion code.
 */
using System;
using System.Collections.Generic;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ObvaTo
{
    public interface IWebApiCommander
    {
        string ServiceUri { get;}
        bool Autenticate(string username, string password, bool expireSession, out string sessionToken, out string userId, out WebApiCommander.TaskCompletion completionCode);
        void RestoreSession(string userId, string sessionId);
        bool Deautenticate(out WebApiCommander.TaskCompletion completionCode);
        bool AnnounceUpload(string announcePackageName, out WebApiCommander.TaskCompletion taskCompletionCode);
        void StartUpload(string carrierPackage, bool isRemotePrinting);
        /// <summary>
        /// Progress is an Int64, matching the long byte counts the coordinator keeps per item.
        /// </summary>
        Int64 GetUploadProgress();
        string GetRemotePrintStatus(string userId, string sessionToken, string eventId, out string remotePrinterName);
        bool UploadSucessfull();
        bool CompleteUpload(out string fileUuid, out WebApiCommander.TaskCompletion taskCompletionCode);
        bool CancelUpload(out WebApiCommander.TaskCompletion taskCompletionCode);
        bool GetContactList(out string contactsTicket, out WebApiCommander.TaskCompletion completionCode);

        bool ExecuteRestApiGet(string request, out string result);
        bool ExecuteRestApiPost(string request, Dictionary<string, string> fields, out string result);
        /// <summary>
        /// The binary GET is split into separate start, progress and result methods rather than one
        /// blocking call.
        /// </summary>
        void ExecuteBinaryRestApiGetStart(string request);
        bool ExecuteBinaryRestApiGetProgress(out string progress);
        bool ExecuteBinaryRestApiGetResult(out string result);
    }
}
