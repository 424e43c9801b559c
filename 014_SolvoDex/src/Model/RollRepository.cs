using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// Holds the fixed list of paper roll widths offered to the user, built once in the constructor
    /// and never changed afterwards.
    /// </summary>
    public class RollRepository
    {
        public RollRepository()
        {
            Load();
        }

        private List<PaperSource> m_rollSizes;
        /// <summary>
        /// Each read wraps the same list in a new read-only view, so callers can't add or remove
        /// sizes, though the PaperSource items themselves are shared.
        /// </summary>
        public ReadOnlyCollection<PaperSource> RollSizes { get { return m_rollSizes.AsReadOnly(); } }


        /// <summary>
        /// Entries are kept in declaration order, not sorted by width, so a UI listing them shows
        /// inch and millimetre rolls mixed as they appear here.
        /// </summary>
        private void Load()
        {
            // Widths are in the unit given next to them, so 36 with INCH and 841 with MM are
            // different widths even though both are plain doubles. The 22 and 34 inch rolls sit at
            // the end rather than among the other inch sizes.
            m_rollSizes = new List<PaperSource> 
            {
                PaperSource.MakeRoll("ROLL", "ANSI", "18 inch roll", Unit.Standard.INCH, 18d),
                PaperSource.MakeRoll("ROLL", "ANSI", "23 inch roll", Unit.Standard.INCH, 23d),
                PaperSource.MakeRoll("ROLL", "ANSI", "24 inch roll", Unit.Standard.INCH, 24d),
                PaperSource.MakeRoll("ROLL", "ANSI", "30 inch roll", Unit.Standard.INCH, 30d),
                PaperSource.MakeRoll("ROLL", "ANSI", "36 inch roll", Unit.Standard.INCH, 36d),
                PaperSource.MakeRoll("ROLL", "ANSI", "42 inch roll", Unit.Standard.INCH, 42d),
                PaperSource.MakeRoll("ROLL", "ANSI", "44 inch roll", Unit.Standard.INCH, 44d),
                PaperSource.MakeRoll("ROLL", "ANSI", "50 inch roll", Unit.Standard.INCH, 50d),
                PaperSource.MakeRoll("ROLL", "ANSI", "54 inch roll", Unit.Standard.INCH, 54d),
                PaperSource.MakeRoll("ROLL", "ANSI", "60 inch roll", Unit.Standard.INCH, 60d),
                PaperSource.MakeRoll("ROLL", "ISO A0", "iso a0", Unit.Standard.MM, 841d),
                PaperSource.MakeRoll("ROLL", "ISO A1", "iso a1", Unit.Standard.MM, 594d),
                PaperSource.MakeRoll("ROLL", "ISO A2", "iso a2", Unit.Standard.MM, 420d),
                PaperSource.MakeRoll("ROLL", "ISO A3", "iso a3", Unit.Standard.MM, 297d),
                PaperSource.MakeRoll("ROLL", "JIS B0", "jis b0", Unit.Standard.MM, 1030d),
                PaperSource.MakeRoll("ROLL", "JIS B1", "jis b1", Unit.Standard.MM, 728d),
                PaperSource.MakeRoll("ROLL", "JIS B2", "jis b2", Unit.Standard.MM, 515d),
                PaperSource.MakeRoll("ROLL", "ANSI", "440 mm roll", Unit.Standard.MM, 440d),
                PaperSource.MakeRoll("ROLL", "ANSI", "620 mm roll", Unit.Standard.MM, 620d),
                PaperSource.MakeRoll("ROLL", "ANSI", "810 mm roll", Unit.Standard.MM, 810d),
                PaperSource.MakeRoll("ROLL", "ANSI", "880 mm roll", Unit.Standard.MM, 880d),
                PaperSource.MakeRoll("ROLL", "ANSI", "315 mm roll", Unit.Standard.MM, 315d),
                PaperSource.MakeRoll("ROLL", "ANSI", "320 mm roll", Unit.Standard.MM, 320d),
                PaperSource.MakeRoll("ROLL", "ANSI", "432 mm roll", Unit.Standard.MM, 432d),
                PaperSource.MakeRoll("ROLL", "ANSI", "525 mm roll", Unit.Standard.MM, 525d),
                PaperSource.MakeRoll("ROLL", "ANSI", "626 mm roll", Unit.Standard.MM, 626d),
                PaperSource.MakeRoll("ROLL", "ANSI", "700 mm roll", Unit.Standard.MM, 700d),
                PaperSource.MakeRoll("ROLL", "ANSI", "22 inch roll", Unit.Standard.INCH, 22d),
                PaperSource.MakeRoll("ROLL", "ANSI", "34 inch roll", Unit.Standard.INCH, 34d)
            };

        }

    }
}
