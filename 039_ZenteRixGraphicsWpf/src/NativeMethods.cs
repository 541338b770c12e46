using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Graphics.Wpf
{
    /// <summary>
    /// The user32/kernel32 calls that make the native child window a Direct3D surface is drawn in.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Window style bits for the dwStyle argument of CreateWindowEx. A child window must be
        /// given a parent handle in hWndParent.
        /// </summary>
        public const int WS_CHILD = 0x40000000;
        public const int WS_VISIBLE = 0x10000000;

        /// <summary>
        /// Mouse button messages as the window procedure receives them in its msg argument.
        /// </summary>
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;

        /// <summary>
        /// The system's default window procedure, held in a static field so the delegate handed to
        /// native code is never collected.
        /// </summary>
        public static readonly WndProc DefaultWindowProc = DefWindowProc;

        public delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public enum StandardCursor
        {
            Arrow = 32512
        }

        /// <summary>
        /// WNDCLASSEX.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WndClassEx
        {
            /// <summary>
            /// Must be set to the struct's marshalled size before RegisterClassEx, or the call
            /// fails.
            /// </summary>
            public uint cbSize;
            public uint style;
            /// <summary>
            /// Marshalled as a native function pointer. The delegate must stay reachable for as
            /// long as the class is registered, as DefaultWindowProc is.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public WndProc lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
            public IntPtr hIconSm;
        }

        /// <summary>
        /// Returns IntPtr.Zero on failure; SetLastError lets Marshal.GetLastWin32Error give the
        /// reason.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// With a zero hInstance, lpCursorName is a system cursor id such as
        /// (int)StandardCursor.Arrow.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        /// <summary>
        /// Returns 0 on failure, with the error code readable through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern ushort RegisterClassEx([In] ref WndClassEx lpwcx);
    }
}
