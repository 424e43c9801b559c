/*
 * Holds a copy of a wrapper margin record: its length unit and four edges, stored as given with no
 * unit conversion.
 */
namespace SolvoDex.Model
{
	public class PaperMargins
	{
		private AppDataWrapperNS.WPaperLengthUnits units;
		private double left;
		private double top;
		private double right;
		private double bottom;

		public PaperMargins(AppDataWrapperNS.WPaperMargins wpm)
		{
			units = wpm.units;
			left = wpm.left;
			top = wpm.top;
			right = wpm.right;
			bottom = wpm.bottom;
		}
	}
}
