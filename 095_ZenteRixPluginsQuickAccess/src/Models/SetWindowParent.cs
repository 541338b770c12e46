using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Plugins.QuickAccess.Models
{
    /// <summary>
    /// Class for setting up the owner for the window
    /// </summary>
    class SetWindowParent
    {
        /// <summary>
        /// On 32-bit processes the pointer-sized variant is not exported, so the 32-bit entry point
        /// is bound separately.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Index -8 selects the owner (parent) handle slot of the window.
        /// </summary>
        private const int GWLP_HWNDPARENT = -8;

        /// <summary>
        /// Set the window owner for the window.
        /// </summary>
        public static IntPtr SetWindowLongPtr(HandleRef hWnd, IntPtr dwNewLong)
        {
            // x64
            if (IntPtr.Size == 8)
                return SetWindowLongPtr64(hWnd, GWLP_HWNDPARENT, dwNewLong);
            // x86
            else
                return new IntPtr(SetWindowLong32(hWnd, GWLP_HWNDPARENT, dwNewLong.ToInt32()));
        }
    }
}
