using System;
using ColorSpaceType = SolvoDex.Utils.CordobaPrintTicket.ColorSpaceType;
using RenderModeType = SolvoDex.Utils.CordobaPrintTicket.RenderModeType;

namespace SolvoDex.Model
{
    /// <summary>
    /// The settings of a whole job: those the analysed file carries (filled by LocalJob.Update)
    /// and those the user chooses for it.
    /// </summary>
    public class JobSettings
    {
        /// <summary>
        /// Raised when a setting that the job itself can change (true-black rendering) changes.
        /// </summary>
        public event EventHandler JobSettingsChanged;

        /// <summary>
        /// The size the job's pages are first given: their base size unless the job asks to fit
        /// them to the roll.
        /// </summary>
        public PrintSize.EType RequestedDefaultPrintSize { get; set; } = PrintSize.EType.BASE;

        public bool CutterEnabled { get; set; }
        public bool EconomodeEnabled { get; set; }
        public bool MaxDetailEnabled { get; set; }
        public bool ExtraPassesEnabled { get; set; }
        public int Resolution { get; set; }
        public string MediaId { get; set; }
        public EMediaSourceType MediaSource { get; set; }
        public MarginLayoutType MarginLayout { get; set; }
        public OrientationType Orientation { get; set; }
        public PaletteSourceType PaletteSource { get; set; }
        public RenderModeType RenderMode { get; set; }
        public ColorSpaceType ColorSpace { get; set; }
        public ColorSpaceType EmulatedPrinter { get; set; }
        public bool PrinterEmulation { get; set; }
        private bool m_isTrueBlackRender;

        public bool IsTrueBlackRender
        {
            get { return m_isTrueBlackRender; }
            set
            {
                m_isTrueBlackRender = value;
                if (JobSettingsChanged != null)
                {
                    JobSettingsChanged(this, EventArgs.Empty);
                }
            }
        }
        public BasicColorSliders BasicColorSliders { get; set; }
        public SpecificColorSliders SpecificColorSliders { get; set; }
        public bool IsPcl3 { get; set; }
        public bool IsHpgl2 { get; set; }
        public OutputBinType OutputBinFromDriver { get; set; }
        public OutputBinType OutputBinFromUI { get; set; }
        public bool IsReverseOrderFromDriver { get; set; }
        public bool? IsReverseOrderFromUI { get; set; }
        public bool IsClipContents { get; set; }
        public bool IsOversize { get; set; }
        public bool Collate { get; set; }
        public string AccountId { get; set; }
    }
}
