using System.IO;

namespace SolvoDex.Utils
{
    public static class UniqueFileNameGenerator
    {
        /// <summary>
        /// A path beside the given file named after the job (its name and extension); a number is
        /// added before the extension while a file of that name exists.
        /// </summary>
        public static string BuildUniqueFileNameWithJobName(string path, string jobName)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(jobName);
            string extension = Path.GetExtension(jobName);
            string candidate = Path.Combine(folder, jobName);
            for (int i = 1; File.Exists(candidate); i++)
            {
                candidate = Path.Combine(folder, name + " (" + i + ")" + extension);
            }
            return candidate;
        }
    }

    public static class NetUtils
    {
        public static bool IsConnectedToInternet
        {
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
