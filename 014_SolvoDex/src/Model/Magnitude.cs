using System;

namespace SolvoDex.Model
{
	/// <summary>
	///     This class stores a magnitude which can expressed in various metric units.
	///     This provides a simple way to do units conversion in distances .
	/// </summary>
	public class Magnitude
	{
		public Magnitude()
		{
			MM = Inch = 0;
		}

		/// <summary>
		/// Both MM and Inch are filled at once, so either can be read without converting again.
		/// </summary>
		public Magnitude(double value, Unit.Standard unit)
		{
			Value(value, unit);
		}

		public void Value(double value, Unit.Standard unit)
		{
			MM = Unit.Convert(value, unit, Unit.Standard.MM);
			Inch = Unit.Convert(value, unit, Unit.Standard.INCH);
		}

		/// <summary>
		/// Any WPaperLengthUnits value other than MM is treated as inches.
		/// </summary>
		public void Value(double value, AppDataWrapperNS.WPaperLengthUnits unit)
		{
			var magUnit = unit == AppDataWrapperNS.WPaperLengthUnits.MM ? Unit.Standard.MM : Unit.Standard.INCH;
			MM = Unit.Convert(value, magUnit, Unit.Standard.MM);
			Inch = Unit.Convert(value, magUnit, Unit.Standard.INCH);
		}

		public double MM { get; set; }

		public double Inch { get; set; }
	}
}
