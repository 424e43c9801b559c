/*
 * Builds a print package from a list of jobs plus a metadata file and uploads it through the proxy
 * held by the base class, reporting success as a bool rather than throwing. Two private helpers
 * copy job files into a folder and create a time-stamped folder under a given directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.FileIO;

namespace SolvoDex.Model
{
    public class HeleniPrint : HeleniEvent
    {
        #region Constructors & Destructors
        public HeleniPrint(IProxy proxy) : base(proxy)
        {
        }
        #endregion Constructors & Destructors

        /// <summary>
        /// Returns the result of Upload, so callers can tell whether the package reached the
        /// server.
        /// </summary>
        public bool Execute(List<JobToUpload> jobs, string packageName, string printerName, string authorName, string metadata)
        {
            return Upload(jobs, packageName, printerName, authorName, metadata);

        }

        /// <summary>
        /// Any exception from packaging or upload is logged through Trace and reported as false.
        /// The package and metadata files are deleted only after a successful upload, so after a
        /// failure they stay on disk. If packaging itself failed, fullPackageName is still empty in
        /// the log.
        /// </summary>
        private bool Upload(List<JobToUpload> jobs, string packageName, string printerName, string authorName, string metadata)
        {
            bool uploaded = false;
            string fullPackageName = string.Empty;
            try
            {
                string metadataFileName = PackageUtils.CreateMetadataFileName(packageName, metadata);
                fullPackageName = PackageUtils.CreatePrintPackage(jobs, packageName, printerName, authorName, metadataFileName);

                uploaded = ProxyUtils.Upload(fullPackageName, m_proxy);

                // delete local aux files
                if (uploaded)
                {
                    File.Delete(fullPackageName);

                    File.Delete(metadataFileName);
                }
            }
            catch (COMException com)
            {
                
                Trace.WriteLine("Error executing share. Package: " + fullPackageName + ". Exception: " + com.ToString());
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error executing share. Package: " + fullPackageName + ". Exception: " + ex.ToString());
            }
            
            return uploaded;
        }

        /// <summary>
        /// Copies each job file into the directory under its own file name, with shell progress
        /// dialogs. A cancel or an error sets the result to false but the loop goes on with the
        /// next job, so true means every copy succeeded.
        /// </summary>
        private bool MakeLocalCopy(List<Job> jobsToCopy, string localCopyDirectory)
        {
            bool copyDone = true;

            foreach (Job job in jobsToCopy)
            {
                try
                {
                    FileSystem.CopyFile(job.Path, Path.Combine(localCopyDirectory, Path.GetFileName(job.Path)), UIOption.AllDialogs, UICancelOption.ThrowException);
                }
                catch (OperationCanceledException)
                {
                    copyDone = false;
                }
                catch (Exception ex)
                {
                    copyDone = false;
                    Trace.WriteLine("Error coping job to local computer: " + ex.ToString());
                }
            }

            return copyDone;
        }

        /// <summary>
        /// The folder name is the local time down to the second plus the AM/PM designator, so two
        /// calls in the same second share one folder. The path is returned even when creation
        /// failed; the error is only logged.
        /// </summary>
        private string CreateDirectoryForLocalCopy(string localCopyDirectory)
        {
            string dirName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_tt");

            string path = localCopyDirectory + "\\" + dirName;
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error at CreateDirectoryForLocalCopy. Path: " + localCopyDirectory + ". Exception: " + ex.ToString());
            }

            return path;
        }
    }
}
