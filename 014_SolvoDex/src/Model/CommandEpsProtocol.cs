/*
 * Builds and submits the file list for a command line that arrives as a server URL. Process first
 * parses the command line. If it carries an event ID, the event's details are fetched through the
 * proxy and its files are added as remote entries: either those whose IDs are listed in the URL
 * or, when none are listed, each file still marked "ADDED". Without an event ID, a single listed
 * path that exists on disk is added as a local file. Whatever was added is then submitted through
 * the application controller.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using SolvoDex.Controllers;

namespace SolvoDex.Model
{
    public class CommandEpsProtocol : CommandApplicationBase
    {
        private readonly SolvoDex.Controllers.IApplicationController m_applicationController;
        private readonly IProxy m_proxy;
        private readonly string m_commandLine;

        private readonly HPEPSProtocol m_epsProtocol;

        /// <summary>
        /// Stays false until Process runs; records whether the command line parsed.
        /// </summary>
        public bool WasParsedOk { get; protected set; }

        public CommandEpsProtocol(string commandLine, 
            SolvoDex.Controllers.IApplicationController applicationController,
            IProxy proxy)
        {
            m_applicationController = applicationController;
            m_proxy = proxy;
            m_commandLine = commandLine;
            // Only stores its inputs; nothing is parsed or fetched until Process.
            m_epsProtocol = new HPEPSProtocol();
        }

        protected CommandEpsProtocol()
        {
        }

        public string EventID { get; private set; }
        public EventInfo EventInfo { get; private set; }

        public override bool IsLoginRequired()
        {
            return true;
        }

        public override bool RequiresUserAttention()
        {
            return true;
        }

        public override bool RequiresPreview()
        {
            return true;
        }

        public override bool Process()
        {
            WasParsedOk = m_epsProtocol.Parse(m_commandLine);
            if (false == WasParsedOk)
                return false;

            EventID = m_epsProtocol.EventID;
            
            //startup from streamer passes in the event ID
            if (string.IsNullOrEmpty(EventID) == false)
            {
                // A failed fetch ends the command before any file is added or submitted.
                if (false == RetrieveEventInfo())
                    return false;
                
                AddOnlyCheckedFiles();
            }
            //startup from proximity passes in single file from URI
            else if(1 == m_epsProtocol.FileListInUrl.Count && File.Exists(m_epsProtocol.FileListInUrl[0])) 
            {
                // A local file added this way is not deleted after printing and keeps the scale
                // set by the file.
                Add(new InputFile(m_epsProtocol.FileListInUrl[0],
                    "From v4. Clap your hands", false, InputFile.ScaleMode.AsSpecifiedByFile));
            }
            // Also reached when neither branch added anything; SubmitNewFiles then has an empty
            // list and returns true.
            return SubmitNewFiles(m_applicationController);
        }

        private void AddOnlyCheckedFiles()
        {
            if (AreFilesSpecifiedInUrl())
            {
                IEnumerable<RemoteFileInfo> remoteFileInfos =
                    EventInfo.Files.Where(file => (m_epsProtocol.FileListInUrl.Contains(file.FileID)));
                AddFilesToList(remoteFileInfos);
            }
            else
            {
                AddAllValidFilesInEvent();
            }
        }

        private bool AreFilesSpecifiedInUrl()
        {
            return m_epsProtocol.FileListInUrl.Count > 0;
        }

        private void AddFilesToList(IEnumerable<RemoteFileInfo> remoteFileInfos)
        {
            foreach (RemoteFileInfo file in remoteFileInfos)
            {
                string displayName = file.FileName;
                string ext = string.Empty;
                try
                {
                    // GetExtension can throw on invalid path characters; the name is then treated
                    // as having no extension.
                    ext = System.IO.Path.GetExtension(file.FileName);
                }
                catch
                {
                }
                // Appends the format when the name has no extension or a different one. For
                // example, "report" with format "pdf" becomes "report.pdf", while "scan.PDF" is
                // kept, because only the extension is lowercased before the compare.
                if (string.IsNullOrEmpty(ext) || !ext.ToLower().Equals('.' + file.FileFormat))
                {
                    displayName = file.FileName + "." + file.FileFormat;
                }

                bool isSelected = true;

                // Every entry added here is marked selected.
                Add(new RemoteInputFile(file.FileID, displayName, isSelected));
            }
        }

        private void AddAllValidFilesInEvent()
        {
            //don't create preview entries for files that have been deleted from the event
            IEnumerable<RemoteFileInfo> remoteFileInfos =
                EventInfo.Files.Where(file => (file.Status == "ADDED"));
            AddFilesToList(remoteFileInfos);
        }
        /// <summary>
        /// When IDs are listed, adds every file not deleted from the event but selects only the
        /// listed ones, and uses the raw file name without appending an extension.
        /// </summary>
        private void AddCheckedUncheckedFiles()
        {
            if (AreFilesSpecifiedInUrl())
            {
                IEnumerable<RemoteFileInfo> remoteFileInfos = EventInfo.Files.Where(FileNotDeletedFromEvent);

                foreach (RemoteFileInfo file in remoteFileInfos)
                {
                    bool selected = m_epsProtocol.FileListInUrl.Contains(file.FileID);
                    Add(new RemoteInputFile(file.FileID, file.FileName, selected));
                }
            }
            else
            {
                AddAllValidFilesInEvent();
            }
        }

        private static bool FileNotDeletedFromEvent(RemoteFileInfo file)
        {
            return file.Status == "ADDED";
        }

        /// <summary>
        /// Fills EventInfo from the proxy. On failure EventInfo is left as it was, so it may be
        /// read only after this returns true.
        /// </summary>
        private bool RetrieveEventInfo()
        {
            GetEventInfoAPIRequest request = new GetEventInfoAPIRequest(m_proxy);
            request.EventID = EventID;
            ProxyAPIRequest.RequestResult result = request.Run();
            if (ProxyAPIRequest.RequestResult.Success != result)
            {
                System.Diagnostics.Trace.WriteLine("An error occurred retrieving event info. Command: " + m_commandLine);
                return false;
            }

            EventInfo = request.EventInfo;

            return true;
        }
    }
}
