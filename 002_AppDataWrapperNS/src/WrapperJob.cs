using System;
using System.Collections.Generic;
using HPIP;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// Abstract view of a print job. Values suffixed FromDriver are read-only, while their FromUI
    /// counterparts (reverse order, output bin) can be set. A UI choice is therefore held
    /// separately from what the driver reported.
    /// </summary>
    public abstract class WrapperJob : IDisposable
    {
        public WrapperJob()
        {
        }

            public abstract string JobTitle
            {
                get;
            }
            public abstract int JobID
            {
                get;
            }
	        public abstract string AccountID
	        {
		        get;
		        set;
            }
            public abstract CSize WantedSize
            {
                get;
                set;
            }

            #region Enum
            /// <summary>
            /// None of these enums assigns explicit values, so each member's number is its position
            /// counted from 0. Inserting, removing or reordering a member shifts every later value,
            /// so keep the declaration order fixed.
            /// </summary>
            public enum MediaSourceType
            {
                MEDIA_SOURCE_NONE,		///<No media source
                MEDIA_SOURCE_DEFAULT,	///<The default media source
                MEDIA_SOURCE_MANUAL_FEED,///<The printer will prompt to insert a piece of media
                /// <summary>
                /// Kept even though it duplicates ROLL1; removing it would renumber ROLL1 through
                /// TRAY.
                /// </summary>
                MEDIA_SOURCE_ROLL,		///<Same as ?MEDIA_SOURCE_ROLL1?-Retained for backwards compatibility with the
                //previous Imaging Pipeline versions that did not support multiple
                //roll media sources
                MEDIA_SOURCE_ROLL1,		///<A roll loaded manually, no cutter, not front-lit.  ?(22_150u)
                MEDIA_SOURCE_ROLL2,		///<A roll loaded manually, no cutter, is front-lit ?(19_42u)
                MEDIA_SOURCE_ROLL3,		///<A roll loaded onto the optional auto-load device ?(26_507u)
                MEDIA_SOURCE_AUTO,		///<The printer will do Roll Auto Selection. ?(22_151)
                MEDIA_SOURCE_TRAY,		///<The printer will print to a cut sheet paper tray ?(26_38)
                // The names the print app (SolvoDex) uses for the members above.
                EPageSizeNotSet = MEDIA_SOURCE_NONE,
                EMediaSourceDefault = MEDIA_SOURCE_DEFAULT,
                EPageSizeManual = MEDIA_SOURCE_MANUAL_FEED,
                EPageSizeNotSupported = MEDIA_SOURCE_ROLL,
                EPageSizeRoll1 = MEDIA_SOURCE_ROLL1,
                EPageSizeRoll2 = MEDIA_SOURCE_ROLL2,
                EPageSizeRoll3 = MEDIA_SOURCE_ROLL3,
                EPageSizeA3 = MEDIA_SOURCE_AUTO,
                EPageSizeTray1 = MEDIA_SOURCE_TRAY,
            };


            /// <summary>
            /// RENDER_MODE_UNDEFINED is 0, so a field of this type that was never assigned reads as
            /// undefined rather than as color.
            /// </summary>
            public enum RenderModeType
            {
                RENDER_MODE_UNDEFINED,		///<Render mode not defined.The default is RENDER_MODE_COLOR.
                RENDER_MODE_COLOR,			///<Render job as a color page.
                RENDER_MODE_GRAYSCALE,		///<Render color pixels as a grayscale.
                RENDER_MODE_TRUEBLACK,		///<Render color pixels as TRUE black (0.0%, 0.0%, 0.0%)[used primarily for exporting through PDF]
                RENDER_MODE_BLACKANDWHITE,	///<Render color pixels as a black and white.
                // The names the print app (SolvoDex) uses for the members above.
                eRenderMode_Undefined = RENDER_MODE_UNDEFINED,
                eRenderMode_Color = RENDER_MODE_COLOR,
                eRenderMode_GrayScale = RENDER_MODE_GRAYSCALE,
                eRenderMode_TrueBlack = RENDER_MODE_TRUEBLACK,
                eRenderMode_BlackAndWhite = RENDER_MODE_BLACKANDWHITE,
            };
            /// <summary>
            /// COLOR_TYPE_UNDEFINED is 0 and so is the value of an unassigned field. The members
            /// marked DEPRECATED stay in place because dropping them would renumber every member
            /// declared after them.
            /// </summary>
            public enum ColorSpaceType
            {
                COLOR_TYPE_UNDEFINED,			///<Color space not defined.The default is COLOR_TYPE_SWOP_COATED.
                COLOR_TYPE_NATIVE,				///<Use the printer's native color space (DeviceRGB)
                COLOR_TYPE_RESTRICTED_NATIVE,	///<Emulate COLOR_TYPE_NATIVE while limiting ink load and black amounts for gray scale images 
                COLOR_TYPE_CALIBRATED,			///<Use the colorimetrically calibrated colorspace of the printer (DeviceRGB, after calibration).
                COLOR_TYPE_SRGB,				///<Emulate a CRT monitor (sRGB wide-gamut-limit RGB device).
                COLOR_TYPE_APPLE_RGB,			///<Emulate a CRT monitor (Apple RGB device).
                COLOR_TYPE_ADOBE_RGB,			///<Emulate a CRT monitor (Adobe RGB device).
                COLOR_TYPE_COLORMATCH_RGB,		///<Emulate a CRT monitor (ColorMatch RGB device).
                COLOR_TYPE_CUSTOM_1,			///<Emulate a custom CMYK space.
                COLOR_TYPE_SWOP_COATED,			///<Emulate a press environment with SWOP Coated paper.
                COLOR_TYPE_TOYO_COATED,			///<Emulate a press environment with TOYO Coated paper.
                COLOR_TYPE_EURO_COATED,			///<Emulate a press environment with EURO Coated paper.
                COLOR_TYPE_DIC_COATED,			///<Emulate a press environment with DIC Coated paper.
                COLOR_TYPE_JMPA,				///<Emulate a press environment with Japanese printing inks.
                COLOR_TYPE_CMYK_PLUS,			///<Select this to get more saturated inks for certain source colorspace regions.
                COLOR_TYPE_USWEB_UNCOATED,		///<Emulate a press environment with US WEB Uncoated paper.
                COLOR_TYPE_USSHEETFED_COATED,	///<Emulate a press environment with US Sheetfed Coated paper.
                COLOR_TYPE_USSHEETFED_UNCOATED,	///<Emulate a press environment with US Sheetfed Uncoated paper.
                COLOR_TYPE_EUROSCALE_UNCOATED,	///<DEPRECATED -- same as COLOR_TYPE_EUROPEISO_COATEDFOGRA27
                COLOR_TYPE_PHOTOSHOP4,			///<DEPRECATED -- same as COLOR_TYPE_ADOBE_RGB
                COLOR_TYPE_PHOTOSHOP5,			///<DEPRECATED -- same as COLOR_TYPE_ADOBE_RGB_ICC
                COLOR_TYPE_JAPANWEB_COATED,		///<Emulate a press environment with Japanese Web Coated paper.
                COLOR_TYPE_JAPAN2001_COATED,	///<Emulate a press environment with Japanese 2001 Coated paper.
                COLOR_TYPE_JAPAN2001_UNCOATED,	///<Emulate a press environment with Japanese 2001 Uncoated paper.
                COLOR_TYPE_GRAY30,      		///<Selects Gray30 custom color emulation, results in a 70% max black.
                COLOR_TYPE_GRAY22,      		///<Selects Gray22 custom color emulation, results in a 78% max black.
                COLOR_TYPE_GRAY18,      		///<Selects Gray18 custom color emulation, results in a 82% max black.
                COLOR_TYPE_HEXACHROME,			///<Emulate HinT High Density Ink (Hexachrome) printing.
                COLOR_TYPE_SRGB_ICC,			///<DEPRECATED -- same as COLOR_TYPE_SRGB
                COLOR_TYPE_ADOBE_RGB_ICC,		///<DEPRECATED -- same as COLOR_TYPE_ADOBE_RGB
                COLOR_TYPE_EUROPEISO_COATEDFOGRA27,///<Emulate a press environment with ECI Euroscale Coated paper.
                COLOR_TYPE_JAPANCOLOR2002_NEWSPAPER,///<Emulate a press environment with Japanese newspaper paper.
                COLOR_TYPE_DJ1055_COATED,		///<Emulate a press environment with 1055CM Coated paper.
                COLOR_TYPE_DJ1055_GLOSSY,		///<Emulate a press environment with 1055CM Glossy paper.
                COLOR_TYPE_DJ5000_COATED,		///<Emulate a press environment with 5000 Coated paper.
                COLOR_TYPE_DJ5000_GLOSSY,		///<Emulate a press environment with 5000 Glossy paper.
                COLOR_TYPE_DJ5500_COATED,		///<Emulate a press environment with DJ5500 Coated paper.
                COLOR_TYPE_DJ5500_GLOSSY,		///<Emulate a press environment with DJ5500 Glossy paper.
                COLOR_TYPE_DJ5500_PHOTOGLOSSY,	///<Emulate a press environment with DJ5500 Photo Glossy paper.
                COLOR_TYPE_PANTONE_COATED,		///<Emulate a press environment with PANTONE GOE Coated paper.
                COLOR_TYPE_DEFAULT,				///<Same as Unknown / Not on list.
                COLOR_TYPE_DJ1055_RGB,			///<Railroad color space to emulate 1055 RGB color behavior.
                COLOR_TYPE_DJ1055_EMU_RGB,		///<Railroad color space to emulate RGB emulation for 1055.
                COLOR_TYPE_DJ800_RGB,			///<Railroad color space to emulate 800 RGB color behavior.
                COLOR_TYPE_DJ800,				///<Railroad color space to emulate 8xx cmyk color emulation.
                COLOR_TYPE_DJ1055,				///<Railroad color space to emulate DJ5000/5500/1055 cmyk color emulation.
                COLOR_TYPE_DJ4500,				///<Railroad color space to emulate DJ4500 cmyk color emulation.
                COLOR_TYPE_DJ5500,				///<Railroad color space to emulate DJ5500 cmyk color emulation.
                COLOR_TYPE_DJ5500UV,			///<Railroad color space to emulate DJ5500UV cmyk color emulation.
                // The names the print app (SolvoDex) uses for the members above.
                EUndefined = COLOR_TYPE_UNDEFINED,
                ENative = COLOR_TYPE_NATIVE,
                ERestrictedNative = COLOR_TYPE_RESTRICTED_NATIVE,
                ECalibrated = COLOR_TYPE_CALIBRATED,
                ESRGB = COLOR_TYPE_SRGB,
                EAppleRGB = COLOR_TYPE_APPLE_RGB,
                EAdobeRGB = COLOR_TYPE_ADOBE_RGB,
                EColormatchRGB = COLOR_TYPE_COLORMATCH_RGB,
                ECustom1 = COLOR_TYPE_CUSTOM_1,
                ESWOP_COATED = COLOR_TYPE_SWOP_COATED,
                EToyoCoated = COLOR_TYPE_TOYO_COATED,
                EEUROSCALE_COATED = COLOR_TYPE_EURO_COATED,
                EDICCoated = COLOR_TYPE_DIC_COATED,
                EJMPA = COLOR_TYPE_JMPA,
                ECmykPlus = COLOR_TYPE_CMYK_PLUS,
                EUSWebUncoated = COLOR_TYPE_USWEB_UNCOATED,
                EUSSheetfedCoated = COLOR_TYPE_USSHEETFED_COATED,
                EUSSheetfedUncoated = COLOR_TYPE_USSHEETFED_UNCOATED,
                EEuropeISOUncoated_ECI = COLOR_TYPE_EUROSCALE_UNCOATED,
                EPHOTOSHOP4 = COLOR_TYPE_PHOTOSHOP4,
                EPhotoshop5 = COLOR_TYPE_PHOTOSHOP5,
                EJapanWebCoated = COLOR_TYPE_JAPANWEB_COATED,
                EJAPAN2001Coated = COLOR_TYPE_JAPAN2001_COATED,
                EJAPAN2001Uncoated = COLOR_TYPE_JAPAN2001_UNCOATED,
                EGRAY30 = COLOR_TYPE_GRAY30,
                EGRAY22 = COLOR_TYPE_GRAY22,
                EGRAY18 = COLOR_TYPE_GRAY18,
                EHEXACHROME = COLOR_TYPE_HEXACHROME,
                ESRGB_ICC = COLOR_TYPE_SRGB_ICC,
                EAdobeRGB_ICC = COLOR_TYPE_ADOBE_RGB_ICC,
                EEuropeISOCoatedFOGRA27 = COLOR_TYPE_EUROPEISO_COATEDFOGRA27,
                EJapanColor2002Newspaper = COLOR_TYPE_JAPANCOLOR2002_NEWSPAPER,
                EDJ1055Coated = COLOR_TYPE_DJ1055_COATED,
                EDJ1055Glossy = COLOR_TYPE_DJ1055_GLOSSY,
                EDJ5000Coated = COLOR_TYPE_DJ5000_COATED,
                EDJ5000Glossy = COLOR_TYPE_DJ5000_GLOSSY,
                EDJ5500Coated = COLOR_TYPE_DJ5500_COATED,
                EDJ5500Glossy = COLOR_TYPE_DJ5500_GLOSSY,
                EDJ5500Photoglossy = COLOR_TYPE_DJ5500_PHOTOGLOSSY,
                EPantoneCoated = COLOR_TYPE_PANTONE_COATED,
                EDJ1055RGB = COLOR_TYPE_DJ1055_RGB,
                EDJ1055EmuRGB = COLOR_TYPE_DJ1055_EMU_RGB,
                EDJ800RGB = COLOR_TYPE_DJ800_RGB,
                EDJ800 = COLOR_TYPE_DJ800,
                EDJ1055 = COLOR_TYPE_DJ1055,
                EDJ4500 = COLOR_TYPE_DJ4500,
                EDJ5500 = COLOR_TYPE_DJ5500,
                EDJ5500UV = COLOR_TYPE_DJ5500UV,
            };

            /// <summary>
            /// PALETTE_UNDEFINED is the zero value and therefore the default.
            /// </summary>
            public enum PaletteSourceType
            {
                PALETTE_UNDEFINED,
                PALETTE_SOFTWARE,
                PALETTE_DEVICE,
                PALETTE_DEV_A,
                PALETTE_DEV_B,
                PALETTE_FACTORY,
                // The names the print app (SolvoDex) uses for the members above.
                ePaletteSource_Undefined = PALETTE_UNDEFINED,
                ePaletteSource_Software = PALETTE_SOFTWARE,
                ePaletteSource_Device = PALETTE_DEVICE,
                ePaletteSource_DevA = PALETTE_DEV_A,
                ePaletteSource_DevB = PALETTE_DEV_B,
                ePaletteSource_Factory = PALETTE_FACTORY,
            };
            /// <summary>
            /// MARGIN_LAYOUT_STANDARD is 0, so standard is the default layout.
            /// </summary>
            public enum MarginLayoutType
            {
                MARGIN_LAYOUT_STANDARD,
                MARGIN_LAYOUT_OVERSIZE,
                MARGIN_LAYOUT_CLIP_INSIDE,
                // The names the print app (SolvoDex) uses for the members above.
                EMarginLayoutStandard = MARGIN_LAYOUT_STANDARD,
                EMarginLayoutOversize = MARGIN_LAYOUT_OVERSIZE,
                EMarginLayoutClipContents = MARGIN_LAYOUT_CLIP_INSIDE,
            };

            /// <summary>
            /// ORIENT_UNDEFINED is 0; landscape and portrait must be chosen explicitly.
            /// </summary>
            public enum OrientationType
            {
                ORIENT_UNDEFINED,
                ORIENT_LANDSCAPE,
                ORIENT_PORTRAIT,
                // The names the print app (SolvoDex) uses for the members above.
                Undefined = ORIENT_UNDEFINED,
                Landscape = ORIENT_LANDSCAPE,
                Portrait = ORIENT_PORTRAIT,
            };

            /// <summary>
            /// OUTPUT_BIN_UNKNOWN is the zero value and so the value of an unset bin.
            /// </summary>
            public enum OutputBinTypeW
            {
                OUTPUT_BIN_UNKNOWN,
                OUTPUT_BIN_STACKER,
                OUTPUT_BIN_BASKET,
                OUTPUT_BIN_FOLDER,
                // The names the print app (SolvoDex) uses for the members above.
                eOutputBin_Undefined = OUTPUT_BIN_UNKNOWN,
                eOutputBin_Stacker = OUTPUT_BIN_STACKER,
                eOutputBin_Basket = OUTPUT_BIN_BASKET,
            };

            /// <summary>
            /// JobType_NOTSUPPORTED is 0 and therefore the default. JobType_UNKNOWN is a separate
            /// member at the end, so the two are different values.
            /// </summary>
            public enum JobType
            {
                JobType_NOTSUPPORTED,
                JobType_PLT,		/* HP-GL, HP-GL/2, HP RTL */
                JobType_PPT,		/* Simple text */
                JobType_PDF,		/* Adobe PDF */
                JobType_YELLOW,	/* YELLOW and variants */
                JobType_DWF,		/* Autodesk DWF/DWFx */
                JobType_TIFF,		/* (Group IV) TrueVision TIFF and Baseline TIFF (little + big endian) */
                JobType_JPG,		/* JPEG images (YCC, non-XYB) */
                JobType_PCL3,		/* PCL3-GUI XL */
                JobType_UNKNOWN,
                // The names the print app (SolvoDex) uses for the members above.
                Client_Job_Type_NOTSUPPORTED = JobType_NOTSUPPORTED,
                Client_Job_Type_PLT = JobType_PLT,
                Client_Job_Type_PPT = JobType_PPT,
                Client_Job_Type_PDF = JobType_PDF,
                Client_Job_Type_YELLOW = JobType_YELLOW,
                Client_Job_Type_DWF = JobType_DWF,
                Client_Job_Type_TIFF = JobType_TIFF,
                Client_Job_Type_JPG = JobType_JPG,
                Client_Job_Type_PCL3 = JobType_PCL3,
                Client_Job_Type_UNKNOWN = JobType_UNKNOWN,
            };

            /// <summary>
            /// PQ_MARVELOUS and PQ_BEST are distinct numbers even though they are documented as
            /// equal. A check for best quality has to accept both.
            /// </summary>
            public enum PrintQualityType
            {
                PQ_UNDEFINED,	///<The undefined state of EPQ.
                PQ_AUTOSELECT,	///<Automatically select the best possible quality.
                PQ_FAST,		///<Request fast (but low) quality.
                PQ_NORMAL,	///<Request normal quality.
                PQ_BEST,		///<Request the best printer mode for the quality of the media
                PQ_MARVELOUS,	///<Same as PQ_BEST.
                // The names the print app (SolvoDex) uses for the members above.
                EUndefined = PQ_UNDEFINED,
                EHigh = PQ_FAST,		///<High speed: the fastest mode
                EMedium = PQ_NORMAL,
                EBetter = PQ_BEST,
                EBest = PQ_MARVELOUS,
            };

            /// <summary>
            /// RENDER_INTENT_UNDEFINED is 0, so an unset intent reads as undefined rather than
            /// perceptual.
            /// </summary>
            public enum RenderIntentType
            {
                RENDER_INTENT_UNDEFINED,			///<Render intent not defined.The default quality is RENDER_INTENT_PERCEPTUAL.
                RENDER_INTENT_PERCEPTUAL,			///<Uses the perceptual rendering intent for the images with unchanged colors .Photographic images will show contrast enhancement to make these images look better.This is the default action of the Imaging Pipeline.
                RENDER_INTENT_RELATIVE_COLORIMETRIC,///<A color space conversion method that matches in-gamut colors and uses either closest in-gamut color or colors tolerance.The RENDER_INTENT_RELATIVE_COLORIMETRICcan be modified by one of these job options: EBorderlessMethodW,ECropToMediaW,EUseBPC
                RENDER_INTENT_SATURATION,			///<"Use this when a first priority is to make attractive colors. This will enhance the saturation and make colors more vivid. This should be used for business graphics.
                RENDER_INTENT_ABSOLUTE_COLORIMETRIC,///<This color space conversion method sets the color of an out-of-gamut color to a constant value, which is the closest color. This rendering intent is almost never used.
                // The names the print app (SolvoDex) uses for the members above.
                Undefined = RENDER_INTENT_UNDEFINED,

            };
            /// <summary>
            /// MARGINS_NORMAL, MARGINS_EXTENDED and MARGINS_SMALLER stay declared so that
            /// MARGINS_NO_MARGINS and MARGINS_CROPMARKS keep their numbers, 4 and 5.
            /// </summary>
            public enum MarginType
            {
                /// <summary>
                /// Means standard margins.
                /// </summary>
                MARGINS_UNDEFINED,
                /// <summary>
                /// No use any longer "Means standard margins. Note(d) is nessesary."
                /// </summary>
                MARGINS_NORMAL,			
                /// <summary>
                /// No use any longer "Means Half of normal margins."
                /// </summary>
                MARGINS_EXTENDED,
                /// <summary>
                /// No use any longer "Means Not printing in margin areas, only printed area will be printed."
                /// </summary>
                MARGINS_SMALLER,		
                /// <summary>
                /// used for supporting BorderLess
                /// </summary>
                MARGINS_NO_MARGINS,
                /// <summary>
                /// Means Standard margins and cutmarks. Note(d) is nessesary.
                /// </summary>
                MARGINS_CROPMARKS,
                // The names the print app (SolvoDex) uses for the members above.
                EMargin_None = MARGINS_UNDEFINED,
            };

            #endregion enum

            #region private member
            public abstract bool IsThirdPartyHPGL2
            {
                get;
            }
            public abstract bool IsNonAnalyzableHPGL2
            {
                get;
            }
            public abstract bool HasCopyPermission
            {
                get;
            }
            public abstract bool InkedArea
            {
                get;
            }
            public abstract bool RemoveMarginsBetweenPages
            {
                get;
            }
            public abstract bool IsReverseOrderFromDriver
            {
                get;
            }
            public abstract bool IsReverseOrderFromUI
            {
                get;
                set;
            }
            /// <summary>
            /// Both driver and UI copy counts are exposed; this type does not decide which one
            /// wins.
            /// </summary>
            public abstract int NumOfCopiesFromDriver
            {
                get;
            }
            public abstract int NumOfCopiesFromUI
            {
                get;
            }
            public abstract bool AutoRotate
            {
                get;
            }
            public abstract bool CutterEnabled
            {
                get;
            }
            public abstract bool EconomodeEnabled
            {
                get;
            }
            public abstract bool MaxDetailEnabled
            {
                get;
            }
            public abstract bool ExtraPassesEnabled
            {
                get;
            }
            public abstract bool CropMarksEnabled
            {
                get;
            }

            public abstract string ThumbnailPath
            {
                get;
            }
            public abstract string FullPath
            {
                get;
            }
            public abstract string JobTempDir
            {
                get;
            }
            /// <summary>
            /// The base returns null. Only a derived class that overrides this exposes a native
            /// job, so callers must handle a null pointer.
            /// </summary>
            public unsafe virtual IJob* Job
            {
                get
                {
                    return null;
                }
            }
            public abstract List<PageWrapper> PageList
            {
                get;
            }
            public abstract JobType Type
            {
                get;
            }
            public abstract MediaSourceType MediaSource
            {
                get;
            }
            public abstract string MediaID
            {
                get;
            }
            public abstract float PaperWidth
            {
                get;
            }
            public abstract float PaperLength
            {
                get;
            }
            public abstract int Scale
            {
                get;
            }
            public abstract int Resolution
            {
                get;
            }
            public abstract CBasicColorSliders BasicColorSliders
            {
                get;
            }
            public abstract CSpecificColorSliders SpecificColorSliders
            {
                get;
            }
            public abstract WrapperJob.MarginLayoutType MarginLayout
            {
                get;
            }
            public abstract WrapperJob.OrientationType Orientation
            {
                get;
            }

            public abstract WrapperJob.PaletteSourceType PaletteSource
            {
                get;
            }
            public abstract OutputBinTypeW OutputBinFromDriver
            {
                get;
            }
            public abstract OutputBinTypeW OutputBinFromUI
            {
                get;
                set;
            }
            #endregion member
            public abstract ColorSpaceType ColorSpace
            {
                get;
            }

            public abstract ColorSpaceType EmulatedPrinter
            {
                get;
            }

            public abstract WrapperJob.RenderModeType RenderMode
            {
                get;
            }
            public abstract MarginType MarginSetting
            {
                get;
            }

            public abstract PrintQualityType PrintQuality
            {
                get;
            }
            
            
            public abstract RenderIntentType RenderIntent
            {
                get;
            }

            #region Dispose
            /// <summary>
            /// Empty here, so a derived job that holds resources must override this to release
            /// them.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
            {
            }

            public void Dispose()
            {
                // Call our helper method.
                // Specifying true as an argument indicates that
                // it is being called from user code and the
                // managed and unmanaged resources can be disposed.

                Dispose(true);
                // With the Dispose method, there is no reason for
                // the garbage collector to call Finalize.

                GC.SuppressFinalize(this);
            }
            #endregion Dispose
    };
}
