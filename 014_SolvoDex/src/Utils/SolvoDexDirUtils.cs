using System;

namespace SolvoDex.Utils
{
    /// <summary>
    /// The application's data folder.
    /// </summary>
    public static class SolvoDexDirUtils
    {
        public static String GetSolvoDexAppDataDir()
        {
            // Get the common OS path for user related application data (aka profile root or Application Data)
            // N.B. This works for both remote and local profiles.
            string osAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Append vendor name
            string osAppDataDir = System.IO.Path.Combine(osAppDataFolder, "MellaDor");

            // Ensure top folder exists
            System.IO.Directory.CreateDirectory(osAppDataDir);

            // Read app data dir name ("solvoDex")
            string productName = ConfigMgr.Instance.ReadString("/Config/Values/SolvoDexAppDataDir");

            // Construct complete path to data folder
            string solvoDexAppDataDir = System.IO.Path.Combine(osAppDataDir, productName);

            // Ensure app data folder exists
            System.IO.Directory.CreateDirectory(solvoDexAppDataDir);

            return solvoDexAppDataDir;
        }
    }
}
