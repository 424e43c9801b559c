/*
 * Holds four settable page margins, filled either directly or from a wrapper margins record; the
 * parameterless constructor leaves all four at zero.
 */
namespace SolvoDex.Model
{
	/// <summary>
	///     Printer margins expressed in millimeters.
	/// </summary>
	public class PrinterMargins
	{
		public PrinterMargins()
		{
		}

		/// <summary>
		/// Argument order is top, bottom, left, right.
		/// </summary>
		public PrinterMargins(double top, double bottom, double left, double right)
		{
			TopMM = top;
			BottomMM = bottom;
			LeftMM = left;
			RightMM = right;
		}

		/// <summary>
		/// Wrapper values are copied as they are, with no conversion into millimetres.
		/// </summary>
		public PrinterMargins(AppDataWrapperNS.CMargins pageMargins)
		{
			TopMM = pageMargins.cTop;
			BottomMM = pageMargins.cBottom;
			LeftMM = pageMargins.cLeft;
			RightMM = pageMargins.cRight;
		}

		public double TopMM { get; set; }

		public double BottomMM { get; set; }

		public double LeftMM { get; set; }

		public double RightMM { get; set; }
	}
}
