using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Graphics.Renderer
{
    /// <summary>
    /// The GDI calls (gdi32) behind the bitmap graphics: memory device contexts, 32-bit DIB sections
    /// and block transfers, plus a memory copy that copes with overlapping ranges.
    /// </summary>
    internal static class NativeMethods
    {
        public enum BitmapCompressionMode : uint
        {
            BI_RGB = 0
        }

        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020
        }

        /// <summary>
        /// BITMAPINFOHEADER; for a 32-bit BI_RGB bitmap no colour table follows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BitmapInfo
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public BitmapCompressionMode biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;

            public void Init()
            {
                biSize = (uint)Marshal.SizeOf<BitmapInfo>();
            }
        }

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, [In] ref BitmapInfo pbmi, uint pila, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool GdiFlush();

        /// <summary>
        /// The desktop window, the placeholder window of the shared Direct3D 9 device.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// Copies count bytes from source to destination; the ranges may overlap.
        /// </summary>
        public static unsafe void MemoryCopy(void* destination, void* source, int count)
        {
            Buffer.MemoryCopy(source, destination, count, count);
        }
    }
}
