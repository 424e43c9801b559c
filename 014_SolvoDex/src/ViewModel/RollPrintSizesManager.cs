/*
 * Maintains a shared observable list of print sizes and keeps each page's selected print size
 * pointing at an entry that is still offered. RegeneratePrintSizes first indexes pages by the name
 * of their print size, then removes every non-custom entry of a paper standard, moving affected
 * pages to element 0. It then appends the papers of enabled standards and the custom papers no
 * wider than maxWidth. The fit-to-roll methods append, insert after the first element, or strip
 * the settings entries that stand for fitting to the roll. Depending on a configuration flag,
 * these are either one entry or a horizontal and vertical pair. Pages moved off removed entries
 * are given element 0, so whatever sits first in the list acts as the fallback.
 */
using System;
using System.Collections.ObjectModel;
using SolvoDex.Model;
using SolvoDex.Utils;
using Trace = System.Diagnostics.Trace;

namespace SolvoDex.ViewModel
{
    /// <summary>
    ///     Responsible for regenerating the print sizes
    /// </summary>
    internal static class RollPrintSizesManager
    {
        #region Implementation (Class RollPrintSizesManager)

        /// <summary>
        ///     Regenerate the Print Sizes allowed
        /// </summary>
        public static void RegeneratePrintSizes(ObservableCollection<PrintSize> allPrintSizes,
            ReadOnlyCollection<Paper> standardPapers, ReadOnlyCollection<Paper> customPapers,
            ObservableCollection<JobViewModel> jobs, double maxWidth, bool showAnsi, bool showIsoA, bool showIsoB,
            bool showArch, bool showJis)
        {
            // Only NullReferenceException is caught and traced. Removals done before it occurs
            // stay in effect, leaving the list partly rebuilt.
            try
            {
                // Keys are print size names, so pages are matched to list entries by name rather
                // than by reference. Pages with null settings, a null size or an empty name are
                // left out.
                var usedPrintSizes = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<PageViewModel>>();
                // Store the list of used print sizes
                foreach (JobViewModel j in jobs)
                {
                    foreach (PageViewModel page in j.JobPages)
                    {
                        if ((null != page.PageSettings) && (null != page.PageSettings.PrintSize) &&
                            (!string.IsNullOrEmpty(page.PageSettings.PrintSize.Name)))
                        {
                            var psiz = page.PageSettings.PrintSize.Name;
                            if (!usedPrintSizes.ContainsKey(psiz))
                            {
                                usedPrintSizes[psiz] = new System.Collections.Generic.List<PageViewModel>();
                            }
                            usedPrintSizes[psiz].Add(page);
                        }
                    }
                }

                // i advances only when an entry is kept, because RemoveAt shifts the next entry
                // into index i.
                for (var i = 0; i < allPrintSizes.Count;)
                {
                    switch (allPrintSizes[i].Standard)
                    {
                        case Paper.PaperStandard.ANSI:
                        case Paper.PaperStandard.ISO_A:
                        case Paper.PaperStandard.ISO_B:
                        case Paper.PaperStandard.ARCH:
                        case Paper.PaperStandard.JIS:
                        case Paper.PaperStandard.CUSTOM:
                            {
                                // Custom-type entries stay whatever their standard. Example: [X
                                // settings, A4 ISO_A real, Y ISO_A custom] keeps X, removes A4,
                                // keeps Y and ends with i at 2.
                                if (allPrintSizes[i].Type != PrintSize.EType.CUSTOM)
                                {
                                    if (usedPrintSizes.ContainsKey(allPrintSizes[i].Name))
                                    {
                                        foreach (PageViewModel j in usedPrintSizes[allPrintSizes[i].Name] )
                                        {
                                            // Every page that used the removed name is redirected
                                            // to whatever entry is currently first.
                                            j.PageSettings.PrintSize = allPrintSizes[0];
                                        }
                                    }

                                    allPrintSizes.RemoveAt(i);
                                }
                                else
                                {
                                    i++;
                                }
                                break;
                            }

                        // Settings and command entries always survive, such as the fit-to-roll
                        // entries created below, which use SETTINGS.
                        case Paper.PaperStandard.SETTINGS:
                        case Paper.PaperStandard.COMMAND:
                            {
                                i++;
                                break;
                            }
                    }
                }

                // New entries are appended after the survivors, with standard papers first and
                // custom papers last. Pages redirected above are not moved back to re-added
                // entries with the same name, because those are new PrintSize objects.
                AddStandardPapers(allPrintSizes, standardPapers, maxWidth, showAnsi, showIsoA, showIsoB, showArch,
                    showJis);
                AddCustomPapers(allPrintSizes, customPapers, maxWidth);
            }
            catch (NullReferenceException e)
            {
                Trace.WriteLine("An exception occurred at RollPrintSizesManager.RegeneratePrintSizes: " + e);
            }
        }

