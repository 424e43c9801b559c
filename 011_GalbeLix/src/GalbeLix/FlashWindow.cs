using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GalbeLix
{
    /// <summary>
    /// Flashes a window's taskbar button until the window comes to the foreground, to tell the
    /// user that it wants attention.
    /// </summary>
    public static class FlashWindow
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        public static bool Flash(Window window)
        {
            FLASHWINFO info = new FLASHWINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            info.hwnd = new WindowInteropHelper(window).Handle;
            info.dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG;
            info.uCount = uint.MaxValue;
            info.dwTimeout = 0;
            return FlashWindowEx(ref info);
        }
    }
}
