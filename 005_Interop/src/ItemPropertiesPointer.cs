/*
 * Holds a raw IEnumItemProperties pointer as an IntPtr and casts it back to that type on request.
 */
using System;
using System.Runtime.CompilerServices;

internal struct ItemPropertiesPointer
{
    private IntPtr native_;

    public ItemPropertiesPointer(IntPtr native)
    {
        native_ = native;
    }

    [SpecialName]
    public unsafe IEnumItemProperties* op_MemberSelection()
    {
        return (IEnumItemProperties*)native_.ToPointer();
    }
}
