/*
 * Holds a raw QSRouter.ISettings pointer as an IntPtr; both methods cast the same stored value
 * back to that pointer type.
 */
using System;
using System.Runtime.CompilerServices;

internal struct SettingsPointer
{
    private IntPtr native_;

    public SettingsPointer(IntPtr native)
    {
        native_ = native;
    }

    [SpecialName]
    public unsafe QSRouter.ISettings* op_MemberSelection()
    {
        return (QSRouter.ISettings*)native_.ToPointer();
    }

    public unsafe QSRouter.ISettings* GetSettingsPointer()
    {
        return (QSRouter.ISettings*)native_.ToPointer();
    }
}
