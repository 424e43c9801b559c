using AppDataWrapperNS;

namespace SolvoDex.Model
{
	/// <summary>
	///     A paper size made of a width and a height.
	/// </summary>
	public class PaperSize
	{
		public Magnitude width;
		public Magnitude height;

		public PaperSize()
		{
			width = new Magnitude(0, Unit.Standard.MM);
			height = new Magnitude(0, Unit.Standard.MM);
		}

		public PaperSize(Unit.Standard _units, double _width, double _height)
		{
			width = new Magnitude(_width, _units);
			height = new Magnitude(_height, _units);
		}

		/// <summary>
		/// Units other than MM, INCH and PT9600 leave factor 1 and the unit MM.
		/// </summary>
		public PaperSize(WPaperSize wps)
		{
			Unit.Standard units = Unit.Standard.MM;
			double factor = 1;

			switch (wps.units)
			{
				case WPaperLengthUnits.MM:
					units = Unit.Standard.MM;
					factor = 1;
					break;
				case WPaperLengthUnits.INCH:
					units = Unit.Standard.INCH;
					factor = 1;
					break;
				case WPaperLengthUnits.PT9600:
					units = Unit.Standard.MM;
					// PT9600 is turned into millimetres: 25.4 / 9600 per dot, so 9600 dots give
					// 25.4 mm.
					factor = 0.0026458333333333334;
					break;
			}

			width = new Magnitude(wps.width * factor, units);
			height = new Magnitude(wps.height * factor, units);
		}

		/// <summary>
		/// Both dimensions must be strictly larger; a paper that is larger in only one of them is
		/// neither bigger nor smaller.
		/// </summary>
		public bool IsBigger(PaperSize _rhs)
		{
			return width.MM > _rhs.width.MM && height.MM > _rhs.height.MM;
		}

		public bool IsSmaller(PaperSize _rhs)
		{
			return width.MM < _rhs.width.MM && height.MM < _rhs.height.MM;
		}

		/// <summary>
		/// The non-strict form, so two equal sizes contain each other.
		/// </summary>
		public bool Contains(PaperSize _rhs)
		{
			return width.MM >= _rhs.width.MM && height.MM >= _rhs.height.MM;
		}

		public bool IsContainedIn(PaperSize _rhs)
		{
			return width.MM <= _rhs.width.MM && height.MM <= _rhs.height.MM;
		}

		public bool HasWidthMoreOrEqualThan(PaperSize _rhs)
		{
			return width.MM >= _rhs.width.MM;
		}

		public bool HasWidthLessOrEqualThan(PaperSize _rhs)
		{
			return width.MM <= _rhs.width.MM;
		}
	}
}
