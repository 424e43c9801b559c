/*
 * Prepares an announce copy of a package file. The constructor opens the package through the COM
 * package library, reads a display name, sets the given author on every job, and writes the
 * announce file into a fixed subfolder of the given temporary folder. If anything fails, the file
 * name is cleared, so GetPackageName returns an empty string and Clean does nothing. Otherwise
 * GetPackageName gives the announce file's full path and Clean deletes it.
 */
using System;
using System.IO;
using HPrintPackingInterfaceLib;
using System.Runtime.InteropServices;

namespace WebAPIClient
{
  class Announce
  {
    const string m_PredefinedAnnounceTmpFolder = "HPrintClientAnnounceTmp";
    string m_WorkingFolder;
    string m_AnnounceTmpFilename;
    string m_PackageFriendlyName;

    /// <summary>
    /// The folder is joined the same way with or without a trailing backslash: "C:\Temp" and
    /// "C:\Temp\" both give C:\Temp\ followed by the fixed subfolder name.
    /// </summary>
    public Announce(string tmpFolder, string packageName, string authorName)
    {
      // 1) Create Working Directory for sources and Temporary Announce
      if (tmpFolder.EndsWith("\\"))
        m_WorkingFolder = tmpFolder + m_PredefinedAnnounceTmpFolder;
      else
        m_WorkingFolder = tmpFolder + @"\" + m_PredefinedAnnounceTmpFolder;

      if (Directory.Exists(m_WorkingFolder) == false)
      {
        Directory.CreateDirectory(m_WorkingFolder);
      }

      // 2) Create Announce FileName
      char[] separator          = { '\\', '/' };
      // Keeps only the last path segment. For example, "C:\pkgs\job.hpp" gives "job.hpp" inside
      // the working folder (under Mono the folders found are joined with '/'). A name without
      // separators is used whole.
      String[] splitPackageName = packageName.Split(separator);
      m_AnnounceTmpFilename     = m_WorkingFolder + @"\" + splitPackageName[splitPackageName.GetLength(0) - 1];

      // 3) Create Announce in temporary foldr
      try
      {
        // A failure to create the COM object happens outside the inner try. Only the outer handler
        // runs in that case, so Shutdown is not called.
        HPrintPackage hprintPackage = new HPrintPackageClass();
        short packageHandle = 0; 

        try
        {
          hprintPackage.Init(m_WorkingFolder);
          hprintPackage.Open(packageName, out packageHandle);
          hprintPackage.GetName(packageHandle, out m_PackageFriendlyName);

          short nbOfJobs = 0;
          hprintPackage.EnumJobsInPackage(packageHandle, out nbOfJobs);
          // Jobs are numbered from 1 to nbOfJobs. With zero jobs the loop is skipped and the name
          // from GetName is kept.
          for (short jobIdx = 1; jobIdx <= nbOfJobs; jobIdx++)
          {
            // When the package has no name of its own, the name of job 1 is used instead.
            if ((m_PackageFriendlyName.Length == 0) && (jobIdx == 1))
            {
              hprintPackage.GetJobName(packageHandle, jobIdx, out m_PackageFriendlyName);
            }
            hprintPackage.SetJobAuthorName(packageHandle, jobIdx, authorName);
          }

          hprintPackage.Commit(packageHandle);
          hprintPackage.CreateAnnouncePackage(packageHandle, m_AnnounceTmpFilename);
          hprintPackage.Close(packageHandle);
        }
        catch (COMException comEx)
        {
          // The cleared file name marks the failure for GetPackageName and Clean. The friendly
          // name stays null if the error came before GetName.
          m_AnnounceTmpFilename = "";
          hprintPackage.Shutdown();
          GalriRix.ProxyLogs.LogMessage("Announce Package Generation", comEx.Message);
        }
      }
      catch (Exception ex)
      {
        m_AnnounceTmpFilename = "";
        GalriRix.ProxyLogs.LogMessage("Loading Package Lib", ex.Message); 
      }
    }

    public string GetPackageName() {
      if (m_AnnounceTmpFilename.Length > 0)
      {
        FileInfo fileInfo = new FileInfo(m_AnnounceTmpFilename);
        // FullName turns a relative tmpFolder into an absolute path, resolved against the current
        // directory.
        return fileInfo.FullName;
      }
      return "";
    }

    public string GetPackageFriendlyName()
    {
      // Returns null when construction failed before the name was read.
      return m_PackageFriendlyName;
    }

    public void Clean()
    {
      if (m_AnnounceTmpFilename != "")
      {
        FileInfo fileInfo = new FileInfo(m_AnnounceTmpFilename);
        // FileInfo.Delete does not throw when the file is already gone, so calling Clean twice is
        // harmless.
        fileInfo.Delete();
      }
    }
  }
}
