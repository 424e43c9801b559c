/*
 * Lists all sixteen two-input Boolean functions; declaration order gives them the values 0 through
 * 15.
 */
using System.Windows;

namespace IXVEVO.Windows.Data
{
    public enum BooleanBinaryFunction
    {
        FALSE,
        AND,
        DONTIMPLY,
        FIRST,
        NOTIMPLIED,
        LAST,
        XOR,
        OR,
        NOR,
        XNOR,
        NOTLAST,
        IMPLIED,
        NOTFIRST,
        IMPLIES,
        NAND,
        TRUE
    }
}
