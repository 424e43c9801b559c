using HPIP;
using HPIP.m34;

namespace AppDataWrapperNS
{
/// <summary>
/// Members after UnspecifiedRoll count up from 0, so Roll1 is 1 and ManualFeed is 5. Inserting a
/// member shifts every later value.
/// </summary>
public enum RollSelectionW
{
	UnspecifiedRoll = 0,
	Roll1,
	Roll2,
	Roll3,
	Tray1,
	ManualFeed
};

/// <summary>
/// The values are distinct bits and can be or-ed, e.g. Stacker | Folder = 0x5.
/// </summary>
public enum OutputBinTypeW
{
	Unknown = 0x0,
	Stacker = 0x1,
	Basket = 0x2,
	Folder = 0x4
}

public enum OutputBinStateW
{
	Unknown		= 0x0,
	Ready		= 0x1,
	Error		= 0x2,
	Full		= 0x4,
	Attended	= 0x8,
	Closed		= 0x10,
	Open   		= 0x20
}

// Specify lengths units (fixed)
public enum WPaperLengthUnits
{
    /// <summary>
    /// first shares 0 with INCH and last shares 7 with PT9600. num is 8, the count of units 0 to 7.
    /// </summary>
    __LengthUnits_invalid__     = -1,
    __LengthUnits_first__       =  0,
    INCH                        =  0,
    M                           =  1,
    CM                          =  2,
    MM                          =  3,
    DMM                         =  4,
    DMMM                        =  5,
    PT72                        =  6,
    PT9600                      =  7,
    __LengthUnits_last__        =  7,
    __LengthUnits_num__         =  8
}

}