        private static void AddStandardPapers(ObservableCollection<PrintSize> allPrintSizes,
            System.Collections.Generic.IEnumerable<Paper> standardPapers,
            double maxWidth, bool showAnsi, bool showIsoA,
            bool showIsoB, bool showArch, bool showJis)
        {
            foreach (Paper p in standardPapers)
            {
                // A paper is added only when the flag for its standard is set. Papers of any other
                // standard in this collection are never added.
                if (((p.Standard == Paper.PaperStandard.ANSI) && showAnsi)
                    || ((p.Standard == Paper.PaperStandard.ISO_A) && showIsoA)
                    || ((p.Standard == Paper.PaperStandard.ISO_B) && showIsoB)
                    || ((p.Standard == Paper.PaperStandard.ARCH) && showArch)
                    || ((p.Standard == Paper.PaperStandard.JIS) && showJis))
                {
                    // Only the width is limited, and the height is not checked. Example: with
                    // maxWidth 36, a paper with cx 36 is kept and one with cx 36.5 is dropped.
                    if (p.cx <= maxWidth)
                    {
                        allPrintSizes.Add(new PrintSize(p.Name, p.Standard, p.cx, p.cy, PrintSize.EType.REAL));
                    }
                }
            }
        }

        private static void AddCustomPapers(ObservableCollection<PrintSize> allPrintSizes,
            System.Collections.Generic.IEnumerable<Paper> customPapers, double maxWidth)
        {
            foreach (Paper p in customPapers)
            {
                // Custom papers are filtered by width only, with no standard flag. They are added
                // as REAL entries carrying their own standard.
                if (p.cx <= maxWidth)
                {
                    allPrintSizes.Add(new PrintSize(p.Name, p.Standard, p.cx, p.cy, PrintSize.EType.REAL));
                }
            }
        }

        /// <summary>
        /// Appends at the end without checking for existing fit-to-roll entries, so calling it
        /// twice adds duplicates.
        /// </summary>
        public static void AddFitToRollPrintSizes(ObservableCollection<PrintSize> allPrintSizes)
        {
            // The flag chooses between a horizontal and vertical pair and a single entry. Width
            // and height are given as 0 in both cases.
            if (ConfigMgr.Instance.ReadBool("/Config/Features/FitToRollHV/Supported"))
            {
                allPrintSizes.Add(new PrintSize(Constants.getLiteralString("litRollHorizontal"), Paper.PaperStandard.SETTINGS,
                    0, 0, PrintSize.EType.FIT_TO_ROLL_H));
                allPrintSizes.Add(new PrintSize(Constants.getLiteralString("litRollVertical"), Paper.PaperStandard.SETTINGS,
                    0, 0, PrintSize.EType.FIT_TO_ROLL_V));
            }
            else
            {
                // otherwise add a single fit to roll print size...
                allPrintSizes.Add(new PrintSize(Constants.getLiteralString("litRoll"), Paper.PaperStandard.SETTINGS,
                    0, 0, PrintSize.EType.FIT_TO_ROLL));
            }
        }

