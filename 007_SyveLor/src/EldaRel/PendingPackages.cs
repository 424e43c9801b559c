/*
 * Lists the .pkg or .plt files in a folder, oldest first by creation time. Each pair is compared
 * by Directory.GetCreationTime. If the sort throws, the error is logged and the array is returned
 * in the order Directory.GetFiles produced.
 */
using System;
using System.IO;

namespace EldaRel
{
    class CreationDateComparer : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Directory.GetCreationTime also works on files. For a path that no longer exists it
            // returns a fixed early default time instead of throwing, so a vanished file sorts
            // first.
            return Directory.GetCreationTime(x).CompareTo(Directory.GetCreationTime(y));
        }
    }

    public static class PendingPackages
    {
        /// <summary>
        /// Returns a list of package names, sorted by creation date
        /// </summary>
        /// <param name="folder">location of the .pkg files to get</param>
        /// <returns></returns>
        public static String[] GetSortedPackages(String folder)
        {
            string[] packages = Directory.GetFiles(folder, "*.pkg");

            try
            {
                Array.Sort(packages, new CreationDateComparer());
            }
            catch (Exception e)
            {
                ProxyLogs.LogMessage("GetPendingPackagesSorted", "Exception sorting package list " + e.Message);
            }

            return packages;
        }
        public static string[] GetSortedPlots(string folder)
        {
            string[] plots = Directory.GetFiles(folder, "*.plt");

            try
            {
                Array.Sort(plots, new CreationDateComparer());
            }
            catch (Exception e)
            {
                ProxyLogs.LogMessage("GetPendingPlostSorted", "Exception sorting plots list " + e.Message);
            }

            return plots;
        }
       
    }
}
