/*
 * Win32 interop for the host. It points the DLL search path at the application's base folder and
 * lets the program broadcast a registered window message to which another running instance can
 * respond. It also exposes window message constants for message handling elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Host
{
    internal static class NativeMethods
    {
        public const int WmMouseactivate = 0x0021;
        public const int WmDisplayChange = 0x007e;
        public const int WmNcActivate = 0x0086;
        public const int MaNoactivate = 0x0003;

        private const int HwndBroadcast = 0xffff;

        public static void SetBaseDllDirectory()
        {
            // Adds the base directory to the search path that is used when native DLLs are loaded
            // by name.
            SetDllDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static void SwitchToPrimaryInstance()
        {
            // Posting to the broadcast handle sends the message to every top-level window; the
            // call returns without waiting for it to be handled.
            PostMessage(
                HwndBroadcast,
                WmShowme,
                IntPtr.Zero,
                IntPtr.Zero);
        }

        /// <summary>
        /// RegisterWindowMessage returns the same ID for the same string in every process, so all
        /// instances agree on the value. The field is initialised when the class is first used.
        /// </summary>
        public static readonly int WmShowme = RegisterWindowMessage("WM_SHOWME");
        [DllImport("user32")]
        private static extern bool PostMessage(
            IntPtr hwnd,
            int msg,
            IntPtr wparam,
            IntPtr lparam);

        [DllImport("user32")]
        private static extern int RegisterWindowMessage(
            string message);

        [DllImport("kernel32", CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetDllDirectory(
            string lpPathName);
    }
}
