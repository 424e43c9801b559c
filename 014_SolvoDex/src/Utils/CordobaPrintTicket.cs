/*
 * Builds an XML print ticket from a fixed set of job settings and hands it out as a string. The
 * constructor copies each argument into a readonly field and then, as its last step, builds the
 * whole XDocument once, so GetString returns the same text on every call. PrintTicket chooses the
 * root. A short ticket holds only the PrintJobDocumentProcessingElements block, while a full
 * ticket wraps that block, an OriginalSettings block and an Info block in a Job element. Each
 * small builder reads one field and returns one element, and the order of each content array fixes
 * the order of child elements in the output.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
namespace SolvoDex.Utils
{
    /// <summary>
    /// No member changes a field after construction, so a ticket with different settings needs a
    /// new instance.
    /// </summary>
    public class CordobaPrintTicket
    {
        /// <summary>
        /// Every setting is passed by position, and many parameters share a type: several bools,
        /// several ints and two ColorSpaceType values. Swapping two of these compiles without error
        /// and shows up only in the XML. fullPrintTicket is not stored; it only selects the root
        /// shape while the document is built.
        /// </summary>
        public CordobaPrintTicket(
        CordobaPrintTicket.Quality quality,
        int copies,
        bool scale,
        string accountId,
        ColorSpaceType colorSpace,
        bool cropmarksEnabled,
        int originalCopies,
        bool cutterEnabled,
        bool econoModeEnabled,
        ColorSpaceType emulatedPrinter,
        bool inkedArea,
        string jobTitle,
        MarginLayoutType marginLayout,
        MarginType marginSetting,
        bool maxDetailEnabled,
        bool extraPassesEnabled,
        string mediaId,
        MediaSourceType mediaSource,
        float paperLength,
        float paperWidth,
        OrientationType orientation,
        PrintQualityType printQuality,
        bool removeMarginsBetweenPages,
        RenderModeType renderMode,
        int resolution,
        RenderIntentType renderIntent,
        int originalScale,
        ColorSliders colorSliders,
        bool isNonAnalyzableHPGL2,
        bool isThirdPartyHPGL2,
        int drawingComplexity,
        bool fullPrintTicket)
        {
            // Every field must be assigned before the XDocument is built below, because the
            // builder methods read them. Building earlier would emit defaults such as 0, false and
            // the first enum member.
            this.m_quality = quality;
            this.m_copies = copies;
            this.m_scale = scale;
            this.m_accountId = accountId;
            this.m_colorSpace = colorSpace;
            this.m_cropmarksEnabled = cropmarksEnabled;
            this.m_originalCopies = originalCopies;
            this.m_cutterEnabled = cutterEnabled;
            this.m_econoModeEnabled = econoModeEnabled;
            this.m_emulatedPrinter = emulatedPrinter;
            this.m_inkedArea = inkedArea;
            this.m_jobTitle = jobTitle;
            this.m_marginLayoutType = marginLayout;
            this.m_marginSetting = marginSetting;
            this.m_maxDetailEnabled = maxDetailEnabled;
            this.m_extraPassesEnabled = extraPassesEnabled;
            this.m_mediaId = mediaId;
            this.m_mediaSource = mediaSource;
            this.m_paperLength = paperLength;
            this.m_paperWidth = paperWidth;
            this.m_orientation = orientation;
            this.m_printQuality = printQuality;
            this.m_removeMarginsBetweenPages = removeMarginsBetweenPages;
            this.m_renderMode = renderMode;
            this.m_resolution = resolution;
            this.m_renderIntent = renderIntent;
            this.m_originalScale = originalScale;
            // ColorSliders is a struct, so this stores a copy, and later changes to the caller's
            // value do not reach the ticket.
            this.m_colorSliders = colorSliders;
            this.m_isNonAnalyzableHPGL2 = isNonAnalyzableHPGL2;
            this.m_isThirdPartyHPGL2 = isThirdPartyHPGL2;
            this.m_drawingComplexity = drawingComplexity;
            // The document is built here, once, under a declaration stating version 1.0 and UTF-8
            // encoding.
            this.m_printTicket = new XDocument(
                new System.Xml.Linq.XDeclaration("1.0", "UTF-8", ""),
                new object[]
                {
                    this.PrintTicket(fullPrintTicket)
                });
        }

        /// <summary>
        /// XDocument.ToString returns the indented element tree without the XML declaration, so the
        /// version and encoding line is not part of this string.
        /// </summary>
        public string GetString()
        {
            return this.m_printTicket.ToString();
        }

        /// <summary>
        /// Example: fullPrintTicket false makes the bare processing block the document root. True
        /// returns Job with three children in this order: the processing block, OriginalSettings,
        /// Info.
        /// </summary>
        private XElement PrintTicket(bool fullPrintTicket)
        {
            if (fullPrintTicket)
            {
                // XElement skips null children, but each of these three builders always returns an
                // element, so Job always has exactly three children.
                return new XElement(
                    "Job",
                    new object[]
                    {
                        this.PrintJobDocumentProcessing(),
                        this.OriginalSettings(),
                        this.Info()
                    });
            }

            return this.PrintJobDocumentProcessing();
        }

        private XElement PrintJobDocumentProcessing()
        {
            // The array order is the output order: OrientationRequested, Copies, PrintQuality,
            // InputBin, PageScaling. If PrintQuality returns null, XElement drops it and four
            // children remain.
            return new XElement(
                       "PrintJobDocumentProcessingElements",
                       new object[]
                       {
                            this.Orientation(),
                            this.Copies(),
                            this.PrintQuality(),
                            this.InputBin(),
                            this.PageScaling()
                       });
        }

        /// <summary>
        /// Always writes Portrait; the orientation argument appears only as Orientation under
        /// OriginalSettings/Page.
        /// </summary>
        private XElement Orientation()
        {
            return new XElement("OrientationRequested", "Portrait");
        }

        /// <summary>
        /// Invariant culture keeps the number free of culture-specific signs. This element uses
        /// copies, while originalCopies feeds a separate Copies element under OriginalSettings.
        /// </summary>
        private XElement Copies()
        {
            return new XElement("Copies", this.m_copies.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Maps the two-member Quality enum to its text. Any other numeric value cast into the enum
        /// returns null, which XElement drops, so this block then has no PrintQuality element.
        /// </summary>
        private XElement PrintQuality()
        {
            switch (m_quality)
            {
                case Quality.Normal:
                    return new XElement("PrintQuality", "Normal");
                case Quality.Best:
                    return new XElement("PrintQuality", "Best");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Always AutoSelect; no constructor argument affects the input bin in this block.
        /// </summary>
        private XElement InputBin()
        {
            return new XElement("InputBin", "AutoSelect");
        }

        /// <summary>
        /// Example: scale true gives ShrinkToFit, and scale false gives None.
        /// </summary>
        private XElement PageScaling()
        {
            if (!this.m_scale)
            {
                return new XElement("PageScaling", "None");
            }

            return new XElement("PageScaling", "ShrinkToFit");
        }

        private XElement OriginalSettings()
        {
            // The children are written in this order. Copies and PrintQuality reuse the element
            // names of the processing block but sit under OriginalSettings, so a lookup by name
            // alone can match either one.
            return new XElement(
                       "OriginalSettings",
                       new object[]
                       {
                            this.AccountId(),
                            this.ColorSpace(),
                            this.CropMarks(),
                            this.OriginalCopies(),
                            this.CutterEnabled(),
                            this.EconoModeEnabled(),
                            this.EmulatedPrinter(),
                            this.InkedArea(),
                            this.JobTitle(),
                            this.OriginalMarginLayoutType(),
                            this.MarginSetting(),
                            this.MaxDetailEnabled(),
                            this.ExtraPassesEnabled(),
                            this.MediaId(),
                            this.MediaSource(),
                            this.Page(),
                            this.OriginalPrintQuality(),
                            this.RemoveMarginBetweenPages(),
                            this.RenderMode(),
                            this.Resolution(),
                            this.RenderIntent(),
                            this.OriginalScale(),
                            this.OriginalColorSliders()
                       });
        }

        /// <summary>
        /// A null account id gives an empty AccountId element, because XElement ignores null
        /// content; the same holds for JobTitle and MediaID.
        /// </summary>
        private XElement AccountId()
        {
            return new XElement("AccountId", this.m_accountId);
        }

        /// <summary>
        /// Enum values are written with ToString, which gives the member name, for example Srgb.
        /// Renaming an enum member therefore changes the XML, and a numeric value that has no
        /// member is written as digits.
        /// </summary>
        private XElement ColorSpace()
        {
            return new XElement("ColorSpace", this.m_colorSpace.ToString());
        }

        /// <summary>
        /// Flags are written as ON or OFF text rather than true or false, and every bool builder
        /// below follows the same pattern.
        /// </summary>
        private XElement CropMarks()
        {
            if (!this.m_cropmarksEnabled)
            {
                return new XElement("CropMarksEnabled", "OFF");
            }

            return new XElement("CropMarksEnabled", "ON");
        }

        private XElement OriginalCopies()
        {
            // A second Copies element, taken from originalCopies rather than copies. For example,
            // copies 2 with originalCopies 1 writes 2 in the processing block and 1 here.
            return new XElement("Copies", this.m_originalCopies.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement CutterEnabled()
        {
            if (!this.m_cutterEnabled)
            {
                return new XElement("CutterEnabled", "OFF");
            }

            return new XElement("CutterEnabled", "ON");
        }

        private XElement EconoModeEnabled()
        {
            if (!this.m_econoModeEnabled)
            {
                return new XElement("EconoModeEnabled", "OFF");
            }

            return new XElement("EconoModeEnabled", "ON");
        }

        /// <summary>
        /// Written with the names of ColorSpaceType, the same enum that ColorSpace uses.
        /// </summary>
        private XElement EmulatedPrinter()
        {
            return new XElement("EmulatedPrinter", this.m_emulatedPrinter.ToString());
        }

        private XElement InkedArea()
        {
            if (!this.m_inkedArea)
            {
                return new XElement("InkedArea", "OFF");
            }

            return new XElement("InkedArea", "ON");
        }

        private XElement JobTitle()
        {
            return new XElement("JobTitle", this.m_jobTitle);
        }

        private XElement OriginalMarginLayoutType()
        {
            // The element is named MarginLayout, and its value is the MarginLayoutType member
            // name, such as MarginLayoutStandard.
            return new XElement("MarginLayout", this.m_marginLayoutType.ToString());
        }

        private XElement MarginSetting()
        {
            // Writes the MarginType member name, for example MarginsNoMargins.
            return new XElement("MarginSetting", this.m_marginSetting.ToString());
        }

        private XElement MaxDetailEnabled()
        {
            if (!this.m_maxDetailEnabled)
            {
                return new XElement("MaxDetailEnabled", "OFF");
            }

            return new XElement("MaxDetailEnabled", "ON");
        }

        private XElement ExtraPassesEnabled()
        {
            if (!this.m_extraPassesEnabled)
            {
                return new XElement("ExtraPassesEnabled", "OFF");
            }

            return new XElement("ExtraPassesEnabled", "ON");
        }

        /// <summary>
        /// The element name is spelled MediaID. XML names are case-sensitive, so changing the case
        /// changes what readers match.
        /// </summary>
        private XElement MediaId()
        {
            return new XElement("MediaID", this.m_mediaId);
        }

        private XElement MediaSource()
        {
            // Writes the MediaSourceType member name, for example MediaSourceRoll1.
            return new XElement("MediaSource", this.m_mediaSource.ToString());
        }

        /// <summary>
        /// Groups paper size and orientation under one Page element, in the order length, width,
        /// orientation.
        /// </summary>
        private XElement Page()
        {
            return new XElement(
                       "Page",
                       new object[]
                       {
                            this.PaperLength(),
                            this.PaperWidth(),
                            this.OriginalOrientation()
                       });
        }

        private XElement PaperLength()
        {
            // Invariant culture keeps a dot as the decimal separator: 841.5 is written as "841.5"
            // even where the current culture would print "841,5".
            return new XElement("PaperLength", this.m_paperLength.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement PaperWidth()
        {
            return new XElement("PaperWidth", this.m_paperWidth.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement OriginalOrientation()
        {
            return new XElement("Orientation", this.m_orientation.ToString());
        }

        /// <summary>
        /// Uses PrintQualityType, which is separate from the Quality enum behind the processing
        /// block's PrintQuality, so the two elements are set independently.
        /// </summary>
        private XElement OriginalPrintQuality()
        {
            return new XElement("PrintQuality", this.m_printQuality.ToString());
        }

        private XElement RemoveMarginBetweenPages()
        {
            if (!this.m_removeMarginsBetweenPages)
            {
                return new XElement("RemoveMarginBetweenPages", "OFF");
            }

            return new XElement("RemoveMarginBetweenPages", "ON");
        }

        private XElement RenderMode()
        {
            // RenderMode and RenderIntent are written by enum member name, for example Grayscale
            // or RelativeColorimetric.
            return new XElement("RenderMode", this.m_renderMode.ToString());
        }

        private XElement Resolution()
        {
            // Written as an invariant-culture integer, with no unit added to the text.
            return new XElement("Resolution", this.m_resolution.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement RenderIntent()
        {
            return new XElement("RenderIntent", this.m_renderIntent.ToString());
        }

        /// <summary>
        /// Written under the name Scale from originalScale; the bool scale argument drives only
        /// PageScaling.
        /// </summary>
        private XElement OriginalScale()
        {
            return new XElement("Scale", this.m_originalScale.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement OriginalColorSliders()
        {
            // Seventeen children, one for each ColorSliders field, in the struct's declaration
            // order. A field added to the struct is not written unless a builder is also added
            // here.
            return new XElement(
                       "ColorSliders",
                       new object[]
                       {
                            this.CyanBrightness(),
                            this.MagentaBrightness(),
                            this.YellowBrightness(),
                            this.BlackBrightness(),
                            this.RedBrightness(),
                            this.GreenBrightness(),
                            this.BlueBrightness(),
                            this.Lightness(),
                            this.GrayHighlightLevel(),
                            this.GrayHighlightX(),
                            this.GrayHighlightY(),
                            this.GrayMidToneLevel(),
                            this.GrayMidToneX(),
                            this.GrayMidToneY(),
                            this.GrayShadowLevel(),
                            this.GrayShadowX(),
                            this.GrayShadowY()
                       });
        }

        private XElement CyanBrightness()
        {
            // Each slider is written as an invariant-culture integer, so a negative value keeps a
            // plain hyphen sign under any culture.
            return new XElement("CyanBrightness", this.m_colorSliders.CyanBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement MagentaBrightness()
        {
            return new XElement("MagentaBrightness", this.m_colorSliders.MagentaBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement YellowBrightness()
        {
            return new XElement("YellowBrightness", this.m_colorSliders.YellowBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement BlackBrightness()
        {
            return new XElement("BlackBrightness", this.m_colorSliders.BlackBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement RedBrightness()
        {
            return new XElement("RedBrightness", this.m_colorSliders.RedBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GreenBrightness()
        {
            return new XElement("GreenBrightness", this.m_colorSliders.GreenBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement BlueBrightness()
        {
            return new XElement("BlueBrightness", this.m_colorSliders.BlueBrightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement Lightness()
        {
            return new XElement("Lightness", this.m_colorSliders.Lightness.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayHighlightLevel()
        {
            return new XElement("GrayHighlightLevel", this.m_colorSliders.GrayHighlightLevel.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayHighlightX()
        {
            return new XElement("GrayHighlightX", this.m_colorSliders.GrayHighlightX.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayHighlightY()
        {
            return new XElement("GrayHighlightY", this.m_colorSliders.GrayHighlightY.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayMidToneLevel()
        {
            return new XElement("GrayMidToneLevel", this.m_colorSliders.GrayMidToneLevel.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayMidToneX()
        {
            return new XElement("GrayMidToneX", this.m_colorSliders.GrayMidToneX.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayMidToneY()
        {
            return new XElement("GrayMidToneY", this.m_colorSliders.GrayMidToneY.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayShadowLevel()
        {
            return new XElement("GrayShadowLevel", this.m_colorSliders.GrayShadowLevel.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayShadowX()
        {
            return new XElement("GrayShadowX", this.m_colorSliders.GrayShadowX.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        private XElement GrayShadowY()
        {
            return new XElement("GrayShadowY", this.m_colorSliders.GrayShadowY.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appears only in the full ticket and holds the two HPGL2 flags and the drawing
        /// complexity, in that order.
        /// </summary>
        private XElement Info()
        {
            return new XElement(
                       "Info",
                       new object[]
                       {
                            this.IsNonAnalyzableHPGL2(),
                            this.IsThirdPartyHPGL2(),
                            this.DrawingComplexity()
                       });
        }

        /// <summary>
        /// Example: isNonAnalyzableHPGL2 true writes
        /// &lt;IsNonAnalyzableHPGL2&gt;ON&lt;/IsNonAnalyzableHPGL2&gt;.
        /// </summary>
        private XElement IsNonAnalyzableHPGL2()
        {
            if (!this.m_isNonAnalyzableHPGL2)
            {
                return new XElement("IsNonAnalyzableHPGL2", "OFF");
            }

            return new XElement("IsNonAnalyzableHPGL2", "ON");
        }

        private XElement IsThirdPartyHPGL2()
        {
            if (!this.m_isThirdPartyHPGL2)
            {
                return new XElement("IsThirdPartyHPGL2", "OFF");
            }

            return new XElement("IsThirdPartyHPGL2", "ON");
        }

        private XElement DrawingComplexity()
        {
            return new XElement("DrawingComplexity", this.m_drawingComplexity.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The readonly fields match the constructor arguments one to one, except fullPrintTicket,
        /// which is used only during construction.
        /// </summary>
        private readonly CordobaPrintTicket.Quality m_quality;
        private readonly int m_copies;
        private readonly bool m_scale;
        private readonly string m_accountId;
        private readonly ColorSpaceType m_colorSpace;
        private readonly bool m_cropmarksEnabled;
        private readonly int m_originalCopies;
        private readonly bool m_cutterEnabled;
        private readonly bool m_econoModeEnabled;
        private readonly ColorSpaceType m_emulatedPrinter;
        private readonly bool m_inkedArea;
        private readonly string m_jobTitle;
        private readonly MarginLayoutType m_marginLayoutType;
        private readonly MarginType m_marginSetting;
        private readonly bool m_maxDetailEnabled;
        private readonly bool m_extraPassesEnabled;
        private readonly string m_mediaId;
        private readonly MediaSourceType m_mediaSource;
        private readonly float m_paperLength;
        private readonly float m_paperWidth;
        private readonly OrientationType m_orientation;
        private readonly PrintQualityType m_printQuality;
        private readonly bool m_removeMarginsBetweenPages;
        private readonly RenderModeType m_renderMode;
        private readonly int m_resolution;
        private readonly RenderIntentType m_renderIntent;
        private readonly int m_originalScale;
        private readonly ColorSliders m_colorSliders;
        private readonly bool m_isNonAnalyzableHPGL2;
        private readonly bool m_isThirdPartyHPGL2;
        private readonly int m_drawingComplexity;
        /// <summary>
        /// Built once by the constructor and read by GetString.
        /// </summary>
        private readonly XDocument m_printTicket;
        /// <summary>
        /// Selects the processing block's PrintQuality text; only Normal and Best produce an
        /// element.
        /// </summary>
        public enum Quality
        {
            Normal,
            Best
        }

        /// <summary>
        /// Member names are written verbatim into ColorSpace and EmulatedPrinter, so renaming a
        /// member changes the XML text.
        /// </summary>
        public enum ColorSpaceType
        {
            Undefined,
            Native,
            RestrictedNative,
            Calibrated,
            Srgb,
            AppleRgb,
            AdobeRgb,
            ColormatchRgb,
            Custom1,
            SwopCoated,
            ToyoCoated,
            EuroCoated,
            DicCoated,
            Jmpa,
            CmykPlus,
            UswebUncoated,
            UssheetfedCoated,
            UssheetfedUncoated,
            EuroscaleUncoated,
            Photoshop4,
            Photoshop5,
            JapanwebCoated,
            Japan2001Coated,
            Japan2001Uncoated,
            Gray30,
            Gray22,
            Gray18,
            Hexachrome,
            SrgbIcc,
            AdobeRgbIcc,
            EuropeisoCoatedfogra27,
            Japancolor2002Newspaper,
            Dj1055Coated,
            Dj1055Glossy,
            Dj5000Coated,
            Dj5000Glossy,
            Dj5500Coated,
            Dj5500Glossy,
            Dj5500Photoglossy,
            PantoneCoated,
            Default,
            Dj1055Rgb,
            Dj1055EmuRgb,
            Dj800Rgb,
            Dj800,
            Dj1055,
            Dj4500,
            Dj5500,
            Dj5500Uv
        }

        public enum MarginLayoutType
        {
            MarginLayoutStandard,
            MarginLayoutOversize,
            MarginLayoutClipInside
        }

        /// <summary>
        /// Written under MarginSetting. MarginsCropmarks here is not tied in this code to the
        /// separate cropmarksEnabled flag, which is written as CropMarksEnabled.
        /// </summary>
        public enum MarginType
        {
            MarginsUndefined,
            MarginsNormal,
            MarginsExtended,
            MarginsSmaller,
            MarginsNoMargins,
            MarginsCropmarks
        }

        /// <summary>
        /// Written under MediaSource by member name.
        /// </summary>
        public enum MediaSourceType
        {
            MediaSourceNone,
            MediaSourceDefault,
            MediaSourceManualFeed,
            MediaSourceRoll,
            MediaSourceRoll1,
            MediaSourceRoll2,
            MediaSourceRoll3,
            MediaSourceAuto,
            MediaSourceTray
        }

        /// <summary>
        /// Written as Orientation under Page; OrientationRequested in the processing block stays
        /// Portrait whatever this holds.
        /// </summary>
        public enum OrientationType
        {
            OrientUndefined,
            OrientLandscape,
            OrientPortrait
        }

        public enum PrintQualityType
        {
            Undefined,
            Autoselect,
            Fast,
            Normal,
            Best,
            Marvelous
        }

        public enum RenderIntentType
        {
            Undefined,
            Perceptual,
            RelativeColorimetric,
            Saturation,
            AbsoluteColorimetric
        }

        public enum RenderModeType
        {
            Undefined,
            Color,
            Grayscale,
            Trueblack,
            Blackandwhite
        }
        /// <summary>
        /// A value type holding 17 integer slider settings; it is copied into the ticket, and each
        /// field is written by its own builder under ColorSliders.
        /// </summary>
        public struct ColorSliders
        {
            public int CyanBrightness;
            public int MagentaBrightness;
            public int YellowBrightness;
            public int BlackBrightness;
            public int RedBrightness;
            public int GreenBrightness;
            public int BlueBrightness;
            public int Lightness;
            public int GrayHighlightLevel;
            public int GrayHighlightX;
            public int GrayHighlightY;
            public int GrayMidToneLevel;
            public int GrayMidToneX;
            public int GrayMidToneY;
            public int GrayShadowLevel;
            public int GrayShadowX;
            public int GrayShadowY;
        }
    }
}
