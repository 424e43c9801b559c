/*
 * Watches an inbox folder for .pkg packages and hands them, oldest first by creation time, to the
 * operating system from an outbox folder. It also answers a single command, ShowUploadStatus, on
 * its own IPC channel. The constructor creates both folders and empties the outbox. A countdown
 * makes each worker cycle scan the inbox about every 2 s when it is empty, and every cycle while
 * packages remain, submitting one package per scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

using SyveLor;

namespace AlviVo
{
    class RepositoryInterface : InterfaceWorker
    {
    	private const string m_IPCKey = "RepositoryIPC";
	    private const string m_ShowUploadStatusCmd = "ShowUploadStatus";
	    /// <summary>
	    /// Pause in milliseconds at the end of each worker cycle.
	    /// </summary>
	    private const int m_MSForCicle =  500;

    	private CIPC m_RepositoryIPC;
    	private string m_InBoxFolder;
    	
    	
    	private string m_OutBoxFolder;

        private Coordinator m_ProxyCoordinator = null;
        /// <summary>
        /// Cycles remaining before the next inbox scan.
        /// </summary>
        private int m_WaitCiclesForCheckPackages;

        public RepositoryInterface(ref Coordinator proxyCoordinator)
        {
        	m_ProxyCoordinator = proxyCoordinator;
            m_RepositoryIPC = new CIPC((int)SharedIPC.State.CompatibilityMode, m_IPCKey);
			m_RepositoryIPC.ClearIPCValues();

        	string strTempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage";
            m_InBoxFolder = strTempFolder + "\\HPIPInbox";
            m_OutBoxFolder = strTempFolder + "\\HPIPOutBox";

            if (Directory.Exists(m_InBoxFolder) == false)
            {
            	Directory.CreateDirectory(m_InBoxFolder);
            }

            
            // Outbox files from an earlier run are deleted at startup, whatever their extension.
            if (Directory.Exists(m_OutBoxFolder) == true)
            {
                string[] orderedOutbox = Directory.GetFiles(m_OutBoxFolder, "*.*");
                foreach (string sFile in orderedOutbox)
                {
                    File.Delete(sFile); 
                }
            }
            else
            {
            	Directory.CreateDirectory(m_OutBoxFolder);
            }

            m_WaitCiclesForCheckPackages = 4;

        }

        protected override void IPC_observer()
        {
            int status = (int)SharedIPC.State.IPCFail;
            if (m_RepositoryIPC.GetCommandStatus(ref status))
            {
                if (status == (int)SharedIPC.State.Break)
                {
                    m_RepositoryIPC.SetCommandStatus(ProcessCommand());
                }
            }

            // Countdown from 4: 4→3→2→1→0, so the scan happens on the 4th cycle, about 2 s. After
            // a submission the counter is reset to 1, so the next cycle scans again, draining a
            // backlog at one package per 500 ms.
            if (--m_WaitCiclesForCheckPackages == 0 )
            {
                var pendingPackages = GalriRix.Utils.PendingPackages.GetSorted(m_InBoxFolder);
                if (pendingPackages.Length > 0)
                {
                    SubmitPackageToHPIP(pendingPackages[0]);
                    m_WaitCiclesForCheckPackages = 1;
                }
                else
                {
                    m_WaitCiclesForCheckPackages = 4;
                }
            }

            System.Threading.Thread.Sleep(m_MSForCicle);
        }

        /// <summary>
        /// Moves the package by copying it (overwriting any file of the same name) and then
        /// deleting the original. It then launches the copied file, so what runs depends on how the
        /// system handles .pkg files.
        /// </summary>
        private void SubmitPackageToHPIP(string packageFile)
        {
            FileInfo fiPackage = new FileInfo(packageFile);
            string packageLoaded = m_OutBoxFolder + "\\" + fiPackage.Name;

            try
            {
                fiPackage.CopyTo(packageLoaded, true);
                fiPackage.Delete();
            }
            catch (System.IO.IOException)
            {
                // The package stays in the inbox and is retried on a later scan.
                return; // can't access the file, dont signal it to HPIP.
            }
            
            
            Process process = new Process();
            process.StartInfo.FileName = packageLoaded;

            try
            {
                // Win32Exception is raised when the file cannot be started, for example when no
                // program is associated with it. The package stays in the outbox.
                process.Start();
            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// ShowUploadStatus only raises a ShowStatus request; any other command, or an unreadable
        /// one, returns ProcessFailed.
        /// </summary>
        private int ProcessCommand()
        {
            string strCommand = "";
            int processStatus = (int)SharedIPC.State.ProcessFailed;

            if (m_RepositoryIPC.GetCommandStr(ref strCommand))
            {
                if (strCommand.CompareTo(m_ShowUploadStatusCmd) == 0)
                {
                    
                    m_ProxyCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
                    processStatus = (int)SharedIPC.State.Ok;
                }
				else
                {
                    processStatus = (int)SharedIPC.State.ProcessFailed;
                }
            }
			else
            {
				processStatus = (int)SharedIPC.State.ProcessFailed;
            }
            return processStatus;
        }
    }

}
