using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvoDex.Model
{
    /// <summary>
    /// Class for elaborating the sheet list to feed to the UI based on the printer found in the registry.
    /// </summary>
    public class SheetListManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SheetListManager(IPrinter printer, string mSource)
        {
            // With a null printer the sheet list stays null rather than empty.
            if (printer == null) return;

            this.m_printer = printer;
            BuildSheetMinMaxExtents(mSource);
            FilterSheetListAccordingToMinMaxExtents(mSource);
        }

        /// <summary>
        /// Property for returning the built sheet list.
        /// </summary>
        public List<PaperSource> SheetList { get { return m_sheetList; } } 

        private void BuildSheetMinMaxExtents(string mSource)
        {
            // Min extents start at +infinity and max at -infinity, so a source that is not found
            // or not recognized lets no paper through the filter.
            m_manualFeedMinExtent = new PaperSize(Unit.Standard.MM, double.PositiveInfinity, 
                                                                    double.PositiveInfinity);

            m_manualFeedMaxExtent = new PaperSize(Unit.Standard.MM, double.NegativeInfinity, 
                                                                    double.NegativeInfinity);

            m_multiTrayMinExtent = new PaperSize(Unit.Standard.MM, double.PositiveInfinity, 
                                                                   double.PositiveInfinity);

            m_multiTrayMaxExtent = new PaperSize(Unit.Standard.MM, double.NegativeInfinity, 
                                                                   double.NegativeInfinity);

            MediaSource src = m_printer.GetPrinterMediaSource(mSource);

            if (src != null)
            {
                // Only sources whose id starts with ManualFeed or Tray fill an extent pair; others
                // leave the empty defaults.
                if (src.id.StartsWith("ManualFeed"))
                {
                    m_manualFeedMinExtent = src.minExtent;
                    m_manualFeedMaxExtent = src.maxExtent;
                }
                else if (src.id.StartsWith("Tray"))
                {
                    m_multiTrayMinExtent = src.minExtent;
                    m_multiTrayMaxExtent = src.maxExtent;
                }
            }
        }

        /// <summary>
        /// Utilizing the min max extents of the selected source, the method verifies which of the
        /// sheets in the paper repository are within the range,and which are sitting outside.Those which 
        /// are within the range are copied to the sheet list to be returned.
        /// </summary>
        /// <param name="mSource">the selected source</param>
        private void FilterSheetListAccordingToMinMaxExtents(string mSource)
        {
            m_sheetList = new List<PaperSource>();

            PaperSourceRepository paperRepository = 
                            new PaperSourceRepository(m_printer.ModelName);

            foreach (PaperSource paper in paperRepository.PaperList)
            {
                Unit.Standard u = Unit.Standard.MM;
                double width = paper.WidthMM;
                double height = paper.HeightMM;

                PaperSize currentPaperSize = new PaperSize(u, width, height);
                // The source name passed in selects the branch; a name matching neither prefix
                // yields an empty list.
                if (mSource.StartsWith("Tray"))
                {
                    // The paper must be at least the minimum extent and at most the maximum in
                    // size. For example, with min 100x150 and max 216x356, a 210x297 sheet is
                    // kept.
                    if (currentPaperSize.Contains(m_multiTrayMinExtent) &&
                        currentPaperSize.IsContainedIn(m_multiTrayMaxExtent))
                    {
                        // Source numbers 3 and 4 are written onto the shared paper objects from
                        // the repository, which changes them in place.
                        paper.MediaSourceNumber = 3;
                        paper.MediaSourceType = EMediaSourceType.Tray1;
                        m_sheetList.Add(paper);
                    }                    
                }
                else if (mSource.StartsWith("ManualFeed"))
                {
                    if (currentPaperSize.Contains(m_manualFeedMinExtent) &&
                        currentPaperSize.IsContainedIn(m_manualFeedMaxExtent))
                    {
                        paper.MediaSourceNumber = 4;
                        paper.MediaSourceType = EMediaSourceType.ManualFeed;
                        m_sheetList.Add(paper);
                    }                    
                }
            }
        }

        /// <summary>
        /// Paper sizes available to the selected printer and selected source
        /// </summary>
        List<PaperSource> m_sheetList;

        /// <summary>
        /// intialized with the minextent of the manual feed media source
        /// </summary>
        PaperSize m_manualFeedMinExtent;

        /// <summary>
        /// intialized with the maxextent of the manual feed media source
        /// </summary>
        PaperSize m_manualFeedMaxExtent;

        /// <summary>
        /// intialized with the minextent of the tray1,tray2 or multitray source
        /// </summary>
        PaperSize m_multiTrayMinExtent;

        /// <summary>
        /// intialized with the maxextent of the tray1,tray2 or mutlitray source
        /// </summary>
        PaperSize m_multiTrayMaxExtent;

        /// <summary>
        /// Class instance for accessinf the printer and its custom media sources
        /// </summary>
        IPrinter m_printer;
    }
}
