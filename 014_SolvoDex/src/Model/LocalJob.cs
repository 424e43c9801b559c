/*
 * Adapts an analyzed print job from the native wrapper layer (WrapperJob) to the application's Job
 * model, for jobs that live on the local machine. Update stores the wrapper, copies its identity
 * fields, fills job-level settings through the private converter helpers, and then builds one Page
 * per driver page per copy, with page settings copied down from the job. Every settings property
 * reads through m_wrapperJob and returns a fixed default while no wrapper has been supplied. The
 * wrapper owns a temporary directory that Dispose deletes. ExecuteUpload packages the job, its
 * page thumbnails and its settings into an XML parameter string and hands them to HeleniPrint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using static SolvoDex.Model.HeleniEvent;
using ColorSpaceType = SolvoDex.Utils.CordobaPrintTicket.ColorSpaceType;
using RenderModeType = SolvoDex.Utils.CordobaPrintTicket.RenderModeType;

using AppDataWrapperNS;

namespace SolvoDex.Model
{
	/// <summary>
	/// Until Update is called, m_wrapperJob is null: the job reports itself as not ready to print,
	/// its type is JobType_UNKNOWN, and the settings properties return their stated defaults.
	/// </summary>
	public class LocalJob : Job
	{
		/// <summary>
		/// Maps wrapper media sources to the job-settings enum; a value missing here is logged and
		/// becomes EMediaSourceType.Default in MediaSourceConverterToSolvoDex.
		/// </summary>
		private static readonly Dictionary<WrapperJob.MediaSourceType, EMediaSourceType> MediaTypesMap = new Dictionary<WrapperJob.MediaSourceType, EMediaSourceType> {
			{WrapperJob.MediaSourceType.EPageSizeA3, EMediaSourceType.Auto},
			{WrapperJob.MediaSourceType.EPageSizeManual, EMediaSourceType.ManualFeed},
			{WrapperJob.MediaSourceType.EPageSizeNotSet, EMediaSourceType.None},
			{WrapperJob.MediaSourceType.EPageSizeNotSupported, EMediaSourceType.Roll},
			{WrapperJob.MediaSourceType.EPageSizeRoll1, EMediaSourceType.Roll1},
			{WrapperJob.MediaSourceType.EPageSizeRoll2, EMediaSourceType.Roll2},
			{WrapperJob.MediaSourceType.EPageSizeRoll3, EMediaSourceType.Roll3},
			{WrapperJob.MediaSourceType.EPageSizeTray1, EMediaSourceType.Tray1},
			{WrapperJob.MediaSourceType.EMediaSourceDefault, EMediaSourceType.Default}
		};

		/// <summary>
		/// Shared by the ColorSpace and EmulatedPrinter conversions; no entry maps to
		/// ColorSpaceType.Default, so Default only comes out of ColorSpaceConverterToSolvoDex for
		/// an input missing here.
		/// </summary>
		private static readonly Dictionary<WrapperJob.ColorSpaceType, ColorSpaceType> ColorSpaceMap = new Dictionary<WrapperJob.ColorSpaceType, ColorSpaceType> {
			{WrapperJob.ColorSpaceType.EAdobeRGB, ColorSpaceType.AdobeRgb},
			{WrapperJob.ColorSpaceType.EAdobeRGB_ICC, ColorSpaceType.AdobeRgbIcc},
			{WrapperJob.ColorSpaceType.EAppleRGB, ColorSpaceType.AppleRgb},
			{WrapperJob.ColorSpaceType.ECalibrated, ColorSpaceType.Calibrated},
			{WrapperJob.ColorSpaceType.ECmykPlus, ColorSpaceType.CmykPlus},
			{WrapperJob.ColorSpaceType.EColormatchRGB, ColorSpaceType.ColormatchRgb},
			{WrapperJob.ColorSpaceType.ECustom1, ColorSpaceType.Custom1},
			{WrapperJob.ColorSpaceType.EDICCoated, ColorSpaceType.DicCoated},
			{WrapperJob.ColorSpaceType.EDJ1055, ColorSpaceType.Dj1055},
			{WrapperJob.ColorSpaceType.EDJ1055Coated, ColorSpaceType.Dj1055Coated},
			{WrapperJob.ColorSpaceType.EDJ1055EmuRGB, ColorSpaceType.Dj1055EmuRgb},
			{WrapperJob.ColorSpaceType.EDJ1055Glossy, ColorSpaceType.Dj1055Glossy},
			{WrapperJob.ColorSpaceType.EDJ1055RGB, ColorSpaceType.Dj1055Rgb},
			{WrapperJob.ColorSpaceType.EDJ4500, ColorSpaceType.Dj4500},
			{WrapperJob.ColorSpaceType.EDJ5000Coated, ColorSpaceType.Dj5000Coated},
			{WrapperJob.ColorSpaceType.EDJ5000Glossy, ColorSpaceType.Dj5000Glossy},
			{WrapperJob.ColorSpaceType.EDJ5500, ColorSpaceType.Dj5500},
			{WrapperJob.ColorSpaceType.EDJ5500Coated, ColorSpaceType.Dj5500Coated},
			{WrapperJob.ColorSpaceType.EDJ5500Glossy, ColorSpaceType.Dj5500Glossy},
			{WrapperJob.ColorSpaceType.EDJ5500Photoglossy, ColorSpaceType.Dj5500Photoglossy},
			{WrapperJob.ColorSpaceType.EDJ5500UV, ColorSpaceType.Dj5500Uv},
			{WrapperJob.ColorSpaceType.EDJ800, ColorSpaceType.Dj800},
			{WrapperJob.ColorSpaceType.EDJ800RGB, ColorSpaceType.Dj800Rgb},
			{WrapperJob.ColorSpaceType.EEUROSCALE_COATED, ColorSpaceType.EuroCoated},
			{WrapperJob.ColorSpaceType.EEuropeISOCoatedFOGRA27, ColorSpaceType.EuropeisoCoatedfogra27},
			{WrapperJob.ColorSpaceType.EEuropeISOUncoated_ECI, ColorSpaceType.EuroscaleUncoated},
			{WrapperJob.ColorSpaceType.EGRAY18, ColorSpaceType.Gray18},
			{WrapperJob.ColorSpaceType.EGRAY22, ColorSpaceType.Gray22},
			{WrapperJob.ColorSpaceType.EGRAY30, ColorSpaceType.Gray30},
			{WrapperJob.ColorSpaceType.EHEXACHROME, ColorSpaceType.Hexachrome},
			{WrapperJob.ColorSpaceType.EJAPAN2001Coated, ColorSpaceType.Japan2001Coated},
			{WrapperJob.ColorSpaceType.EJAPAN2001Uncoated, ColorSpaceType.Japan2001Uncoated},
			{WrapperJob.ColorSpaceType.EJapanColor2002Newspaper, ColorSpaceType.Japancolor2002Newspaper},
			{WrapperJob.ColorSpaceType.EJapanWebCoated, ColorSpaceType.JapanwebCoated},
			{WrapperJob.ColorSpaceType.EJMPA, ColorSpaceType.Jmpa},
			{WrapperJob.ColorSpaceType.ENative, ColorSpaceType.Native},
			{WrapperJob.ColorSpaceType.EPantoneCoated, ColorSpaceType.PantoneCoated},
			{WrapperJob.ColorSpaceType.EPHOTOSHOP4, ColorSpaceType.Photoshop4},
			{WrapperJob.ColorSpaceType.EPhotoshop5, ColorSpaceType.Photoshop5},
			{WrapperJob.ColorSpaceType.ERestrictedNative, ColorSpaceType.RestrictedNative},
			{WrapperJob.ColorSpaceType.ESRGB, ColorSpaceType.Srgb},
			{WrapperJob.ColorSpaceType.ESRGB_ICC, ColorSpaceType.SrgbIcc},
			{WrapperJob.ColorSpaceType.ESWOP_COATED, ColorSpaceType.SwopCoated},
			{WrapperJob.ColorSpaceType.EToyoCoated, ColorSpaceType.ToyoCoated},
			{WrapperJob.ColorSpaceType.EUndefined, ColorSpaceType.Undefined},
			{WrapperJob.ColorSpaceType.EUSSheetfedCoated, ColorSpaceType.UssheetfedCoated},
			{WrapperJob.ColorSpaceType.EUSSheetfedUncoated, ColorSpaceType.UssheetfedUncoated},
			{WrapperJob.ColorSpaceType.EUSWebUncoated, ColorSpaceType.UswebUncoated}
		};

		#region Helper Properties

		/// <summary>
		/// Converts a job media source value to the appropriate enumeration stored in MediaTypesMap
		/// </summary>
		/// <param name="mediaSource"></param>
		/// <returns></returns>
		private EMediaSourceType MediaSourceConverterToSolvoDex(WrapperJob.MediaSourceType mediaSource)
		{
			EMediaSourceType mappedValue;
			// TryGetValue avoids a KeyNotFoundException for enum values added to the wrapper but
			// not to the map; such values are traced and downgraded instead of failing the whole
			// job update.
			if (MediaTypesMap.TryGetValue(mediaSource, out mappedValue))
				return mappedValue;
			Trace.WriteLine("Error in mediaTypesMap, received unknown value: " + mediaSource.ToString());
			return EMediaSourceType.Default;
		}

		/// <summary>
		/// Converts the job orientation to the appropriate enumeration
		/// </summary>
		/// <returns></returns>
		private OrientationType OrientationConverterToSolvoDex()
		{
			// Reads the Orientation property, so a job with no wrapper yields WrapperJob Undefined
			// and therefore OrientationType.Undefined.
			switch (Orientation)
			{
				case WrapperJob.OrientationType.Landscape:
					return OrientationType.Landscape;
				case WrapperJob.OrientationType.Portrait:
					return OrientationType.Portrait;
				default:
					return OrientationType.Undefined;
			}
		}

		/// <summary>
		/// Converts the job palette source to the appropriate enumeration
		/// </summary>
		/// <returns></returns>
		private PaletteSourceType PaletteSourceConverterToSolvoDex()
		{
			// Any wrapper value not listed, including ePaletteSource_Undefined, which the property
			// returns while no wrapper is present, becomes PaletteSourceType.Undefined.
			switch (PaletteSource)
			{
				case WrapperJob.PaletteSourceType.ePaletteSource_DevA:
					return PaletteSourceType.DevA;
				case WrapperJob.PaletteSourceType.ePaletteSource_DevB:
					return PaletteSourceType.DevB;
				case WrapperJob.PaletteSourceType.ePaletteSource_Device:
					return PaletteSourceType.Device;
				case WrapperJob.PaletteSourceType.ePaletteSource_Factory:
					return PaletteSourceType.Factory;
				case WrapperJob.PaletteSourceType.ePaletteSource_Software:
					return PaletteSourceType.Software;
				default:
					return PaletteSourceType.Undefined;
			}
		}

		/// <summary>
		/// Always returns a new object, so the job settings never share an instance with the
		/// wrapper's slider data.
		/// </summary>
		private BasicColorSliders BasicColorSlidersConverterToSolvoDex()
		{
			BasicColorSliders basicColorSliders = new BasicColorSliders();
			// With no wrapper, the property yields a fresh CBasicColorSliders rather than null, so
			// the fields are copied from that default object; they are left at the
			// BasicColorSliders defaults only if the wrapper itself returns null.
			if (this.BasicColorSliders != null)
			{
				basicColorSliders.BlackBrightness = this.BasicColorSliders.cBlackBrightness;
				basicColorSliders.CyanBrightness = this.BasicColorSliders.cCyanBrightness;
				basicColorSliders.MagentaBrightness = this.BasicColorSliders.cMagentaBrightness;
				basicColorSliders.YellowBrightness = this.BasicColorSliders.cYellowBrightness;
			}

			return basicColorSliders;
		}

		/// <summary>
		/// Same pattern as the basic sliders: a fresh target object, with all thirteen brightness,
		/// lightness and gray-point fields copied only when the source is non-null.
		/// </summary>
		private SpecificColorSliders SpecificColorSlidersConverterToSolvoDex()
		{
			SpecificColorSliders specificColorSliders = new SpecificColorSliders();
			if (this.SpecificColorSliders != null)
			{
				specificColorSliders.BlueBrightness = this.SpecificColorSliders.cBlueBrightness;
				specificColorSliders.GrayHighlightLevel = this.SpecificColorSliders.cGrayHighlightLevel;
				specificColorSliders.GrayHighlightX = this.SpecificColorSliders.cGrayHighlightX;
				specificColorSliders.GrayHighlightY = this.SpecificColorSliders.cGrayHighlightY;
				specificColorSliders.GrayMidToneLevel = this.SpecificColorSliders.cGrayMidToneLevel;
				specificColorSliders.GrayMidToneX = this.SpecificColorSliders.cGrayMidToneX;
				specificColorSliders.GrayMidToneY = this.SpecificColorSliders.cGrayMidToneY;
				specificColorSliders.GrayShadowLevel = this.SpecificColorSliders.cGrayShadowLevel;
				specificColorSliders.GrayShadowX = this.SpecificColorSliders.cGrayShadowX;
				specificColorSliders.GrayShadowY = this.SpecificColorSliders.cGrayShadowY;
				specificColorSliders.GreenBrightness = this.SpecificColorSliders.cGreenBrightness;
				specificColorSliders.Lightness = this.SpecificColorSliders.cLightness;
				specificColorSliders.RedBrightness = this.SpecificColorSliders.cRedBrightness;
			}

			return specificColorSliders;
		}

		/// <summary>
		/// Converts job render mode enumeration to the appropriate enumeration
		/// </summary>
		/// <returns></returns>
		private RenderModeType RenderModeConverterToSolvoDex()
		{
			// Used for jobSettings.RenderMode; RenderModeToRgbColorMode maps the same input
			// separately for page settings, with a different fallback (Normal instead of
			// Undefined).
			switch (RenderMode)
			{
				case WrapperJob.RenderModeType.eRenderMode_BlackAndWhite:
					return RenderModeType.Blackandwhite;
				case WrapperJob.RenderModeType.eRenderMode_Color:
					return RenderModeType.Color;
				case WrapperJob.RenderModeType.eRenderMode_GrayScale:
					return RenderModeType.Grayscale;
				case WrapperJob.RenderModeType.eRenderMode_TrueBlack:
					return RenderModeType.Trueblack;
				default:
					return RenderModeType.Undefined;
			}
		}

		/// <summary>
		/// Called twice per update, once for ColorSpace and once for EmulatedPrinter; both default
		/// to EUndefined without a wrapper, which the map turns into ColorSpaceType.Undefined.
		/// </summary>
		private ColorSpaceType ColorSpaceConverterToSolvoDex(WrapperJob.ColorSpaceType color)
		{
			ColorSpaceType mappedValue;
			if (ColorSpaceMap.TryGetValue(color, out mappedValue))
				return mappedValue;

			// Unknown values are logged and mapped to Default so that analysis continues.
			Trace.WriteLine("Error in colorSpaceMap, received unknown value: " + color.ToString());
			return ColorSpaceType.Default;
		}

		/// <summary>
		/// Converts job output bin type to the appropriate enumeration
		/// </summary>
		/// <param name="outputBin"></param>
		/// <returns></returns>
		private OutputBinType OutputBinConverterToSolvoDex(WrapperJob.OutputBinTypeW outputBin)
		{
			// Only Basket and Stacker are recognized; eOutputBin_Undefined, the no-wrapper
			// default, and any other value give OutputBinType.Unknown.
			switch (outputBin)
			{
				case WrapperJob.OutputBinTypeW.eOutputBin_Basket:
					return OutputBinType.Basket;
				case WrapperJob.OutputBinTypeW.eOutputBin_Stacker:
					return OutputBinType.Stacker;
				default:
					return OutputBinType.Unknown;
			}
		}

		/// <summary>
		/// Returns printer emulation value based on color space
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		private bool DetectPrinterEmulation(WrapperJob.ColorSpaceType color)
		{
			// Printer emulation counts as on for every color space except these four; for example,
			// ESRGB or EDJ5500 as EmulatedPrinter gives true, while the no-wrapper default
			// EUndefined gives false.
			switch (color)
			{
				case WrapperJob.ColorSpaceType.EUndefined:
				case WrapperJob.ColorSpaceType.ENative:
				case WrapperJob.ColorSpaceType.ERestrictedNative:
				case WrapperJob.ColorSpaceType.ECalibrated:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true black render value based on render mode
		/// </summary>
		/// <param name="render"></param>
		/// <returns></returns>
		private bool TrueBlackRender(WrapperJob.RenderModeType render)
		{
			// True only for eRenderMode_TrueBlack; every other mode, including Undefined, gives
			// false.
			switch (render)
			{
				case WrapperJob.RenderModeType.eRenderMode_TrueBlack:
					return true;
				default:
					return false;
			}
		}

		private PrintQuality PrintQualityConverterToSolvoDex()
		{
			// EMedium and every unlisted value, including EUndefined when no wrapper is present,
			// both give a Normal quality.
			switch (this.PrintQuality)
			{
				case WrapperJob.PrintQualityType.EHigh:
					return new PrintQuality(EQualityW.High);
				case WrapperJob.PrintQualityType.EMedium:
					return new PrintQuality(EQualityW.Normal);
				case WrapperJob.PrintQualityType.EBetter:
					return new PrintQuality(EQualityW.Better);
				case WrapperJob.PrintQualityType.EBest:
					return new PrintQuality(EQualityW.Best);
				default:
					return new PrintQuality(EQualityW.Normal);
			}
		}

		/// <summary>
		/// The page-level color mode falls back to Normal for an undefined or unlisted render mode.
		/// </summary>
		private RGBColorMode RenderModeToRgbColorMode()
		{
			// Set color mode
			switch (RenderMode)
			{
				case WrapperJob.RenderModeType.eRenderMode_Color:
					return new RGBColorMode(ERGBColorModeW.Normal);
				case WrapperJob.RenderModeType.eRenderMode_GrayScale:
					return new RGBColorMode(ERGBColorModeW.Grayscale);
				case WrapperJob.RenderModeType.eRenderMode_TrueBlack:
					return new RGBColorMode(ERGBColorModeW.TrueBlack);
				case WrapperJob.RenderModeType.eRenderMode_BlackAndWhite:
					return new RGBColorMode(ERGBColorModeW.BlackAndWhite);
				default:
					return new RGBColorMode(ERGBColorModeW.Normal);
			}
		}

		#endregion

		/// <summary>
		/// Set only by Update and cleared by Dispose; almost every property and the page list
		/// branch on whether it is null.
		/// </summary>
		protected WrapperJob m_wrapperJob;		// hold the analyzed job for future print requests initiated via the client GUI

		public LocalJob(string jobDisplayName, string jobFilePath, string thumbnailPath,
										bool bDeleteAfterPrinting, string invokingApplication, HPIPLink talrevia, IProxy proxy)
												: base(jobDisplayName, jobFilePath, thumbnailPath,
												bDeleteAfterPrinting, invokingApplication, talrevia, proxy)
		{
			// A new job starts in the created state; the base class is given the display name,
			// paths and the talrevia link and proxy used later by PreProcess and ExecuteUpload.
			State = new JobStateCreated(this);
		}

		/// <summary>
		/// Releases the wrapper and its temporary directory before the base class is disposed.
		/// </summary>
		public override void Dispose()
		{

			try
			{
				if (m_wrapperJob != null)
				{
					// The directory path is read before the wrapper is disposed and the field
					// cleared, because the wrapper is no longer reachable afterwards.
					string tempJobDir = m_wrapperJob.JobTempDir;
					m_wrapperJob.Dispose();
					m_wrapperJob = null;
					// An empty path means there is no directory to remove; otherwise the directory
					// and all its contents are deleted recursively.
					if (tempJobDir != String.Empty)
						Directory.Delete(tempJobDir, true);
				}
				// Sits inside the try block, so base.Dispose runs only if the wrapper cleanup
				// above completed without an exception.
				base.Dispose();
			}
			catch (IOException ioe)
			{
				Trace.WriteLine("Exception removing file " + ioe.ToString());
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception disposing job " + e.ToString());
			}
		}

		~LocalJob()
		{
		}


		#region Job Properties

		/// <summary>
		/// Translates the wrapper's client job type one to one; a missing wrapper or any value not
		/// listed reports JobType_UNKNOWN. AddJobSettings uses this to set IsPcl3 and IsHpgl2.
		/// </summary>
		public override Job.JobType Type
		{
			get
			{
				if (m_wrapperJob == null)
					return Job.JobType.JobType_UNKNOWN;

				// Map the job type values
				if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_DWF)
					return Job.JobType.JobType_DWF;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_JPG)
					return Job.JobType.JobType_JPG;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_NOTSUPPORTED)
					return Job.JobType.JobType_NOTSUPPORTED;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_PCL3)
					return Job.JobType.JobType_PCL3;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_PDF)
					return Job.JobType.JobType_PDF;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_PLT)
					return Job.JobType.JobType_PLT;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_PPT)
					return Job.JobType.JobType_PPT;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_TIFF)
					return Job.JobType.JobType_TIFF;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_UNKNOWN)
					return Job.JobType.JobType_UNKNOWN;
				else if (m_wrapperJob.Type == AppDataWrapperNS.WrapperJob.JobType.Client_Job_Type_YELLOW)
					return Job.JobType.JobType_YELLOW;
				else
					return Job.JobType.JobType_UNKNOWN;
			}
		}

		public WrapperJob WrapperJob
		{
			get { return m_wrapperJob; }
		}

		/// <summary>
		/// True exactly when Update has supplied a wrapper; it does not check the page list.
		/// </summary>
		public override bool IsReadyToPrint
		{
			get { return m_wrapperJob == null ? false : true; }
		}

		public override string JobTempDir
		{
			get
			{
				return m_wrapperJob == null ? "" : m_wrapperJob.JobTempDir;
			}
		}

		/// <summary>
		/// Returns the wrapper's InkedArea flag, the same value exposed by the InkedArea property.
		/// </summary>
		public override bool RemoveTopBottomBlankAreas
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.InkedArea;
			}
		}

		public override bool RemoveMarginBetweenPages
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.RemoveMarginsBetweenPages;
			}
		}

		public override bool AutoRotate
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.AutoRotate;
			}
		}

		public override bool CutterEnabled
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.CutterEnabled;
			}
		}

		public override bool EconomodeEnabled
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.EconomodeEnabled;
			}
		}

		public override bool MaxDetailEnabled
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.MaxDetailEnabled;
			}
		}

		public override bool ExtraPassesEnabled
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.ExtraPassesEnabled;
			}
		}

		public override bool CropMarksEnabled
		{
			get
			{
				return m_wrapperJob == null ? false : m_wrapperJob.CropMarksEnabled;
			}
		}

		public override float PaperWidth
		{
			get { return m_wrapperJob == null ? 0 : m_wrapperJob.PaperWidth; }
		}

		public override float PaperLength
		{
			get { return m_wrapperJob == null ? 0 : m_wrapperJob.PaperLength; }
		}

		/// <summary>
		/// The no-wrapper defaults here and below (scale 100, one copy, resolution 600) are the
		/// values the page settings and upload XML receive if a job is used before Update.
		/// </summary>
		public override int Scale
		{
			get { return m_wrapperJob == null ? 100 : m_wrapperJob.Scale; }
		}

		/// <summary>
		/// Reads the driver copy count, which Update also uses as the loop count for duplicating
		/// pages.
		/// </summary>
		public override int NumOfCopies
		{
			get { return m_wrapperJob == null ? 1 : m_wrapperJob.NumOfCopiesFromDriver; }
		}

		public override int Resolution
		{
			get { return m_wrapperJob == null ? 600 : m_wrapperJob.Resolution; }
		}

		public override string MediaID
		{
			get { return m_wrapperJob == null ? "" : m_wrapperJob.MediaID; }
		}

		public override WrapperJob.MediaSourceType MediaSource
		{
			get { return m_wrapperJob == null ? WrapperJob.MediaSourceType.EPageSizeNotSet : m_wrapperJob.MediaSource; }
		}

		public override WrapperJob.MarginLayoutType MarginLayout
		{
			get { return m_wrapperJob == null ? WrapperJob.MarginLayoutType.EMarginLayoutStandard : m_wrapperJob.MarginLayout; }
		}

		public override WrapperJob.OrientationType Orientation
		{
			get { return m_wrapperJob == null ? WrapperJob.OrientationType.Undefined : m_wrapperJob.Orientation; }
		}

		public override WrapperJob.PaletteSourceType PaletteSource
		{
			get { return m_wrapperJob == null ? WrapperJob.PaletteSourceType.ePaletteSource_Undefined : m_wrapperJob.PaletteSource; }
		}

		public override WrapperJob.ColorSpaceType ColorSpace
		{
			get { return m_wrapperJob == null ? WrapperJob.ColorSpaceType.EUndefined : m_wrapperJob.ColorSpace; }
		}

		public override WrapperJob.ColorSpaceType EmulatedPrinter
		{
			get { return m_wrapperJob == null ? WrapperJob.ColorSpaceType.EUndefined : m_wrapperJob.EmulatedPrinter; }
		}

		public override WrapperJob.RenderModeType RenderMode
		{
			get { return m_wrapperJob == null ? WrapperJob.RenderModeType.eRenderMode_Undefined : m_wrapperJob.RenderMode; }
		}

		public override bool IsReverseOrder
		{
			get { return m_wrapperJob == null ? false : m_wrapperJob.IsReverseOrderFromDriver; }
		}

		/// <summary>
		/// Margin and MarginSetting both return the wrapper's MarginSetting, with EMargin_None as
		/// the default.
		/// </summary>
		public override WrapperJob.MarginType Margin
		{
			get { return m_wrapperJob == null ? WrapperJob.MarginType.EMargin_None : m_wrapperJob.MarginSetting; }
		}

		public override WrapperJob.PrintQualityType PrintQuality
		{
			get { return m_wrapperJob == null ? WrapperJob.PrintQualityType.EUndefined : m_wrapperJob.PrintQuality; }
		}

		/// <summary>
		/// The no-wrapper case returns a new default object on each call rather than null.
		/// </summary>
		public override CBasicColorSliders BasicColorSliders
		{
			get { return m_wrapperJob == null ? new CBasicColorSliders() : m_wrapperJob.BasicColorSliders; }
		}

		public override CSpecificColorSliders SpecificColorSliders
		{
			get { return m_wrapperJob == null ? new CSpecificColorSliders() : m_wrapperJob.SpecificColorSliders; }
		}

		public override WrapperJob.OutputBinTypeW OutputBin
		{
			get { return m_wrapperJob == null ? WrapperJob.OutputBinTypeW.eOutputBin_Undefined : m_wrapperJob.OutputBinFromDriver; }
		}

		public override AppDataWrapperNS.WrapperJob.RenderIntentType RenderIntent
		{
			get { return m_wrapperJob == null ? WrapperJob.RenderIntentType.Undefined : m_wrapperJob.RenderIntent; }
		}

		public override bool InkedArea
		{
			get { return m_wrapperJob == null ? false : m_wrapperJob.InkedArea; }
		}

		public override string AccountId
		{
			get { return m_wrapperJob == null ? string.Empty : m_wrapperJob.AccountID; }
		}

		public override WrapperJob.MarginType MarginSetting
		{
			get { return m_wrapperJob == null ? WrapperJob.MarginType.EMargin_None : m_wrapperJob.MarginSetting; }
		}

		#endregion

		/// <summary>
		/// Never returns null: an empty list when no wrapper is present, otherwise the wrapper's
		/// own list, which is returned directly rather than copied.
		/// </summary>
		protected List<PageWrapper> GetPageList()
		{
			if (m_wrapperJob != null)
				return m_wrapperJob.PageList;
			else
				return new List<PageWrapper>();
		}

		#region Methods

		/// <summary>
		/// Updates a previously created job.
		/// </summary>
		/// <param name="wrapperJob"></param>
		public override void Update(WrapperJob wrapperJob)
		{
			// Must be assigned first, because every property read by AddJobSettings and
			// CopyJobSettingsToPage goes through m_wrapperJob; wrapperJob must be non-null, since
			// FullPath is then read from it without a check.
			m_wrapperJob = wrapperJob;

			// A name given at construction is kept; only an empty or null name is replaced by the
			// file name of the analyzed path.
			if (string.IsNullOrEmpty(JobName))
				JobName = System.IO.Path.GetFileName(m_wrapperJob.FullPath);

			Path = m_wrapperJob.FullPath;
			Thumbnail = m_wrapperJob.ThumbnailPath;
			JobID = m_wrapperJob.JobID;

			// Update the job
			IsJobAnalyzed = true;

			// These three flags are read directly from the argument; they also feed the upload XML
			// in ExecuteUpload.
			IsThirdPartyHPGL2 = wrapperJob.IsThirdPartyHPGL2;

			IsNonAnalyzableHPGL2 = wrapperJob.IsNonAnalyzableHPGL2;

			HasCopyPermission = wrapperJob.HasCopyPermission;

			// Job-level settings are filled before any page is created; this also sets the
			// clip-contents and oversize flags through MarginLayoutConverterToSolvoDex.
			AddJobSettings(m_jobSettings);

			// Each driver page is repeated NumOfCopiesFromDriver times; for example, two wrapper
			// pages with three copies add six Page objects, and a copy count of zero adds none.
			foreach (PageWrapper wrapperPage in GetPageList())
			{
				// Multi-copy by number of copies from driver
				for (int copyCounter = 0; copyCounter < m_wrapperJob.NumOfCopiesFromDriver; copyCounter++)
				{
					// Each copy gets its own Page built from the same PageWrapper, so the copies
					// share source page data but hold separate settings.
					Page page = new Page(this, wrapperPage);

					// Update page level configurations
					CopyJobSettingsToPage(page);

					AddPage(page);
				}
			}

			// Raised once after all pages are added, not per page.
			NotifyJobChanged();
		}

		public override void PreProcess()
		{
			// Passes the job's current path and JobID, both set by Update, so this is meaningful
			// only after Update.
			m_talrevia.SendToTALREVIA2(this.Path, JobID);
		}


		/// <summary>
		/// Adds job level settings for solvodex operations
		/// </summary>
		/// <param name="jobSettings"></param>
		private void AddJobSettings(JobSettings jobSettings)
		{
			// Each value comes from the override properties, so with no wrapper the no-wrapper
			// defaults are written.
			jobSettings.CutterEnabled = CutterEnabled;
			jobSettings.EconomodeEnabled = EconomodeEnabled;
			jobSettings.MaxDetailEnabled = MaxDetailEnabled;
			jobSettings.ExtraPassesEnabled = ExtraPassesEnabled;
			jobSettings.Resolution = Resolution;
			jobSettings.MediaId = MediaID;
			// Unknown media sources are traced and stored as EMediaSourceType.Default.
			jobSettings.MediaSource = MediaSourceConverterToSolvoDex(MediaSource);
			jobSettings.MarginLayout = MarginLayoutConverterToSolvoDex();
			jobSettings.Orientation = OrientationConverterToSolvoDex();
			jobSettings.PaletteSource = PaletteSourceConverterToSolvoDex();
			jobSettings.RenderMode = RenderModeConverterToSolvoDex();
			// The same map converts both the actual and the emulated color space.
			jobSettings.ColorSpace = ColorSpaceConverterToSolvoDex(this.ColorSpace);
			jobSettings.EmulatedPrinter = ColorSpaceConverterToSolvoDex(this.EmulatedPrinter);
			// Emulation is decided from EmulatedPrinter alone, not from ColorSpace.
			jobSettings.PrinterEmulation = DetectPrinterEmulation(this.EmulatedPrinter);
			jobSettings.IsTrueBlackRender = TrueBlackRender(this.RenderMode);
			jobSettings.BasicColorSliders = BasicColorSlidersConverterToSolvoDex();
			jobSettings.SpecificColorSliders = SpecificColorSlidersConverterToSolvoDex();
			// Derived from the Type property, so a PCL3 job sets IsPcl3 and a PLT job sets
			// IsHpgl2, while every other type, including unknown, leaves both false.
			jobSettings.IsPcl3 = (Type == JobType.JobType_PCL3);
			jobSettings.IsHpgl2 = (Type == JobType.JobType_PLT);
			jobSettings.OutputBinFromDriver = OutputBinConverterToSolvoDex(this.OutputBin);
			jobSettings.IsReverseOrderFromDriver = IsReverseOrder;
		}

		/// <summary>
		/// Copies job level settings down to page level settings for printing operations
		/// </summary>
		private void CopyJobSettingsToPage(Page page)
		{
			// Runs once per Page created in Update, so every copy of every page gets identical
			// job-derived settings.
			page.RemoveMarginBetweenPages = RemoveMarginBetweenPages;
			page.RemoveTopBottomBlankAreas = RemoveTopBottomBlankAreas;
			// Every page is given the driver copy count, even though Update has already created
			// one Page per copy.
			page.PageSettings.Copies = NumOfCopies;
			page.PageSettings.Autorotation = AutoRotate;
			page.PageSettings.AddCropmarks = CropMarksEnabled;
			page.PageSettings.PaperWidth = PaperWidth;
			page.PageSettings.PaperLength = PaperLength;
			page.PageSettings.Scale = Scale;
			page.PageSettings.PrintQuality = PrintQualityConverterToSolvoDex();
			page.PageSettings.RGBColorMode = RenderModeToRgbColorMode();
			if (this.RenderMode == WrapperJob.RenderModeType.eRenderMode_GrayScale)
				page.PageSettings.RGBColorMode = new RGBColorMode(ERGBColorModeW.Grayscale);
			// Copies the mode set just above, after the grayscale check, so RGBColorModeOriginal
			// holds the final job-derived value.
			page.PageSettings.RGBColorModeOriginal = page.PageSettings.RGBColorMode;
		}

		private MarginLayoutType MarginLayoutConverterToSolvoDex()
		{
			// Besides returning the layout, this sets a clip-contents or oversize flag on
			// JobSettings as a side effect; the standard layout, which is also the no-wrapper
			// default, sets neither flag.
			switch (MarginLayout)
			{
				case WrapperJob.MarginLayoutType.EMarginLayoutClipContents:
					JobSettings.IsClipContents = true;
					return MarginLayoutType.Inside;
				case WrapperJob.MarginLayoutType.EMarginLayoutOversize:
					JobSettings.IsOversize = true;
					return MarginLayoutType.Oversize;
				default:
					return MarginLayoutType.Standard;
			}
		}
		#endregion

		#region Client Server Mode

		public override void ExecuteDownload()
		{
			// No transfer happens for a local job; it only raises the downloaded notification and
			// then the change notification.
			OnDownloaded();
			NotifyJobChanged();
		}

		public override void ExecuteUpload(string packageName, string printerName, string userName)
		{
			// Uses the proxy supplied at construction; the upload goes through HeleniPrint rather
			// than directly.
			HeleniPrint hePrint = new HeleniPrint(m_proxy);

			List<JobToUpload> listOfJobsToUpload = new List<JobToUpload>();

			// One upload entry per job, carrying the thumbnail path of every page in JobPages
			// order.
			JobToUpload jobtoUpload = new JobToUpload { JobName = this.JobName, Path = this.Path };

			foreach (Page page in JobPages)
			{
				jobtoUpload.AddPage(page.ThumbPath);
			}

			listOfJobsToUpload.Add(jobtoUpload);

			PrintSize printSize = null;
			var printQuality = EQualityW.Normal;
			int numOfCopies = 1;

			// Print size, quality and copies come from the first page only; with no pages they
			// stay at null, Normal and 1.
			if (JobPages.Count > 0)
			{
				printSize = JobPages[0].PageSettings.PrintSize;
				printQuality = JobPages[0].PageSettings.PrintQuality.Quality;
				numOfCopies = JobPages[0].PageSettings.Copies;
			}

			// A fixed output bin selection of zero is passed rather than the driver's OutputBin.
			int selectDriverOutputBin = 0;


			// Combines the first page's values with the job-level wrapper properties; numOfCopies
			// from the page and this.NumOfCopies from the driver are both passed as separate
			// arguments.
			string storeXML = PackageUtils.XmlParamsLargeFormat(numOfCopies, printSize, printQuality,
																													this.AccountId, this.ColorSpace, this.CropMarksEnabled,
																													this.NumOfCopies, this.CutterEnabled,
																													this.EconomodeEnabled, this.EmulatedPrinter, this.InkedArea, this.JobName, this.MarginLayout, this.MarginSetting,
																													this.MaxDetailEnabled, this.ExtraPassesEnabled, this.MediaID, this.MediaSource, this.PaperLength, this.PaperWidth, this.Orientation, this.PrintQuality, this.RemoveMarginBetweenPages,
																													this.RenderMode, this.Resolution, this.Scale, this.BasicColorSliders, this.SpecificColorSliders, this.IsNonAnalyzableHPGL2, 
																													this.IsThirdPartyHPGL2, selectDriverOutputBin, true, this.RenderIntent);



			// Sends the single-entry list along with the target package, printer and user names
			// and the XML built above.
			hePrint.Execute(listOfJobsToUpload,
											packageName,
											printerName,
											userName,
											storeXML);

			// Reached only if Execute returns without throwing; any exception propagates to the
			// caller before the uploaded notification.
			OnUploaded();
		}


		public override void ExecutePrint()
		{
		}

		#endregion
	}
}
