/*
 * Sends a batch of local print jobs to a remote printer through an IProxy, one print package per
 * job. Run asks HeleniEvent for the upload entries and pairs each entry with the LocalJob at the
 * same position. From that job it reads the settings, plus the size, quality and copy count of its
 * first page. For each entry it writes a metadata file, builds a package, chooses a parameter
 * string for the printer model and submits both through ProxyUtils.Print. A failure on one job
 * marks the overall result false but does not stop the remaining jobs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using AppDataWrapperNS;
using SolvoDex.Utils;

namespace SolvoDex.Model
{
    public class LocalJobRemotePrinterJob : ScheduledJob
    {
        private readonly IProxy m_proxy;
        private readonly List<LocalJob> m_jobs;
        private readonly RemotePrinter m_printer;
        private readonly string m_userName;
        private readonly string m_packageName;

        public event EventHandler<ScheduledJobProgressChangedEventArgs> ProgressChanged = (c, d) => { };

        public LocalJobRemotePrinterJob(IProxy proxy, List<LocalJob> jobs, RemotePrinter printer, string userName, string packageName)
        {
            this.m_proxy = proxy;
            this.m_jobs = jobs;
            this.m_printer = printer;
            this.m_userName = userName;
            this.m_packageName = packageName;
        }

        public bool Run()
        {
            // The LocalJob list is copied into a List<Job> so it can be passed to
            // HeleniEvent.GetJobsToUpload.
            var jobs = m_jobs.Cast<Job>().ToList();
            // Only the first job's pages are checked here; a later job without pages is skipped
            // in the loop below and marks the result as failed.
            if (m_jobs.Count == 0 || m_jobs[0].JobPages.Count == 0)
            {
                Trace.WriteLine("Received a job without pages available to print");
                return false;
            }

            // Upload entries are matched to m_jobs by position through index, so both lists must
            // be in the same order.
            var jobsToUpload = HeleniEvent.GetJobsToUpload(jobs);
            var result = true;
            var index = 0;

            foreach (var jobToUpload in jobsToUpload)
            {
                // Each package holds just this one entry, so every job goes to the printer as its
                // own package.
                var jobsToUploadFromOneParent = new List<HeleniEvent.JobToUpload>();
                jobsToUploadFromOneParent.Add(jobToUpload);

                // A job with no pages is skipped but still advances index, so later entries stay
                // paired with the right job.
                if (m_jobs[index].JobPages.Count == 0)
                {
                    Trace.WriteLine("Received a job without pages available to print");
                    result = false;
                    index++;
                    continue;
                }

                // Media size and quality, and the copy count used below, come from the first page
                // only; the settings of other pages are not read here.
                var requestedSize = m_jobs[index].JobPages[0].PageSettings.PrintSize;
                var mediaQuality = m_jobs[index].JobPages[0].PageSettings.PrintQuality.Quality;

                var accountId = m_jobs[index].AccountId;
                var colorSpace = m_jobs[index].ColorSpace;
                var cropMarksEnabled = m_jobs[index].CropMarksEnabled;
                var numOfCopies = m_jobs[index].NumOfCopies;
                var cutterEnabled = m_jobs[index].CutterEnabled;
                var economodeEnabled = m_jobs[index].EconomodeEnabled;
                var emulatedPrinter = m_jobs[index].EmulatedPrinter;
                var inkedArea = m_jobs[index].InkedArea;
                var jobName = m_jobs[index].JobName;
                var marginLayout = m_jobs[index].MarginLayout;
                var marginSetting = m_jobs[index].MarginSetting;
                var maxDetailEnabled = m_jobs[index].MaxDetailEnabled;
                var extraPassesEnabled = m_jobs[index].ExtraPassesEnabled;
                var mediaID = m_jobs[index].MediaID;
                var mediaSource = m_jobs[index].MediaSource;
                var paperLength = m_jobs[index].PaperLength;
                var paperWidth = m_jobs[index].PaperWidth;
                var orientation = m_jobs[index].Orientation;
                var printQuality = m_jobs[index].PrintQuality;
                var removeMarginBetweenPages = m_jobs[index].RemoveMarginBetweenPages;
                var renderMode = m_jobs[index].RenderMode;
                var resolution = m_jobs[index].Resolution;
                var scale = m_jobs[index].Scale;
                var renderIntent = m_jobs[index].RenderIntent;
                var basicColorSliders = m_jobs[index].BasicColorSliders;
                var specificColorSliders = m_jobs[index].SpecificColorSliders;
                var isNonAnalyzableHpgl2 = m_jobs[index].IsNonAnalyzableHPGL2;
                var isThirdPartyHpgl2 = m_jobs[index].IsThirdPartyHPGL2;
                // Every package is submitted with priority 0.
                var jobPriority = 0;

                // This large-format parameter set, built with the flag set to true, is used only
                // to make the metadata file name; the parameters sent to the printer are built
                // separately below.
                var xmlJobParams = PackageUtils.XmlParamsLargeFormat((int)m_jobs[index].JobPages[0].PageSettings.Copies, requestedSize, mediaQuality, 
                        accountId, colorSpace, cropMarksEnabled, numOfCopies, cutterEnabled, economodeEnabled, emulatedPrinter, inkedArea, jobName, 
                        marginLayout, marginSetting, maxDetailEnabled, extraPassesEnabled, mediaID, mediaSource, paperLength, paperWidth, orientation, 
                        printQuality, removeMarginBetweenPages, renderMode, resolution, scale, 
                        basicColorSliders, specificColorSliders, isNonAnalyzableHpgl2, 
                        isThirdPartyHpgl2, jobPriority, true, renderIntent);

                // A null or empty m_packageName falls back to the entry's own job name, while a
                // set m_packageName gives every package in the batch the same name.
                var packageName = String.IsNullOrEmpty(m_packageName) ? jobToUpload.JobName : m_packageName;
                var metadataFileName = PackageUtils.CreateMetadataFileName(packageName, xmlJobParams);

                var printPackageName = PackageUtils.CreatePrintPackage(jobsToUploadFromOneParent,
                                                                   packageName, m_printer.FriendlyName, m_userName, metadataFileName);
                var xmlParameters = String.Empty;
                // Small-format printers get a Cpgprintticket string. Models whose ModelName
                // contains t790, t1300 or t2300, matched case-insensitively, get an
                // EpsPrintTicket. All others get the large-format parameters again, built with the
                // flag set to false.
                if (m_printer.IsSmallFormatPrinter)
                {
                    xmlParameters = XmlParamsSmallFormat(requestedSize, index);
                }
                else if (m_printer.ModelName.ToLower().Contains("t790") || 
                    m_printer.ModelName.ToLower().Contains("t1300") ||
                    m_printer.ModelName.ToLower().Contains("t2300"))
                {
                    // Qualities other than NORMALFAST and NORMALBEST stay at Normal.
                    var jobPrintQuality = EpsPrintTicket.PrintQuality.Normal;

                    switch (m_jobs[index].JobPages[0].PageSettings.PrintQuality.Quality)
                    {
                    case EQualityW.QUALITY_NORMALFAST:
                    jobPrintQuality = EpsPrintTicket.PrintQuality.Fast;
                    break;
                    case EQualityW.QUALITY_NORMALBEST:
                    jobPrintQuality = EpsPrintTicket.PrintQuality.Best;
                    break;
                    }

                    // Only HALF, CUSTOM and REAL sizes carry explicit dimensions. Their millimetre
                    // values are multiplied by 1000 and truncated, so 420.5 mm becomes 420500, and
                    // other sizes send zeros.
                    var isCustomSize = requestedSize.Type == PrintSize.EType.HALF || requestedSize.Type == PrintSize.EType.CUSTOM || requestedSize.Type == PrintSize.EType.REAL;
                    var customWidth = isCustomSize ? (long)(requestedSize.SizeMM.Width * 1000) : 0;
                    var customHeight = isCustomSize ? (long)(requestedSize.SizeMM.Height * 1000) : 0;

                    var printTicket = new EpsPrintTicket((int)m_jobs[index].JobPages[0].PageSettings.Copies, jobPrintQuality, isCustomSize, customWidth, customHeight);
                    xmlParameters = printTicket.GetString();
                }
                else
                {
                    xmlParameters = PackageUtils.XmlParamsLargeFormat((int)m_jobs[index].JobPages[0].PageSettings.Copies, requestedSize, mediaQuality,
                        accountId, colorSpace, cropMarksEnabled, numOfCopies, cutterEnabled, economodeEnabled, emulatedPrinter, inkedArea, jobName,
                        marginLayout, marginSetting, maxDetailEnabled, extraPassesEnabled, mediaID, mediaSource, paperLength, paperWidth, orientation,
                        printQuality, removeMarginBetweenPages, renderMode, resolution, scale,
                        basicColorSliders, specificColorSliders, isNonAnalyzableHpgl2,
                        isThirdPartyHpgl2, jobPriority, false, renderIntent);
                }
                // A failed send only clears result; the loop carries on with the next job.
                var sentSuccessfully = ProxyUtils.Print(printPackageName, m_printer.PrinterID, xmlParameters, m_proxy);
                if (!sentSuccessfully)
                {
                    result = false;
                }

                index++;
            }

            // True unless the first job had no pages, a later job had no pages or a send failed.
            return result; 
        }

        public void Cancel()
        {
        }
    
        /// <summary>
        /// Reads the settings of the job at jobIndex, the one being sent.
        /// </summary>
        private string XmlParamsSmallFormat(PrintSize requestedSize, int jobIndex)
        {
            // Unlike the EPS path, NORMALFAST maps to Normal here, the same as the default, so
            // only NORMALBEST changes the ticket quality.
            var printerQuality = Cpgprintticket.Quality.Normal;
            switch (m_jobs[jobIndex].JobPages[0].PageSettings.PrintQuality.Quality)
            {
                case EQualityW.QUALITY_NORMALFAST:
                    printerQuality = Cpgprintticket.Quality.Normal;
                    break;
                case EQualityW.QUALITY_NORMALBEST:
                    printerQuality = Cpgprintticket.Quality.Best;
                    break;
            }
            // Every size except a FILE-type size turns automatic cutting on.
            var autoCut = (requestedSize.Type != PrintSize.EType.FILE);
            Cpgprintticket.SupportedPAges size = Cpgprintticket.SupportedPAges.Any;
            // HALF and CUSTOM sizes fall back to ISO A4. Named sizes must match exactly, case
            // included. Any other size, including REAL, is sent as Any.
            if (requestedSize.Type == PrintSize.EType.HALF || requestedSize.Type == PrintSize.EType.CUSTOM)
            {
                size = Cpgprintticket.SupportedPAges.IsoA4;
            }
            else if (string.CompareOrdinal(requestedSize.Name, "ANSI A") == 0)
            {
                size = Cpgprintticket.SupportedPAges.AnsiA;
            }
            else if (string.CompareOrdinal(requestedSize.Name, "ANSI B") == 0)
            {
                size = Cpgprintticket.SupportedPAges.AnsiB;
            }
            else if (string.CompareOrdinal(requestedSize.Name, "ISO A4") == 0)
            {
                size = Cpgprintticket.SupportedPAges.IsoA4;
            }
            else if (string.CompareOrdinal(requestedSize.Name, "ISO A3") == 0)
            {
                size = Cpgprintticket.SupportedPAges.IsoA3;
            }
            var iH = new Cpgprintticket(size, printerQuality, m_jobs[jobIndex].JobPages[0].PageSettings.Copies, autoCut);
            return iH.GetString();
        }
    }
}
