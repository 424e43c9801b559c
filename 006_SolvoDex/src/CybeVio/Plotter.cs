using System;

namespace CybeVio
{
    /// <summary>
    /// Shared plotting interface for the project
    /// </summary>
    public abstract class Plotter
    {
        /// <summary>
        /// Cancelled is 0; the other states follow as 1, 2, 3 and 4. NotAttempted means the plot
        /// was refused before anything was plotted.
        /// </summary>
        public enum PlotStatus
        {
            Cancelled = 0,
            FileAvailable,
            WaitForFile,
            DontWaitForFile,
            NotAttempted
        }

        /// <summary>
        /// targetDeviceName is passed by ref, so an implementation may replace the caller's device
        /// name.
        /// </summary>
        public abstract PlotStatus Plot(ref string targetDeviceName, string mediaName, string styleName, string pageSetupName, string presetName);
        public abstract String GetOutputFileName();

    }
}
