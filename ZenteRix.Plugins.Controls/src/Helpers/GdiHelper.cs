using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ZenteRix.Plugins.Controls.Helpers
{
    /// <summary>
    /// The Windows GDI calls that the display controls draw their text and regions with (Windows only).
    /// </summary>
    public static class GdiHelper
    {
        /// <summary>
        /// SelectObject returns the object it replaced. The usual GDI rule is to select that one
        /// back before deleting the object selected here.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr gdiObject);

        /// <summary>
        /// Both overloads take a COLORREF laid out as 0x00BBGGRR, so red is in the low byte and
        /// 0x0000FF is red. The uint overload takes such values without a cast.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateSolidBrush(int colorRef);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateSolidBrush(uint colorRef);

        /// <summary>
        /// The region is a GDI object and has to be freed with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FillRgn(IntPtr hdc, IntPtr region, IntPtr brush);

        [DllImport("gdi32.dll")]
        public static extern int SetBkColor(IntPtr hdc, int colorRef);

        [DllImport("gdi32.dll")]
        public static extern int SetTextColor(IntPtr hdc, int colorRef);

        /// <summary>
        /// The Unicode entry point is used, so length counts UTF-16 characters, not bytes.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "TextOutW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool TextOut(IntPtr hdc, int x, int y, string text, int length);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTextExtentPoint32W")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetTextExtentPoint(IntPtr hdc, string text, int length, ref Size size);
    }
}
