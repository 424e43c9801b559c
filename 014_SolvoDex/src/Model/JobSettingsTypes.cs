using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// Where a job's paper comes from: the values of the view's MediaSourceType, plus a cut
    /// sheet and the printer's own policy.
    /// </summary>
    public enum EMediaSourceType
    {
        Error = -1,
        None,
        Default,
        ManualFeed,
        Roll,
        Roll1,
        Roll2,
        Roll3,
        Auto,
        Tray1,
        Sheet,
        UsePrinterPolicy
    }

    public enum OrientationType
    {
        Undefined,
        Landscape,
        Portrait
    }

    public enum PaletteSourceType
    {
        Undefined,
        Software,
        Device,
        DevA,
        DevB,
        Factory
    }

    public enum MarginLayoutType
    {
        Standard,
        Oversize,
        Inside
    }

    public enum OutputBinType
    {
        Basket,
        Stacker,
        Unknown = -1
    }

    public class BasicColorSliders
    {
        public int CyanBrightness { get; set; }
        public int MagentaBrightness { get; set; }
        public int YellowBrightness { get; set; }
        public int BlackBrightness { get; set; }
    }

    public class SpecificColorSliders
    {
        public int RedBrightness { get; set; }
        public int GreenBrightness { get; set; }
        public int BlueBrightness { get; set; }
        public int Lightness { get; set; }
        public int GrayHighlightLevel { get; set; }
        public int GrayHighlightX { get; set; }
        public int GrayHighlightY { get; set; }
        public int GrayMidToneLevel { get; set; }
        public int GrayMidToneX { get; set; }
        public int GrayMidToneY { get; set; }
        public int GrayShadowLevel { get; set; }
        public int GrayShadowX { get; set; }
        public int GrayShadowY { get; set; }
    }

    /// <summary>
    /// The state of a printer's stacker (output bin); Unknown when the printer does not say.
    /// </summary>
    public enum OutputBinState
    {
        Unknown,
        Full,
        Open,
        Ready
    }

    /// <summary>
    /// A print quality as the engine names it.
    /// </summary>
    public class PrintQuality
    {
        public PrintQuality(EQualityW quality)
        {
            Quality = quality;
        }

        public EQualityW Quality { get; set; }
    }

    /// <summary>
    /// A named set of print settings the user keeps in the settings file.
    /// </summary>
    public class QuickSet
    {
        public string Name { get; set; }
    }

    public delegate void CustomPaperAddedHandler(object sender, PaperEventArgs e);
}
