/*
 * Wraps a native QSRouter.ISettings reference held in a SettingsPointer. It converts between WPF
 * pixel formats and integer color space codes, and it enumerates the settings through
 * AqEnumerator. The two TransformColorSpace overloads are inverses over the codes 0 to 8.
 * Dispose(true) goes through Destroy, while Dispose(false) from the finalizer calls ReleaseHandle
 * directly; both paths release the native reference and clear the pointer, so a second call does
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Media;

namespace IXVEVO.Windows.Interop.AqTrenZ
{
    public partial class AqSettings : IEnumerable, IDisposable
    {
        //
        // Internal Fields
        //
        #region Internal Fields

        internal SettingsPointer settings_;

        #endregion

        //
        // Private Methods
        //
        #region Private Methods

        internal static Int32 TransformColorSpace(PixelFormat c)
        {
            // Example: Bgr32 maps to 6, and the reverse overload maps 6 back to Bgr32; any format
            // other than these nine throws.
            if (c == PixelFormats.Bgr24) { return 2; }
            if (c == PixelFormats.Bgr32) { return 6; }
            if (c == PixelFormats.Rgb24) { return 1; }
            if (c == PixelFormats.Rgba64) { return 5; }
            if (c == PixelFormats.Gray8) { return 0; }
            if (c == PixelFormats.Gray16) { return 3; }
            if (c == PixelFormats.Rgb48) { return 4; }
            if (c == PixelFormats.Cmyk32) { return 7; }
            // WPF has no 64-bit CMYK format: code 8, CMYK at 16 bits a channel, travels as the other
            // format of four 16-bit channels, so each code keeps one format of its own.
            if (c == PixelFormats.Prgba64) { return 8; }

            throw new ArgumentOutOfRangeException();
        }

        internal static PixelFormat TransformColorSpace(int color)
        {
            // Codes outside 0 to 8 fall through to the throw below.
            switch (color)
            {
                case 0: return PixelFormats.Gray8;
                case 1: return PixelFormats.Rgb24;
                case 2: return PixelFormats.Bgr24;
                case 3: return PixelFormats.Gray16;
                case 4: return PixelFormats.Rgb48;
                case 5: return PixelFormats.Rgba64;
                case 6: return PixelFormats.Bgr32;
                case 7: return PixelFormats.Cmyk32;
                case 8: return PixelFormats.Prgba64;
            }

            throw new ArgumentOutOfRangeException();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // From the finalizer only the native reference is released; from Dispose the same
            // release runs through Destroy.
            if (!disposing)
            {
                ReleaseHandle();
                return;
            }

            Destroy();
        }

        private void ReleaseHandle()
        {
            unsafe
            {
                QSRouter.ISettings* settings = settings_.op_MemberSelection();
                if (settings != null)
                {
                    // Release runs once per wrapper, because the pointer is then replaced with a
                    // zero one and later calls see null and skip this step.
                    settings->Release();
                    settings_ = new SettingsPointer(IntPtr.Zero);
                }
            }
        }

        private void Destroy()
        {
            ReleaseHandle();
        }

        #endregion

        #region IEnumerable Implementation

        /// <summary>
        /// Yields each setting as a DictionaryEntry of its name and value.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            unsafe
            {
                // EnumItems returns the native item list, which is wrapped in an
                // ItemPropertiesPointer for the enumerator; settings_ must still hold a live
                // reference when this runs.
                return new AqEnumerator(new ItemPropertiesPointer((IntPtr)settings_.op_MemberSelection()->EnumItems()));
            }
        }

        #endregion

        #region IDisposable Implementation

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        ~AqSettings()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
