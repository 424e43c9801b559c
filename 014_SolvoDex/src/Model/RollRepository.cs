/*
 * Holds a fixed catalogue of roll paper sources, built once in the constructor and exposed
 * read-only through RollSizes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    public class RollRepository
    {
        public RollRepository()
        {
            // Load runs here, so RollSizes never meets a null list once an instance exists.
            Load();
        }

        private List<PaperSource> m_rollSizes;
        /// <summary>
        /// Each get wraps the same list in a new read-only view, so callers cannot add or remove
        /// entries and see them in the order Load lists them.
        /// </summary>
        public ReadOnlyCollection<PaperSource> RollSizes { get { return m_rollSizes.AsReadOnly(); } }


        /// <summary>
        /// Builds 29 roll entries, each tagged Roll with a group name, a label and a number in the
        /// given unit; inch rolls carry the inch figure from their label, while ISO and JIS entries
        /// carry millimetres, such as 841 for A0 and 1030 for B0.
        /// </summary>
        private void Load()
        {
            // The list is not sorted by size: millimetre rolls are mixed, and the 22 and 34 inch
            // rolls come last, so a consumer that needs order must sort it.
            m_rollSizes = new List<PaperSource> 
            {
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "18 inch roll", Unit.Standard.INCH, 18d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "23 inch roll", Unit.Standard.INCH, 23d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "24 inch roll", Unit.Standard.INCH, 24d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "30 inch roll", Unit.Standard.INCH, 30d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "36 inch roll", Unit.Standard.INCH, 36d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "42 inch roll", Unit.Standard.INCH, 42d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "44 inch roll", Unit.Standard.INCH, 44d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "50 inch roll", Unit.Standard.INCH, 50d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "54 inch roll", Unit.Standard.INCH, 54d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "60 inch roll", Unit.Standard.INCH, 60d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ISO A0", "iso a0", Unit.Standard.MM, 841d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ISO A1", "iso a1", Unit.Standard.MM, 594d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ISO A2", "iso a2", Unit.Standard.MM, 420d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ISO A3", "iso a3", Unit.Standard.MM, 297d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "JIS B0", "jis b0", Unit.Standard.MM, 1030d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "JIS B1", "jis b1", Unit.Standard.MM, 728d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "JIS B2", "jis b2", Unit.Standard.MM, 515d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "440 mm roll", Unit.Standard.MM, 440d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "620 mm roll", Unit.Standard.MM, 620d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "810 mm roll", Unit.Standard.MM, 810d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "880 mm roll", Unit.Standard.MM, 880d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "315 mm roll", Unit.Standard.MM, 315d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "320 mm roll", Unit.Standard.MM, 320d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "432 mm roll", Unit.Standard.MM, 432d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "525 mm roll", Unit.Standard.MM, 525d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "626 mm roll", Unit.Standard.MM, 626d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "700 mm roll", Unit.Standard.MM, 700d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "22 inch roll", Unit.Standard.INCH, 22d),
                PaperSource.MakeRoll(EMediaSourceType.Roll, "ANSI", "34 inch roll", Unit.Standard.INCH, 34d)
            };

        }

    }
}
