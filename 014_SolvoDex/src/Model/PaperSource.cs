using System;
using System.Linq;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
	/// <summary>
	///     This class encapsulates a PaperSource which are sheet and roll of various width.
	///     This class provides Inch and Milimeter dimension.
	///     Because the driver returns the left, top, right, bottom margins of a paper source in various units (Centimeter or Inch),
	///     this class does not define these margins and let the caller of the class handles the margin in its own way.
	///     This class also defines a standard name : CustomRoll, or a well defined name such as "A3" which corresponds to the sizename of IL.
	///     There is also a specific PaperSource which can be built from the class defining this "special" paper source.
	/// </summary>
	public class PaperSource
	{
		/// <summary>
		/// Readonly references, yet the Width and Height setters change these objects in place.
		/// </summary>
		private readonly Magnitude m_rollWidth = new Magnitude();
		private readonly Magnitude m_rollHeight = new Magnitude();

		public EMediaSourceType MediaSourceType { get; set; }

		/// <summary>
		///     The name of the paper size in the standard, such as A3 or Letter.
		///     Science we have a Custom papersource, it is better to have a separate standardname and sizename,
		///     so that we can store the sizename as Custom3x5 while the standardname would be Custom.
		///     When we build a printerpolicypaperSource, the standardname would be empty.
		/// </summary>
		public string StandardName { get; private set; }

		/// <summary>
		///     The stringname of the paper size, such as Ledger or Letter-R, or Custom6x12
		/// </summary>
		public string SizeName { get; set; }

		public string PaperType { get; set; }

		/// <summary>
		///     MediaSourceNumber:
		///     -1 : unspecified and applies to UsePrinterPolicy.<br />
		///     0 : applies to RollBidi. Always a special PaperSource. <br />
		///     RollBidi is a special type. When you build a printerproperty, the newly
		///     built active roll must be of RollBidi type.
		///     1-3: applies to Default RollBidi loaded paper: 1, 2 or 3 not loaded<br />
		///     1-8: applies to Manual Rollfeeder paper. <br />
		///     Because the knowledgebase contains a definition of the roll (with mediatype 1) that has
		///     to be stored properly, we need to store the roll type in addition to the mediasource number.
		///     When globally parsing a printer properties, we will encounter RollBidi and Roll.
		/// </summary>
		public int MediaSourceNumber { get; set; }

		/// <summary>
		///     A true value indicates that the paper source is loaded, which means the loadedpaper is other than NONE.
		///     This is used for bidi roll printers.
		/// </summary>
		public bool Loaded { get; private set; }

		/// <summary>
		///     A true value indicates that the print status is Ready, which means the PaperOut and DoorOpen are both false.
		/// </summary>
		public bool Ready { get; private set; }

		public double WidthMM
		{
			get { return m_rollWidth.MM; }
			private set { m_rollWidth.MM = value; }
		}

		public double HeightMM
		{
			get { return m_rollHeight.MM; }
			private set { m_rollHeight.MM = value; }
		}

		public double WidthInch
		{
			get { return m_rollWidth.Inch; }
			private set { m_rollWidth.Inch = value; }
		}

		public double HeightInch
		{
			get { return m_rollHeight.Inch; }
			private set { m_rollHeight.Inch = value; }
		}

		/// <summary>
		///     A true value indicates that when the knowledgbase does not have a paper with this width,
		///     the custom paper might be shown as supported/not supported, because we haden't been able
		///     to create a size in the knowledgebase.
		/// </summary>
		public bool IsWidthNotSupported { get; private set; }

		/// <summary>
		///     Create a static PaperSource for Special roll Printersupply
		///     This should not be used for anything else that than printer suplies
		///     -1 as media source number, no standard name, no sizename, no unit, rollwidth and rollheight is 0.
		/// </summary>
		/// <param name="mediaSourceType"></param>
		/// <returns></returns>
		public static PaperSource MakeSpecialRoll(EMediaSourceType mediaSourceType, bool isWidthNotSupported)
		{
			// Uses media source number -1, empty names and paper type, and zero width and height.
			return new PaperSource(mediaSourceType, isWidthNotSupported);
		}

		private PaperSource(EMediaSourceType mediaSourceType, bool isWidthNotSupported)
			: this(mediaSourceType, "", "", "", Unit.Standard.MM, 0, 0, -1, isWidthNotSupported)
		{
		}

		/// <summary>
		///     This method builds a printerpolicy PaperSource.
		///     Standard name is set to empty, rollheight to 1000, mediasource number is -1.
		/// </summary>
		/// <param name="rollWidth">the rollwidth</param>
		/// <param name="sizeName">the sizename</param>
		/// <param name="unit">the units used to define the rollwidth</param>
		/// <returns></returns>
		public static PaperSource MakePrinterPolicyRoll(string sizeName, Unit.Standard unit, double rollWidth)
		{
			// The height is fixed at 1000 in the given unit, and the standard name is empty.
			return new PaperSource(EMediaSourceType.UsePrinterPolicy, sizeName, unit, rollWidth, false);
		}

		private PaperSource(EMediaSourceType mediaSourceType, string sizeName, Unit.Standard unit, double rollWidth,
			bool isWidthNotSupported) :
				this(mediaSourceType, "", sizeName, "", unit, rollWidth, 1000, -1, isWidthNotSupported)
		{
		}

		public static PaperSource MakeRoll(EMediaSourceType mediaSourceType, string standardName, string sizeName, Unit.Standard unit,
			double rollWidth)
		{
			// Height and media source number are both 0, and the paper type is empty.
			return new PaperSource(mediaSourceType, standardName, sizeName, unit, rollWidth);
		}

		private PaperSource(EMediaSourceType mediaSourceType, string standardName, string sizeName, Unit.Standard unit,
			double rollWidth) :
				this(mediaSourceType, standardName, sizeName, "", unit, rollWidth, 0, 0, false)
		{
		}

		/// <summary>
		///     Create a static PaperSource
		/// </summary>
		/// <param name="sizeName"></param>
		/// <param name="unit"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public static PaperSource MakeSheetSource(string sizeName, Unit.Standard unit, double width, double height)
		{
			// The sheet always gets the standard name "Custom" and media source number 3, whatever
			// size it has.
			return new PaperSource(EMediaSourceType.Sheet, "Custom", sizeName, "", unit, width, height, false);
		}

		private PaperSource(EMediaSourceType mediaSourceType, string standardName, string sizeName, string paperType,
			Unit.Standard unit, double rollWidth, double rollHeight, bool isWidthNotSupported) :
				this(
					mediaSourceType, standardName, sizeName, paperType, unit, rollWidth, rollHeight, 3, isWidthNotSupported)
		{
		}

		/// <summary>
		///     Create a bidi roll PaperSource with the given mediasourcenumber
		/// </summary>
		/// <param name="paperType">type of paper selected</param>
		/// <param name="unit">unit (metric, inch)</param>
		/// <param name="rollWidth">the width of the roll</param>
		/// <param name="mediaSourceNumber">number that identifies the mediaSource  For more information see enum printer.h</param>
		/// <param name="isLoaded">loaded: true/false</param>
		/// <param name="isReady">ready: true/false</param>
		/// <returns></returns>
		public static PaperSource MakeBidiRoll(string paperType, Unit.Standard unit, double rollWidth, int mediaSourceNumber, bool isLoaded,
			bool isReady)
		{
			return new PaperSource(EMediaSourceType.Roll, paperType, unit, rollWidth, mediaSourceNumber, isLoaded, isReady);
		}

		/// <summary>
		/// Height is set only when a standard roll matches; otherwise it keeps the zero of a new
		/// Magnitude.
		/// </summary>
		private PaperSource(EMediaSourceType mediaSourceType, string paperType, Unit.Standard unit, double rollWidth, int mediaSourceNumber,
			bool isLoaded, bool isReady)
		{
			//A bidi paper initialization must have a permitted mediasource number (1-3).
			//Even if the standardname is empty, the papersource could also be created from the knowledgebase
			//which has this mediasourcenumber, if the corresponding roll width is supported

			MediaSourceType = mediaSourceType;
			PaperType = paperType;
			MediaSourceNumber = mediaSourceNumber;
			Loaded = isLoaded;
			Ready = isReady;

			// The match is made in inches whatever unit the width came in, e.g. 610 mm becomes
			// about 24.02 inch.
			var matchingStandardRoll = FindClosestMatchingStandardRoll(Unit.Convert(rollWidth, unit, Unit.Standard.INCH));

			if (matchingStandardRoll != null)
			{
				// The standard roll's own sizes replace the given width, so a 23.9 inch roll is
				// stored as the 24 inch standard.
				StandardName = matchingStandardRoll.StandardName;
				SizeName = matchingStandardRoll.SizeName;
				WidthInch = matchingStandardRoll.WidthInch;
				// WidthMM is set after WidthInch, and both setters write the same Magnitude, so
				// the two values stay as the standard roll defines them.
				WidthMM = matchingStandardRoll.WidthMM;
				HeightMM = matchingStandardRoll.HeightMM;
				IsWidthNotSupported = false;
			}
			else
			{
				StandardName = "Custom";
				m_rollWidth.Value(rollWidth, unit);
				// The size name is built from the inch width, e.g. 610 mm gives about
				// "24.0157480314961 inch roll".
				SizeName = WidthInch + " inch roll";
				IsWidthNotSupported = true;
			}
		}

		/// <summary>
		///     Common constructor used by most paper constructions
		/// </summary>
		/// <param name="mediaSourceType"></param>
		/// <param name="standardName"></param>
		/// <param name="sizeName"></param>
		/// <param name="unit"></param>
		/// <param name="rollWidth"></param>
		/// <param name="rollHeight"></param>
		/// <param name="mediaSourceNumber"></param>
		private PaperSource(EMediaSourceType mediaSourceType, string standardName, string sizeName, string paperType,
			Unit.Standard unit, double rollWidth, double rollHeight, int mediaSourceNumber, bool isWidthNotSupported)
		{
			MediaSourceType = mediaSourceType;
			StandardName = standardName;
			SizeName = sizeName;
			PaperType = paperType;

			m_rollWidth.Value(rollWidth, unit);
			m_rollHeight.Value(rollHeight, unit);

			MediaSourceNumber = mediaSourceNumber;
			IsWidthNotSupported = isWidthNotSupported;
		}

		/// <summary>
		///     Create a new paper source from a paper source wrapper.
		///     This will be used for conversion between unmanaged paersource in the rest of the UI.
		/// </summary>
		/// <param name="paperSource"></param>
		public PaperSource(AppDataWrapperNS.WPaperSource paperSource)
		{
			// Replaces the instances made by the field initializers, so both magnitudes start from
			// zero.
			m_rollWidth = new Magnitude();
			m_rollHeight = new Magnitude();

			// Any type string other than "ROLL" or "SHEET" turns into Error.
			if ("ROLL" == paperSource.MediaSourceType)
			{
				MediaSourceType = EMediaSourceType.Roll;
			}
			else if ("SHEET" == paperSource.MediaSourceType)
			{
				MediaSourceType = EMediaSourceType.Sheet;
			}
			else
			{
				MediaSourceType = EMediaSourceType.Error;
			}

			StandardName = paperSource.StandardName;
			SizeName = paperSource.SizeName;
			PaperType = paperSource.PaperType;
			MediaSourceNumber = paperSource.MediaSourceNumber;
			IsWidthNotSupported = paperSource.IsWidthNotSupported;

			m_rollWidth.Value(paperSource.Width, paperSource.Units);
			m_rollHeight.Value(paperSource.Height, paperSource.Units);
		}

		/// <summary>
		/// Returns the roll closest to the width, but only when it is within 0.2 inch; otherwise
		/// null. Ties keep the first roll listed.
		/// </summary>
		private static PaperSource FindClosestMatchingStandardRoll(double widthInch)
		{
			PaperSource matchingSource = null;
			// The limit of 0.2 inch is what actually filters; this start value only has to be
			// larger.
			double minDifference = 999999;

			// A fresh repository is built on every call, with an empty printer name, and each
			// constructor that matches a roll calls this.
			var standardRollList = new PaperSourceRepository("").PaperList;

			foreach (var item in standardRollList)
			{
				if (EMediaSourceType.Roll == item.MediaSourceType)
				{
					double difference = Math.Abs(item.WidthInch - widthInch);
					if (difference < minDifference)
					{
						if (difference <= 0.2)
						{
							matchingSource = item;
							minDifference = difference;
						}
					}
				}
			}

			return matchingSource;
		}
	}
}
