
namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Layout options of the presentation of the cropping
    /// </summary>
    public enum MarginLayoutType
    {
        /// <summary>
        /// Standard is 0 and the default value of a field of this type.
        /// </summary>
        Standard,
        Oversize,
        ClipContents
    }
}
