/*
 * Holds shared folder, file, size and limit constants. It also offers a helper that turns a string
 * id into text through whatever ILiteralStringLocator the ServiceLocator has registered. When no
 * locator is available, the helper falls back to an empty string.
 */
using System;
using System.Diagnostics;
using System.Windows;

using SolvoDex.Services;
using SolvoDex.Utils;

namespace SolvoDex {
    /// <summary>
    /// This is a static class that holds the most commonly accessed data in the application.
    /// </summary>
    public static class Constants {
        public const string HPrintPackageDir = "HPrintPackageDir\\";
        public const string HPrintDownDir = "HPrintDownDir\\";
        public const string HPAppDataDir = "MellaDor";
        public const string SettingsFile = "settings.xml";
        public const string emailContactDefault = "printing.support@support.example";
        public const double StandardRollWidthToleranceInch = 0.2;
        public const double MaxDWFPixels = 29768.0;
        public const double MaxPDFPixels = 32768.0;
        public const String TurboTajFirmwareUpdateURL = "http://firmware.example/TTfwupdate/INCR_TT_7.0.1.2.plt";
        public const String TurboTajFirmwareUpdateMD5Hash = "99B3AFA47755C71F6026A126FD063C41";

        public const uint MaxDaysMetrics = 7;

        /// <summary>
        /// Returns the locator's text for id. Callers get string.Empty both when no
        /// ILiteralStringLocator is registered and when the lookup throws, so an empty result
        /// cannot tell these cases apart.
        /// </summary>
        public static string getLiteralString(String id) {
            if ( ServiceLocator.Instance.GetService<ILiteralStringLocator>() == null ) {
                return string.Empty;
            }
            String returnString = string.Empty;
            try {
                ILiteralStringLocator service = ServiceLocator.Instance.GetService<ILiteralStringLocator>();
                returnString = service.GetStringNames(id);
            } catch ( Exception e ) {
                // The exception is only traced and not rethrown, so a failed lookup never reaches
                // the caller.
                Trace.WriteLine("Error trying to get literal string for id: " + id + ", exception: " + e.ToString());
            }
            return returnString;
        }
    }
}