        public static void InsertFitToRollPrintSizes(ObservableCollection<PrintSize> allPrintSizes)
        {
            // Requires at least two entries and checks only element 1. With zero or one entries
            // nothing is inserted, and a fit-to-roll entry elsewhere in the list does not prevent
            // insertion.
            if (allPrintSizes.Count > 1
                && allPrintSizes[1].Type != PrintSize.EType.FIT_TO_ROLL
                && allPrintSizes[1].Type != PrintSize.EType.FIT_TO_ROLL_H
                && allPrintSizes[1].Type != PrintSize.EType.FIT_TO_ROLL_V)
            {
                if (ConfigMgr.Instance.ReadBool("/Config/Features/FitToRollHV/Supported"))
                {
                    allPrintSizes.Insert(1,
                        new PrintSize(Constants.getLiteralString("litRollHorizontal"), Paper.PaperStandard.SETTINGS, 0, 0,
                            PrintSize.EType.FIT_TO_ROLL_H));
                    // The pair takes positions 1 and 2, shifting the former element 1 to position
                    // 3.
                    allPrintSizes.Insert(2,
                        new PrintSize(Constants.getLiteralString("litRollVertical"), Paper.PaperStandard.SETTINGS, 0, 0,
                            PrintSize.EType.FIT_TO_ROLL_V));
                }
                else
                {
                    allPrintSizes.Insert(1,
                        new PrintSize(Constants.getLiteralString("litRoll"), Paper.PaperStandard.SETTINGS, 0, 0, PrintSize.EType.FIT_TO_ROLL));
                }
            }
        }

        /// <summary>
        /// Returns true when at least one page was moved off a fit-to-roll size.
        /// </summary>
        public static bool RemoveFitToRollPrintSizes(ObservableCollection<PrintSize> allPrintSizes, ObservableCollection<JobViewModel> jobs)
        {
            bool retVal = false;

            // First remove all fit to roll print sizes
            for (var i = 0; i < allPrintSizes.Count;)
            {
                PrintSize ps = allPrintSizes[i];
                if ((PrintSize.EType.FIT_TO_ROLL == ps.Type) ||
                    (PrintSize.EType.FIT_TO_ROLL_H == ps.Type) ||
                    (PrintSize.EType.FIT_TO_ROLL_V == ps.Type))
                {
                    // i stays the same because the next entry shifts into this index.
                    allPrintSizes.Remove(ps);
                }
                else
                {
                    i++;
                }
            }

            // Next reset all Fit To Roll print sizes to the first print size in the list, if we find that a job is using a fit to roll size.
            foreach (var jobView in jobs)
            {
                // This runs after the removals, so redirected pages get the first remaining entry.
                // If the list is empty, indexing element 0 throws ArgumentOutOfRangeException.
                foreach (var pageView in jobView.JobPages)
                {
                    if (pageView.PageSettings != null)
                    {
                        if (pageView.PageSettings.PrintSize != null)
                        {
                            if (pageView.PageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL ||
                                pageView.PageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_H ||
                                pageView.PageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_V)
                            {
                                pageView.PageSettings.PrintSize = allPrintSizes[0];
                                retVal = true;
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        public static void AddFitToRollPrintSizeIfNotAldreadyPresent(ObservableCollection<PrintSize> allPrintSizes)
        {
            bool bPresentInList = false;

            // Scans the whole list, unlike InsertFitToRollPrintSizes, which looks only at element
            // 1.
            foreach (PrintSize ps in allPrintSizes)
            {
                if ((PrintSize.EType.FIT_TO_ROLL == ps.Type) ||
                    (PrintSize.EType.FIT_TO_ROLL_H == ps.Type) ||
                    (PrintSize.EType.FIT_TO_ROLL_V == ps.Type))
                {
                    bPresentInList = true;
                    break;
                }
            }

            if (bPresentInList == false)
            {
                // InsertFitToRollPrintSizes still needs at least two entries, so with fewer
                // nothing is added even though no fit-to-roll entry is present.
                InsertFitToRollPrintSizes(allPrintSizes);
            }
        }

        #endregion
    }
}
