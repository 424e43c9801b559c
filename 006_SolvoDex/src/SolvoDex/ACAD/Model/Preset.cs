/*
 * Holds one named set of plot settings as plain mutable values, which the repository stores,
 * copies and compares by value rather than by reference.
 */
namespace SolvoDex.ACAD.Model
{
    public class Preset
    {
        public enum PaperUnits
        {
            INCH,
            MM
        }

        public Preset()
        {
            Name = "";
        }

        public string Name { get; set; }
        public string PlotStyle { get; set; }
        public double PaperSpaceUnit { get; set; }
        public double PaperUnit { get; set; }
        public PaperUnits Units { get; set; }
        public bool ScaleLineWeights { get; set; }

        /// <summary>
        /// Copies every field so the repository can keep its own instance apart from the caller's;
        /// a null argument throws.
        /// </summary>
        public void CopyFrom(Preset preset)
        {
            Name = preset.Name;
            PlotStyle = preset.PlotStyle;
            PaperSpaceUnit = preset.PaperSpaceUnit;
            PaperUnit = preset.PaperUnit;
            Units = preset.Units;
            ScaleLineWeights = preset.ScaleLineWeights;
        }

        public bool IsEqualTo(Preset preset)
        {
            return (Name == preset.Name 
                && PlotStyle == preset.PlotStyle 
                && PaperSpaceUnit == preset.PaperSpaceUnit 
                && PaperUnit == preset.PaperUnit
                && Units == preset.Units 
                && ScaleLineWeights == preset.ScaleLineWeights);
        }

        /// <summary>
        /// Only the name counts here: a preset with an empty name is treated as empty whatever its
        /// other values, and Clear resets just that name.
        /// </summary>
        public bool IsEmpty()
        {
            return (Name == "");
        }

        public void Clear()
        {
            Name = "";
        }
    }
}
