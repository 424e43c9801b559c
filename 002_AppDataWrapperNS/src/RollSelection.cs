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
	Open   		= 0x20,
	OutputBinEmpty	= 0x40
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
    DOT9600                     =  PT9600,
    __LengthUnits_last__        =  7,
    __LengthUnits_num__         =  8
}

/// <summary>
/// The print quality of a page. The print app names each level in several ways (the analysed
/// job's High/Normal/Better/Best, the print tickets' QUALITY_NORMALFAST/QUALITY_NORMALBEST, its
/// view models' FAST/NORMAL/BEST/BEST_EXTRA); each name is an alias of one of the four levels,
/// fastest first. The job's EHigh is its high-speed quality (PQ_FAST), so High is eq_fast.
/// </summary>
public enum EQualityW
{
    eq_fast = 0,
    eq_normal = 1,
    eq_good = 2,
    eq_maximum = 3,
    FAST = eq_fast,
    NORMAL = eq_normal,
    BEST = eq_good,
    BEST_EXTRA = eq_maximum,
    QUALITY_NORMALFAST = eq_fast,
    QUALITY_NORMALBEST = eq_good,
    High = eq_fast,
    Normal = eq_normal,
    Better = eq_good,
    Best = eq_maximum
}

/// <summary>
/// How a page's colours are printed, as WrapperJob.RenderModeType without its undefined state;
/// GRAYSCALE and BLACK_AND_WHITE_DITHER are other names of Grayscale and BlackAndWhite.
/// </summary>
public enum ERGBColorModeW
{
    Normal = 0,
    Grayscale = 1,
    TrueBlack = 2,
    BlackAndWhite = 3,
    GRAYSCALE = Grayscale,
    BLACK_AND_WHITE_DITHER = BlackAndWhite
}

public enum EScalingW
{
}

public enum EBorderlessMethodW
{
}

}
