using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolvoDex.Utils
{
    /// <summary>
    /// Facts about a printer read from its model name and firmware version.
    /// </summary>
    public static class PrinterUtils
    {
        /// <summary>
        /// The printers whose firmware the program updates itself: the models listed in the
        /// configuration (/Config/Values/TurboTajModels, separated by ';').
        /// </summary>
        public static bool IsTurboTajPrinter(string modelName)
        {
            string models = ConfigMgr.Instance.ReadString("/Config/Values/TurboTajModels") ?? string.Empty;
            return !string.IsNullOrEmpty(modelName) && models.Split(';').Any(model => model.Trim() == modelName);
        }

        /// <summary>
        /// Compares the version at the end of a firmware version string (such as TT6-TTAJ_7.0.1.2,
        /// read as 7000102: two digits for each number after the first) with a version number:
        /// -1 when older, 0 when the same, 1 when newer. A string with no version is older.
        /// </summary>
        public static int CompareFirmware(string fwVersion, int version)
        {
            Match match = Regex.Match(fwVersion ?? string.Empty, @"(\d+)\.(\d+)\.(\d+)\.(\d+)$");
            if (!match.Success)
            {
                return -1;
            }
            int number = 0;
            for (int i = 1; i <= 4; i++)
            {
                number = number * (i == 1 ? 1 : 100) + int.Parse(match.Groups[i].Value);
            }
            return Math.Sign(number.CompareTo(version));
        }
    }
}
