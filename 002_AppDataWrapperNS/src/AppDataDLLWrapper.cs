/*
 * Defines plain data holders for sizes, margins, crop boxes, colour sliders and paper or media
 * sources, plus CWrapperJob, which wraps a native engine job pointer. Most CWrapperJob properties
 * read the native job on every access by string key through getInt, getBool, getString or
 * getFloat, and cast ints to the wrapper's enum types. Only the account ID, wanted size and the
 * two UI-side values are stored in managed fields. The constructor builds one PageWrapper per page
 * the job reports and seeds the UI reverse-order and output-bin values from the driver's. Disposal
 * by either path disposes each page wrapper and empties the list before the base class disposes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using INT8 = System.Int64;
using UINT8 = System.UInt64;
using INT4 = System.Int32;
using UINT4 = System.UInt32;
using INT2 = System.Int16;
using UINT2 = System.UInt16;
using INT1 = System.SByte;
using UINT1 = System.Byte;
using BOOL = System.Boolean;


namespace AppDataWrapperNS
{
	/// <summary>
	/// Holds a width cx and a height cy as doubles, with no unit fixed by the type itself.
	/// </summary>
	public class CSize
	{
		public double cx;
		public double cy;
	}

	public class CMargins
	{
		public double cTop;
		public double cLeft;
		public double cRight;
		public double cBottom;
	}

	/// <summary>
	/// Holds the four edges of a crop box as doubles, with no unit fixed by the type.
	/// </summary>
	public class PageCropBox
	{
		public double top;
		public double bottom;
		public double left;
		public double right;
	}

	/// <summary>
	/// Filled by CWrapperJob.BasicColorSliders with one brightness int per ink, each read from its
	/// own job key.
	/// </summary>
	public class CBasicColorSliders
	{
		public INT4 cCyanBrightness;
		public INT4 cMagentaBrightness;
		public INT4 cYellowBrightness;
		public INT4 cBlackBrightness;
	}

	/// <summary>
	/// Filled by CWrapperJob.SpecificColorSliders; the gray highlight, midtone and shadow controls
	/// each carry a level plus an X and a Y value.
	/// </summary>
	public class CSpecificColorSliders
	{
		public INT4 cRedBrightness;
		public INT4 cGreenBrightness;
		public INT4 cBlueBrightness;
		public INT4 cLightness;
		public INT4 cGrayHighlightLevel;
		public INT4 cGrayHighlightX;
		public INT4 cGrayHighlightY;
		public INT4 cGrayMidToneLevel;
		public INT4 cGrayMidToneX;
		public INT4 cGrayMidToneY;
		public INT4 cGrayShadowLevel;
		public INT4 cGrayShadowX;
		public INT4 cGrayShadowY;
	}

	/// <summary>
	/// Width and height are in the given units, so comparing two sizes needs their units to match
	/// first.
	/// </summary>
	public class WPaperSize
	{
		public WPaperLengthUnits units;
		public double width;
		public double height;
	}

	/// <summary>
	/// Adds no members, so a custom size has the same shape as WPaperSize but is a distinct type
	/// for callers.
	/// </summary>
	public class WCustomSize : WPaperSize
	{
	}

	public class WPaperMargins
	{
		public WPaperLengthUnits units;
		public double left;
		public double top;
		public double right;
		public double bottom;
	}

	/// <summary>
	/// Adds no members to WPaperMargins and has the same units and four edges.
	/// </summary>
	public class WPrinterMargins : WPaperMargins
	{
	}

	/// <summary>
	/// A media source of a printer: its extents and the margins it prints with.
	/// </summary>
	public class WMediaSource
	{
		public string id;
		public bool isRoll;
		public WPaperSize minExtent;
		public WPaperSize maxExtent;
		public long marginIdx;
		public WPaperMargins margins;
	}

	/// <summary>
	/// A paper source of the paper knowledge base; MediaSourceType is "ROLL" or "SHEET".
	/// </summary>
	public class WPaperSource
	{
		public string MediaSourceType;
		public string StandardName;
		public string SizeName;
		public string PaperType;
		public int MediaSourceNumber;
		public bool IsWidthNotSupported;
		public double Width;
		public double Height;
		public WPaperLengthUnits Units;
	}

	/// <summary>
	/// A medium loaded in a printer, as the printer reports it; WidthInch in inches.
	/// </summary>
	public class MediumProperties
	{
		public string PaperType;
		public double WidthInch;
		public int MediaSourceNumber;
		public bool IsLoaded;
		public bool IsReady;
	}

	public unsafe class CWrapperJob : WrapperJob
	{
		unsafe private HPIP.IJob* m_pJob;		// Holds a pointer to IJob
		private List<PageWrapper> m_pageList;	// A list of PageWrapper objects

		private string m_accountID;
		/// <summary>
		/// Starts as a new CSize with cx and cy both 0, so WantedSize is never null unless a caller
		/// sets it to null.
		/// </summary>
		private CSize m_wantedSize = new CSize();
		/// <summary>
		/// This and the output bin below are the UI copies; setting them changes only these fields
		/// and never writes to the native job.
		/// </summary>
		private bool m_isReverseOrderFromUI;
		private OutputBinTypeW m_outputBinFromUI;

		/// <summary>
		/// Wraps a job of the engine with one PageWrapper a page. The UI values start as the
		/// driver's.
		/// </summary>
		public unsafe CWrapperJob(HPIP.IJob* pJob)
		{
			m_pJob = pJob;
			m_pageList = new List<PageWrapper>();
			// Each PageWrapper gets the shared job pointer and its zero-based page index, so a job
			// reporting 3 pages gets wrappers for indices 0, 1 and 2.
			for (uint i = 0; i < (uint)pJob->getPageCount(); i++)
				m_pageList.Add(new PageWrapper(pJob, i));
			// Reads the native job through the driver properties, so pJob must already point to a
			// live job when the constructor runs.
			m_isReverseOrderFromUI = IsReverseOrderFromDriver;
			m_outputBinFromUI = OutputBinFromDriver;
		}

		// IDisposable pattern implementation.
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool p)
		{
			// A true argument is the explicit Dispose path and false the finalizer path; both run
			// the same page cleanup, and the finally blocks make the base Dispose run even if a
			// page's Dispose throws.
			if (p) {
				try {
					Cleanup();					
				} finally {
					base.Dispose(true);
				}
			}

			else {
				try {
					CleanupNative();					
				} finally {
					base.Dispose(false);
				}
			}
		}

		/// <summary>
		/// Only forwards to CleanupNative, so both dispose paths release exactly the same pages.
		/// </summary>
		private void Cleanup()
		{ 
			CleanupNative();				
		}
	
		private void CleanupNative()
		{
			int i = 0;

			// Null entries are skipped; because the list is cleared afterwards, a second Dispose
			// walks an empty list and disposes no page twice.
			for (i = 0; i < m_pageList.Count; i++) { 
				if (m_pageList[i] != null)
					m_pageList[i].Dispose();				
			}

			m_pageList.Clear();
		}

		public override unsafe HPIP.IJob* Job 
		{
			get { return m_pJob; }
		}

		/// <summary>
		/// Returns the live list rather than a copy, so entries a caller adds or removes change
		/// which pages cleanup disposes.
		/// </summary>
		public override List<PageWrapper> PageList
		{
			get { return m_pageList; }
		}

		public override string AccountID
		{
			get { return m_accountID; }
			set { m_accountID = value; }
		}

		public override unsafe string JobTitle
		{
			// Nothing is cached, so each access calls into the native job and reflects its current
			// state.
			get { return m_pJob->getString("title"); }
		}

		public override unsafe int JobID
		{
			get { return m_pJob->getInt("id"); }
		}

		public override unsafe bool IsThirdPartyHPGL2
		{
			get { return m_pJob->getBool("thirdPartyHPGL2"); }
		}

		public override unsafe bool IsNonAnalyzableHPGL2
		{
			get { return m_pJob->getBool("nonAnalyzableHPGL2"); }
		}

		public override unsafe bool HasCopyPermission
		{
			get { return m_pJob->getBool("copyPermission"); }
		}

		public override unsafe bool InkedArea
		{
			get { return m_pJob->getBool("inkedArea"); }
		}

		public override unsafe bool RemoveMarginsBetweenPages
		{
			get { return m_pJob->getBool("removeMarginsBetweenPages"); }
		}

		public override unsafe bool IsReverseOrderFromDriver
		{
			get { return m_pJob->getBool("reverseOrder"); }
		}

		public override unsafe int NumOfCopiesFromDriver
		{
			get { return m_pJob->getInt("copies"); }
		}

		public override unsafe int NumOfCopiesFromUI
		{
			get { return m_pJob->getInt("copies"); }
		}

		public override unsafe bool AutoRotate
		{
			get { return m_pJob->getBool("autoRotate"); }
		}

		public override unsafe bool CutterEnabled
		{
			get { return m_pJob->getBool("cutter"); }
		}

		public override unsafe bool EconomodeEnabled
		{
			get { return m_pJob->getBool("economode"); }
		}

		public override unsafe bool MaxDetailEnabled
		{
			get { return m_pJob->getBool("maxDetail"); }
		}

		public override unsafe bool ExtraPassesEnabled
		{
			get { return m_pJob->getBool("extraPasses"); }
		}

		public override unsafe bool CropMarksEnabled
		{
			get { return m_pJob->getBool("cropMarks"); }
		}

		public override unsafe string ThumbnailPath
		{
			get { return m_pJob->getString("thumbnailPath"); }
		}

		public override unsafe string FullPath
		{
			get { return m_pJob->getString("fullPath"); }
		}

		public override unsafe string JobTempDir
		{
			get { return m_pJob->getString("tempDir"); }
		}

		public override unsafe JobType Type
		{
			// The int is cast to the enum without a range check, so an unknown value gives an
			// undefined enum value rather than an exception.
			get { return (JobType)m_pJob->getInt("type"); }
		}

		public override unsafe MediaSourceType MediaSource
		{
			get { return (MediaSourceType)m_pJob->getInt("mediaSource"); }
		}

		public override unsafe string MediaID
		{
			get { return m_pJob->getString("mediaID"); }
		}

		public override unsafe float PaperWidth
		{
			// The native float is returned as is, with no unit conversion done here.
			get { return m_pJob->getFloat("paperWidth"); }
		}

		public override unsafe float PaperLength
		{
			get { return m_pJob->getFloat("paperLength"); }
		}

		public override unsafe int Scale
		{
			get { return m_pJob->getInt("scale"); }
		}

		public override unsafe int Resolution
		{
			get { return m_pJob->getInt("resolution"); }
		}

		public override unsafe MarginLayoutType MarginLayout
		{
			get { return (MarginLayoutType)m_pJob->getInt("marginLayout"); }
		}

		public override unsafe OrientationType Orientation
		{
			get { return (OrientationType)m_pJob->getInt("orientation"); }
		}

		public override unsafe PaletteSourceType PaletteSource
		{
			get { return (PaletteSourceType)m_pJob->getInt("paletteSource"); }
		}

		public override unsafe OutputBinTypeW OutputBinFromDriver
		{
			get { return (OutputBinTypeW)m_pJob->getInt("outputBin"); }
		}

		public override unsafe ColorSpaceType ColorSpace
		{
			get { return (ColorSpaceType)m_pJob->getInt("colorSpace"); }
		}

		public override unsafe ColorSpaceType EmulatedPrinter
		{
			get { return (ColorSpaceType)m_pJob->getInt("emulatedPrinter"); }
		}

		public override unsafe RenderModeType RenderMode
		{
			get { return (RenderModeType)m_pJob->getInt("renderMode"); }
		}

		public override unsafe MarginType MarginSetting
		{
			get { return (MarginType)m_pJob->getInt("margins"); }
		}

		public override unsafe PrintQualityType PrintQuality
		{
			get { return (PrintQualityType)m_pJob->getInt("printQuality"); }
		}

		public override unsafe RenderIntentType RenderIntent
		{
			get { return (RenderIntentType)m_pJob->getInt("renderIntent"); }
		}

		public override CSize WantedSize
		{
			get { return m_wantedSize; }
			set { m_wantedSize = value; }
		}

		/// <summary>
		/// The setter stores only the managed field; IsReverseOrderFromDriver keeps returning the
		/// job's own value.
		/// </summary>
		public override bool IsReverseOrderFromUI
		{
			get { return m_isReverseOrderFromUI; }
			set { m_isReverseOrderFromUI = value; }
		}

		public override OutputBinTypeW OutputBinFromUI
		{
			get { return m_outputBinFromUI; }
			set { m_outputBinFromUI = value; }
		}

		public override unsafe CBasicColorSliders BasicColorSliders
		{
			get
			{
				// A new object is built on each access, so it is a snapshot, and changing its
				// fields does not change the job.
				CBasicColorSliders sliders = new CBasicColorSliders();
				sliders.cCyanBrightness = m_pJob->getInt("cyanBrightness");
				sliders.cMagentaBrightness = m_pJob->getInt("magentaBrightness");
				sliders.cYellowBrightness = m_pJob->getInt("yellowBrightness");
				sliders.cBlackBrightness = m_pJob->getInt("blackBrightness");
				return sliders;
			}
		}

		public override unsafe CSpecificColorSliders SpecificColorSliders
		{
			get
			{
				// Reads thirteen separate keys into a fresh snapshot, so two reads can differ if
				// the job changes between them.
				CSpecificColorSliders sliders = new CSpecificColorSliders();
				sliders.cRedBrightness = m_pJob->getInt("redBrightness");
				sliders.cGreenBrightness = m_pJob->getInt("greenBrightness");
				sliders.cBlueBrightness = m_pJob->getInt("blueBrightness");
				sliders.cLightness = m_pJob->getInt("lightness");
				sliders.cGrayHighlightLevel = m_pJob->getInt("grayHighlightLevel");
				sliders.cGrayHighlightX = m_pJob->getInt("grayHighlightX");
				sliders.cGrayHighlightY = m_pJob->getInt("grayHighlightY");
				sliders.cGrayMidToneLevel = m_pJob->getInt("grayMidToneLevel");
				sliders.cGrayMidToneX = m_pJob->getInt("grayMidToneX");
				sliders.cGrayMidToneY = m_pJob->getInt("grayMidToneY");
				sliders.cGrayShadowLevel = m_pJob->getInt("grayShadowLevel");
				sliders.cGrayShadowX = m_pJob->getInt("grayShadowX");
				sliders.cGrayShadowY = m_pJob->getInt("grayShadowY");
				return sliders;
			}
		}


	}

}
