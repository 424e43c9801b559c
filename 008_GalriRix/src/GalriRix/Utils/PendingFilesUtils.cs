/*
 * Helpers for pending .pkg files. PendingUploads counts packages directly in the storage root and
 * turns the count into localized text. PendingPackages lists a given folder's packages ordered by
 * creation time, for submission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GalriRix.Utils
{
    class CreationDateComparer : IComparer<String>
    {
        public int Compare(String x, String y)
        {
            // Ascending order, so the oldest file comes first. Directory.GetCreationTime also
            // works on file paths.
            return Directory.GetCreationTime(x).CompareTo(Directory.GetCreationTime(y));
        }
    }

    public static class PendingUploads
    {
        public static string GetText()
        {
            string strResult = String.Empty;

        	string strRepositoryFolder = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage");
            // Searches only the top level; packages in subfolders such as the inbox are not
            // counted.
            String[] roGetJobs = Directory.GetFiles(strRepositoryFolder, "*.pkg");
            if (roGetJobs.Length > 0)
            {
                // With 3 packages, the text is "3 " followed by the localized suffix.
                strResult = roGetJobs.Length + " " + ProxyResources.GetString("IDS_EVENTS_TO_BE_UPLOADED");
            }
            else
            {
                strResult = ProxyResources.GetString("IDS_NO_EVENTS_TO_BE_UPLOADED");
            }

            return strResult;
        }

        public static int GetNumber()
        {
            string strRepositoryFolder = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\HPrintJobsStorage");
            String[] roGetJobs = Directory.GetFiles(strRepositoryFolder, "*.pkg");
            return roGetJobs.Length;
        }
    }

    public static class PendingPackages
    {
        public static string[] GetSorted(string folder)
        {
            string[] orderedFiles = Directory.GetFiles(folder, "*.pkg");
            // If the comparer throws, for example because a file vanishes mid-sort, the error is
            // logged and the array is returned in unspecified order.
            try
            {
                Array.Sort(orderedFiles, new CreationDateComparer());
            }
            catch (Exception e)
            {
                GalriRix.ProxyLogs.LogMessage("GetPendingPackagesSorted", "Exception sorting package list " + e.Message);
            }

            return orderedFiles;
        }
    }

}
