// Stand-in for the plug-in's native wrapper around AutoCAD's plot configuration (placeholder in
// 004_SolvoDexACADWrapper/src/Utils.cs, built with this file): custom papers on a plot device.
using System.Globalization;
using Autodesk.AutoCAD.PlottingServices;

namespace SolvoDex.ACAD.Wrapper
{
    public abstract partial class Utils
    {
        /// <summary>
        /// Adds a paper of width by height millimetres, printable to the edge, to the device of the
        /// configuration, and gives back its canonical and local names.
        /// </summary>
        public static void MakeCustomPaper(PlotConfig plotConfig, double width, double height,
            ref string canonicalMediaName, ref string localMediaName)
        {
            string size = string.Format(CultureInfo.InvariantCulture, "{0:0.00}_x_{1:0.00}_MM", width, height);
            canonicalMediaName = "UserDefinedMetric_(" + size + ")";
            localMediaName = "User defined (" + size.Replace('_', ' ') + ")";
            plotConfig.Device.AddMedia(canonicalMediaName, localMediaName, width, height);
        }
    }
}
