namespace SolvoDex.Model
{
    /// <summary>
    /// A length unit the user can choose (millimetres or inches), with its display name, and the
    /// conversion between the two.
    /// </summary>
    public class Unit
    {
        public enum Standard
        {
            MM,
            INCH,
            TenthMillimeters
        }

        public const double MMPerInch = 25.4;

        /// <summary>
        /// WPF draws in device-independent units of 1/96 inch.
        /// </summary>
        public const double WPFUnitsPerInch = 96.0;

        /// <summary>
        /// For the settings file, which stores the selected unit.
        /// </summary>
        public Unit()
        {
        }

        public Unit(string name, Standard unitStandard)
        {
            Name = name;
            UnitStandard = unitStandard;
        }

        public string Name { get; set; }

        public Standard UnitStandard { get; set; }

        public static double Convert(double value, Standard from, Standard to)
        {
            if (from == to)
            {
                return value;
            }
            return from == Standard.MM ? value / MMPerInch : value * MMPerInch;
        }

        public static double ConvertToWPFUnits(double value, Standard from)
        {
            switch (from)
            {
                case Standard.MM:
                    return value / MMPerInch * WPFUnitsPerInch;
                case Standard.TenthMillimeters:
                    return value / (10 * MMPerInch) * WPFUnitsPerInch;
                default:
                    return value * WPFUnitsPerInch;
            }
        }
    }
}
