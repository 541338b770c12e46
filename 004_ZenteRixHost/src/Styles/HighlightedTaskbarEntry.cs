using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Host.Styles
{
    /// <summary>
    /// Highlights a window's taskbar entry: it flashes until the window comes to the foreground.
    /// </summary>
    internal static class HighlightedTaskbarEntry
    {
        /// <summary>
        /// This value and the next are flag bits of FlashWindowEx and are OR-ed together into
        /// Flags.
        /// </summary>
        private const uint FlashTray = 0x00000002;
        private const uint FlashUntilForeground = 0x0000000C;

        public static void FlashNotification(nint hwnd)
        {
            // Size must hold the marshalled struct size, which is taken from Marshal.SizeOf. Count
            // uint.MaxValue with Timeout 0 keeps the button flashing at the default rate until the
            // window is in the foreground.
            var flashInfo = new FlashWindowInfo
            {
                Size = (uint)Marshal.SizeOf<FlashWindowInfo>(),
                Hwnd = hwnd,
                Flags = FlashTray | FlashUntilForeground,
                Count = uint.MaxValue,
                Timeout = 0
            };

            FlashWindowEx(ref flashInfo);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FlashWindowInfo flashInfo);

        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Hwnd;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }
    }
}
