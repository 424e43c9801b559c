/*
 * Packages jobs for the uploader and forwards requests to it. PackageUtils writes the metadata
 * file, then builds the .pkg zip from the job files, their page thumbnails, that metadata file and
 * a generated package.xml, with both files in the temporary folder. XmlParamsLargeFormat turns a
 * job's settings into a print ticket string. ProxyUtils passes package names and print parameters
 * to the IProxy, turns any exception into a traced false, and reads or writes the default account
 * values through ConfigRegistry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using AppDataWrapperNS;
using SolvoDex.Utils;

namespace SolvoDex.Model
{
    /// <summary>
    /// Builds the print packages (.pkg) that the uploader sends: a zip archive whose package.xml
    /// names the package and its jobs (the format of the packing library), with the jobs' files,
    /// their pages' thumbnails (&lt;page thumb=".."/&gt; of a job) and the print settings
    /// (metadata.xml).
    /// </summary>
    public static class PackageUtils
    {
        public const string ManifestEntry = "package.xml";
        public const string MetadataEntry = "metadata.xml";

        /// <summary>
        /// Writes the print settings of a package to a file of the temporary folder and returns
        /// its name.
        /// </summary>
        public static string CreateMetadataFileName(string packageName, string metadata)
        {
            // The file name comes from the package name, so an existing file for the same package
            // is overwritten. For example, package "Plans" gives "Plans_metadata.xml" in the temp
            // folder.
            string fileName = Path.Combine(Path.GetTempPath(), packageName + "_" + MetadataEntry);
            File.WriteAllText(fileName, metadata);
            return fileName;
        }

        /// <summary>
        /// Writes the package to the temporary folder and returns its name.
        /// </summary>
        public static string CreatePrintPackage(List<HeleniEvent.JobToUpload> jobs, string packageName, string printerName,
                                                string authorName, string metadataFileName)
        {
            // FileMode.Create also replaces an earlier package of the same name. Disposing the
            // archive writes the zip's directory and closes the file stream.
            string packageFileName = Path.Combine(Path.GetTempPath(), packageName + ".pkg");
            // A null printer or author becomes an empty attribute rather than a missing one.
            var manifest = new XElement("package", new XAttribute("name", packageName), new XAttribute("printer", printerName ?? ""));
            using (var zip = new ZipArchive(new FileStream(packageFileName, FileMode.Create), ZipArchiveMode.Create))
            {
                for (int i = 0; i < jobs.Count; i++)
                {
                    // Entries are named by the job's 1-based position plus its file extension, so
                    // jobs with equal names never collide. For example, the second job, plan.pdf,
                    // is stored as "2.pdf".
                    string entry = (i + 1) + Path.GetExtension(jobs[i].Path);
                    zip.CreateEntryFromFile(jobs[i].Path, entry);
                    var job = new XElement("job", new XAttribute("name", jobs[i].JobName), new XAttribute("author", authorName ?? ""),
                                           new XAttribute("file", entry));
                    List<string> thumbs = jobs[i].GetPageList();
                    // Thumbnails are taken in page order, and the loop stops at the first page
                    // whose file is missing. With pages 1 and 3 present but page 2 missing, only
                    // page 1 is packed.
                    for (int page = 0; page < thumbs.Count && File.Exists(thumbs[page]); page++)
                    {
                        // Combines job position and page position: page 3 of job 2 with a .png
                        // thumbnail becomes "2_3.png".
                        string thumb = (i + 1) + "_" + (page + 1) + Path.GetExtension(thumbs[page]);
                        zip.CreateEntryFromFile(thumbs[page], thumb);
                        job.Add(new XElement("page", new XAttribute("thumb", thumb)));
                    }
                    manifest.Add(job);
                }
                // The metadata file must exist, since CreateEntryFromFile throws otherwise. It is
                // stored under the fixed name metadata.xml, whatever its temp name.
                zip.CreateEntryFromFile(metadataFileName, MetadataEntry);
                // The manifest is written last, once every job element has been added to it.
                using (Stream stream = zip.CreateEntry(ManifestEntry).Open())
                {
                    new XDocument(manifest).Save(stream);
                }
            }
            return packageFileName;
        }

        /// <summary>
        /// The print ticket of a large-format job (CordobaPrintTicket), from the job's settings.
        /// </summary>
        public static string XmlParamsLargeFormat(int copies, PrintSize printSize, EQualityW quality, string accountId,
            WrapperJob.ColorSpaceType colorSpace, bool cropMarksEnabled, int originalCopies, bool cutterEnabled, bool econoModeEnabled,
            WrapperJob.ColorSpaceType emulatedPrinter, bool inkedArea, string jobName, WrapperJob.MarginLayoutType marginLayout,
            WrapperJob.MarginType marginSetting, bool maxDetailEnabled, bool extraPassesEnabled, string mediaId,
            WrapperJob.MediaSourceType mediaSource, float paperLength, float paperWidth, WrapperJob.OrientationType orientation,
            WrapperJob.PrintQualityType printQuality, bool removeMarginsBetweenPages, WrapperJob.RenderModeType renderMode,
            int resolution, int scale, CBasicColorSliders basicColorSliders, CSpecificColorSliders specificColorSliders,
            bool isNonAnalyzableHPGL2, bool isThirdPartyHPGL2, int drawingComplexity, bool fullPrintTicket,
            WrapperJob.RenderIntentType renderIntent)
        {
            // Both slider objects must be non-null. The basic sliders supply the cyan, magenta,
            // yellow and black brightness; the specific sliders supply the rest.
            var sliders = new CordobaPrintTicket.ColorSliders
            {
                CyanBrightness = basicColorSliders.cCyanBrightness,
                MagentaBrightness = basicColorSliders.cMagentaBrightness,
                YellowBrightness = basicColorSliders.cYellowBrightness,
                BlackBrightness = basicColorSliders.cBlackBrightness,
                RedBrightness = specificColorSliders.cRedBrightness,
                GreenBrightness = specificColorSliders.cGreenBrightness,
                BlueBrightness = specificColorSliders.cBlueBrightness,
                Lightness = specificColorSliders.cLightness,
                GrayHighlightLevel = specificColorSliders.cGrayHighlightLevel,
                GrayHighlightX = specificColorSliders.cGrayHighlightX,
                GrayHighlightY = specificColorSliders.cGrayHighlightY,
                GrayMidToneLevel = specificColorSliders.cGrayMidToneLevel,
                GrayMidToneX = specificColorSliders.cGrayMidToneX,
                GrayMidToneY = specificColorSliders.cGrayMidToneY,
                GrayShadowLevel = specificColorSliders.cGrayShadowLevel,
                GrayShadowX = specificColorSliders.cGrayShadowX,
                GrayShadowY = specificColorSliders.cGrayShadowY
            };
            // The ticket's enums follow the engine's in order, so the values carry over as they are.
            var ticket = new CordobaPrintTicket(
                quality == EQualityW.BEST || quality == EQualityW.BEST_EXTRA ? CordobaPrintTicket.Quality.Best : CordobaPrintTicket.Quality.Normal,
                copies, printSize != null && printSize.Type != PrintSize.EType.FILE, accountId,
                (CordobaPrintTicket.ColorSpaceType)colorSpace, cropMarksEnabled, originalCopies, cutterEnabled, econoModeEnabled,
                (CordobaPrintTicket.ColorSpaceType)emulatedPrinter, inkedArea, jobName, (CordobaPrintTicket.MarginLayoutType)marginLayout,
                (CordobaPrintTicket.MarginType)marginSetting, maxDetailEnabled, extraPassesEnabled, mediaId,
                (CordobaPrintTicket.MediaSourceType)mediaSource, paperLength, paperWidth, (CordobaPrintTicket.OrientationType)orientation,
                (CordobaPrintTicket.PrintQualityType)printQuality, removeMarginsBetweenPages, (CordobaPrintTicket.RenderModeType)renderMode,
                resolution, (CordobaPrintTicket.RenderIntentType)renderIntent, scale, sliders, isNonAnalyzableHPGL2, isThirdPartyHPGL2,
                drawingComplexity, fullPrintTicket);
            // Returns the serialized ticket. In the arguments above, quality BEST or BEST_EXTRA
            // maps to Best and every other value to Normal, and the flag after copies is true only
            // for a non-null print size whose type is not FILE.
            return ticket.GetString();
        }
    }

    /// <summary>
    /// Hands packages to the uploader and keeps the account defaults it shares with it.
    /// </summary>
    public static class ProxyUtils
    {
        /// <summary>
        /// Any exception from the proxy is traced and reported as false, so callers only ever see
        /// success or failure.
        /// </summary>
        public static bool Upload(string packageName, IProxy proxy)
        {
            try
            {
                proxy.Repository_SubmitPackageToUpload(packageName);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Upload of " + packageName + " failed: " + e);
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as Upload, passing the printer id and the print parameters
        /// through unchanged.
        /// </summary>
        public static bool Print(string packageName, string printerId, string xmlPrintParams, IProxy proxy)
        {
            try
            {
                proxy.Repository_PrintJob(packageName, printerId, xmlPrintParams);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Remote print of " + packageName + " failed: " + e);
                return false;
            }
        }

        public static string GetDefaultServer()
        {
            return "https://" + EldaRel.ConfigRegistry.GetServiceUri();
        }

        public static string GetDefaultUsername()
        {
            return EldaRel.ConfigRegistry.GetUserName();
        }

        /// <summary>
        /// Returns ConfigRegistry's own success flag unchanged.
        /// </summary>
        public static bool SetDefaultUsername(string userName)
        {
            return EldaRel.ConfigRegistry.SetDefaultUserName(userName);
        }
    }
}
