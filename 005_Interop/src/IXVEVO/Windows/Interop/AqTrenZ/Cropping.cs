/*
 * Cropping modes, stored as integers from None at -1 to Custom at 4.
 */
namespace IXVEVO.Windows.Interop.AqTrenZ
{
    public enum Cropping
    {
        Custom         = 4,
        InkedArea      = 3,
        PrintableArea  = 2,
        FullBleed      = 1,
        Auto           = 0,
        None           = -1,
    }
}
