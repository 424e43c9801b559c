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
        public bool IsTrueBlackRender { get; set; }
        public BasicColorSliders BasicColorSliders { get; set; }
        public SpecificColorSliders SpecificColorSliders { get; set; }
        public bool IsPcl3 { get; set; }
        public bool IsHpgl2 { get; set; }
        public OutputBinType OutputBinFromDriver { get; set; }
        public OutputBinType OutputBinFromUI { get; set; }
        public bool IsReverseOrderFromDriver { get; set; }
        public bool IsReverseOrderFromUI { get; set; }
        public bool IsClipContents { get; set; }
        public bool IsOversize { get; set; }
        public bool Collate { get; set; }
        public string AccountId { get; set; }
    }
}
