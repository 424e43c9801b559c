/*
 * Defines the paper model and a repository that serves a fixed table of standard sizes, a fixed
 * table of paper types, and the user's custom sizes. The custom sizes live in ApplicationSettings
 * and are saved there. Saving or deleting a custom size goes through ApplicationSettings' add and
 * remove methods, then raises CustomPaperListChanged with the paper involved. The static tables
 * are shared by every repository instance.
 */
using System;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// Carries the paper that was saved or deleted; it is null after a delete that matched no
    /// paper.
    /// </summary>
    public class PaperEventArgs : EventArgs
    {
        public PaperEventArgs(Paper paper)
        {
            Paper = paper;
        }

        public Paper Paper { get; private set; }
    }

    public class Paper
    {
        /// <summary>
        /// SaveCustomPaper forces CUSTOM on every user size; the standard table uses only ANSI,
        /// ISO_A, ISO_B, ARCH and JIS.
        /// </summary>
        public enum PaperStandard
        {
            ANSI,
            ISO_A,
            ISO_B,
            ARCH,
            JIS,
            CUSTOM,
            SETTINGS,
            COMMAND
        }

        public string Name { get; set; }
        public PaperStandard Standard { get; set; }
        public double cx { get; set; }   // width
        public double cy { get; set; }   // height

        /// <summary>
        /// True only for ANSI and ISO_A; every other standard, CUSTOM included, gives false.
        /// </summary>
        public bool IsValidForSheet
        {
            get { return PaperStandard.ANSI == this.Standard || PaperStandard.ISO_A == this.Standard; }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor and the public setters to read custom
        /// sizes back from the settings file.
        /// </summary>
        public Paper() { }
        public Paper(string name, PaperStandard standard, double cx, double cy)
        {
            this.Name = name;
            this.Standard = standard;
            this.cx = cx;
            this.cy = cy;
        }
    }

    /// <summary>
    /// Pairs Name with RasterLibraryName; the repository only stores these pairs and does no
    /// lookups on them.
    /// </summary>
    public class PaperType
    {
        public PaperType(string name, string rasterLibraryName)
        {
            Name = name;
            RasterLibraryName = rasterLibraryName;
        }

        public string Name { get; set; }
        public string RasterLibraryName { get; set; }
    }
    

    public class PaperRepository
    {
        /// <summary>
        /// Sizes are width then height, in millimetres as the ISO entries show (ISO A4 is 210 ×
        /// 297), with width below height. ANSI and Arch values are rounded to whole millimetres.
        /// </summary>
        private static readonly ReadOnlyCollection<Paper> m_standardPapers = new ReadOnlyCollection<Paper>(new[]
                                                                                        {
                                                                                            new Paper("ANSI A", Paper.PaperStandard.ANSI, 216, 279),
                                                                                            new Paper("ANSI B", Paper.PaperStandard.ANSI, 279, 432),
                                                                                            new Paper("ANSI C", Paper.PaperStandard.ANSI, 432, 559),
                                                                                            new Paper("ANSI D", Paper.PaperStandard.ANSI, 559, 864),
                                                                                            new Paper("ANSI E", Paper.PaperStandard.ANSI, 864, 1118),
                                                                                            new Paper("ISO A0", Paper.PaperStandard.ISO_A, 841, 1189),
                                                                                            new Paper("ISO A1", Paper.PaperStandard.ISO_A, 594, 841),
                                                                                            new Paper("ISO A2", Paper.PaperStandard.ISO_A, 420, 594),
                                                                                            new Paper("ISO A3", Paper.PaperStandard.ISO_A, 297, 420),
                                                                                            new Paper("ISO A4", Paper.PaperStandard.ISO_A, 210, 297),
                                                                                            new Paper("ISO B0", Paper.PaperStandard.ISO_B, 1000, 1414),
                                                                                            new Paper("ISO B1", Paper.PaperStandard.ISO_B, 707, 1000),
                                                                                            new Paper("ISO B2", Paper.PaperStandard.ISO_B, 500, 707),
                                                                                            new Paper("ISO B3", Paper.PaperStandard.ISO_B, 353, 500),
                                                                                            new Paper("ISO B4", Paper.PaperStandard.ISO_B, 250, 353),
                                                                                            new Paper("Arch A", Paper.PaperStandard.ARCH, 229, 305),
                                                                                            new Paper("Arch B", Paper.PaperStandard.ARCH, 305, 457),
                                                                                            new Paper("Arch C", Paper.PaperStandard.ARCH, 457, 610),
                                                                                            new Paper("Arch D", Paper.PaperStandard.ARCH, 610, 914),
                                                                                            new Paper("Arch E", Paper.PaperStandard.ARCH, 914, 1219),
                                                                                            new Paper("JIS B0", Paper.PaperStandard.JIS, 1030, 1456),
                                                                                            new Paper("JIS B1", Paper.PaperStandard.JIS, 728, 1030),
                                                                                            new Paper("JIS B2", Paper.PaperStandard.JIS, 515, 728),
                                                                                            new Paper("JIS B3", Paper.PaperStandard.JIS, 364, 515),
                                                                                            new Paper("JIS B4", Paper.PaperStandard.JIS, 257, 364)
                                                                                        });

        private static readonly ReadOnlyCollection<PaperType> m_paperTypes = new ReadOnlyCollection<PaperType>(new[]
                                                                                    {
                                                                                        new PaperType("litPlainPaper", "Plain Paper"),
                                                                                        new PaperType("litCoatedPaper", "Coated Paper"),
                                                                                        new PaperType("litHeavyCoated", "Heavyweight Coated Paper"),
                                                                                        new PaperType("litProofingPaper", "Proofing Gloss"),
                                                                                        new PaperType("litPhotoPaper", "Photo Paper"),
                                                                                        new PaperType("litTransFilm", "Transparency Film Paper"),
                                                                                        new PaperType("litBrochurePaper", "Brochure Paper"),
                                                                                        new PaperType("litTranslucentPaper", "Translucent Bond"),
                                                                                        new PaperType("litNatTracing", "Natural Tracing Paper"),
                                                                                        new PaperType("litVellum", "Vellum")
                                                                                    });
        /// <summary>
        /// The source and store of custom sizes; never null after construction.
        /// </summary>
        private ApplicationSettings m_appSettings;

        public PaperRepository(ApplicationSettings appSettings)
        {
            if (appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }

            m_appSettings = appSettings;
        }

        public ReadOnlyCollection<Paper> StandardPapers { get { return m_standardPapers; } }

        /// <summary>
        /// The live wrapper from ApplicationSettings, so saves and deletes show through without
        /// reading this property again.
        /// </summary>
        public ReadOnlyCollection<Paper> CustomPapers { get { return m_appSettings.CustomSizes; } }

        public ReadOnlyCollection<PaperType> PaperTypes { get { return m_paperTypes; } }        
        

        /// <summary>
        /// Matches an existing custom size by exact, case-sensitive name. A new name creates a
        /// fresh CUSTOM paper from the caller's values, so the caller's object is never stored. An
        /// existing name is removed, updated in place and added again, so it moves to the end and
        /// the file is written twice. Example: list A, B, C and saving B with new sizes gives A, C,
        /// B.
        /// </summary>
        public void SaveCustomPaper(Paper aPaper)
        {
            Paper p = FindPaper(aPaper);
            if (p == null)
            {
                p = new Paper(aPaper.Name, Paper.PaperStandard.CUSTOM, aPaper.cx, aPaper.cy);//from UI, the paper standard is custom, so need change
            }
            else // found a paper with the same name
            {
                m_appSettings.RemoveCustomSize(p);
                p.Name = aPaper.Name;
                p.Standard = Paper.PaperStandard.CUSTOM;
                p.cx = aPaper.cx;
                p.cy = aPaper.cy;
            }

            m_appSettings.AddCustomSize(p);

            // Raised after the list and the file are updated, carrying the stored paper, not the
            // caller's object.
            if (CustomPaperListChanged != null) CustomPaperListChanged(this, new PaperEventArgs(p));
        }

        /// <summary>
        /// Deletes the first custom size whose name matches exactly and returns whether it was
        /// removed. The event is raised even when nothing matched, then with a null paper and a
        /// false result.
        /// </summary>
        public bool DeleteCustomPaper(String paperName)
        {
            bool retVal = false;
            Paper paperFoundToDelete = null;
            foreach (Paper paper in m_appSettings.CustomSizes)
            {
                if (paper.Name == paperName)
                {
                    // The break must come right after the removal: the loop enumerates the list
                    // being changed, and advancing it after a removal would throw.
                    retVal = m_appSettings.RemoveCustomSize(paper);
                    paperFoundToDelete = paper;
                    break;
                }
            }
            if (CustomPaperListChanged != null) CustomPaperListChanged(this, new PaperEventArgs(paperFoundToDelete));

            return retVal;
        }


        /// <summary>
        /// Returns the first custom size with the same name as aPaper, or null; sizes and standard
        /// are ignored.
        /// </summary>
        private Paper FindPaper(Paper aPaper)
        {
            Paper retVal = null;
            foreach (Paper paper in  m_appSettings.CustomSizes)
            {
                if (paper.Name == aPaper.Name)
                {
                    retVal = paper;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Raised by both SaveCustomPaper and DeleteCustomPaper, with this repository as sender.
        /// </summary>
        public event CustomPaperAddedHandler CustomPaperListChanged;
    }
}
