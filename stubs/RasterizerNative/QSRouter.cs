// Stands in for the native settings router of the HP-GL/2 rasterizer: the ISettings and
// IEnumItemProperties objects that AqSettings and AqEnumerator (005) reach through SettingsPointer
// and ItemPropertiesPointer. Plain: the settings are a key/value dictionary held for the native
// object by a GCHandle, and each object lives in unmanaged memory until its Release.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace QSRouter
{
    public unsafe struct ISettings
    {
        private IntPtr items_;

        /// <summary>
        /// How the rasterizer makes the settings that it hands to a job's EnterContext; the
        /// rasterizer stand-in (stubs/AqTrenZ) renders nothing and so makes none.
        /// </summary>
        public static ISettings* Create(IDictionary items)
        {
            ISettings* settings = (ISettings*)Marshal.AllocHGlobal(sizeof(ISettings));
            settings->items_ = GCHandle.ToIntPtr(GCHandle.Alloc(items));
            return settings;
        }

        public IEnumItemProperties* EnumItems()
        {
            return IEnumItemProperties.Create(((IDictionary)GCHandle.FromIntPtr(items_).Target).GetEnumerator());
        }

        public void Release()
        {
            GCHandle.FromIntPtr(items_).Free();
            fixed (ISettings* self = &this)
            {
                Marshal.FreeHGlobal((IntPtr)self);
            }
        }
    }
}

public unsafe struct IEnumItemProperties
{
    private IntPtr enumerator_;

    internal static IEnumItemProperties* Create(IDictionaryEnumerator enumerator)
    {
        IEnumItemProperties* items = (IEnumItemProperties*)Marshal.AllocHGlobal(sizeof(IEnumItemProperties));
        items->enumerator_ = GCHandle.ToIntPtr(GCHandle.Alloc(enumerator));
        return items;
    }

    /// <summary>
    /// Moves to the next item; false past the last one.
    /// </summary>
    public bool Next(out string key, out object value)
    {
        IDictionaryEnumerator enumerator = (IDictionaryEnumerator)GCHandle.FromIntPtr(enumerator_).Target;
        bool found = enumerator.MoveNext();
        key = found ? enumerator.Key.ToString() : null;
        value = found ? enumerator.Value : null;
        return found;
    }

    public void Reset()
    {
        ((IDictionaryEnumerator)GCHandle.FromIntPtr(enumerator_).Target).Reset();
    }

    public void Release()
    {
        GCHandle.FromIntPtr(enumerator_).Free();
        fixed (IEnumItemProperties* self = &this)
        {
            Marshal.FreeHGlobal((IntPtr)self);
        }
    }
}
