using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.VisualBasic.FileIO;
using System.IO;

namespace SolvoDex.Model
{
    /// <summary>
    /// Helper class that execute a copy of the files in the automatically created folder.
    /// </summary>
    public class LocalCopy
    {
        /// <summary>
        /// Method that check if the local Directory exist and copies the jobs into it
        /// </summary>
        /// <param name="jobs">Jobs</param>
        /// <param name="localCopyDirectory">Local Copy Directory</param>        
        /// <returns>True if the directory exist, otherwise False</returns>
        public bool Execute(List<Job> jobs, string localCopyDirectory)
        {
            // A missing directory returns false and copies nothing; failures of individual copies
            // are not reflected in the result.
            if (Directory.Exists(localCopyDirectory))
            {
                MakeLocalCopy(jobs, localCopyDirectory);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method that execute copies of files in the local copy directory
        /// </summary>
        /// <param name="jobsToCopy">Jobs</param>
        /// <param name="localCopyDirectory">LocalCopyDirectory</param>
        /// <returns>if the file is copied true, otherwise false</returns>
        private bool MakeLocalCopy(List<Job> jobsToCopy, string localCopyDirectory)
        {
            bool res = true;
            
            foreach (Job job in jobsToCopy)
            {
                    try
                    {
                        // Shows the shell copy dialogs, including overwrite prompts; a user cancel
                        // throws and is caught below. Jobs with the same file name target the same
                        // destination.
                        FileSystem.CopyFile(job.Path, Path.Combine(localCopyDirectory, Path.GetFileName(job.Path)), UIOption.AllDialogs, UICancelOption.ThrowException);                        
                    }
                    catch (OperationCanceledException)
                    {
                        // One failed or cancelled job does not stop the remaining copies.
                        res = false;
                    }
                    catch (Exception e)
                    {
                        res = false;
                        Trace.WriteLine("Error copying job to local computer: " + e.ToString());
                    }                
            }
            return res;
        }
    }
}
