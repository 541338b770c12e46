using System.Runtime.InteropServices;

namespace ZenteRix.Diagnostics.Internal;

/// <summary>
/// Win32 calls used by MiniDumper to write process dumps.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// MINIDUMP_TYPE flags.
    /// </summary>
    [Flags]
    internal enum DumpType : uint
    {
        /// <summary>
        /// Flags combine with bitwise OR into the uint dump type passed to MiniDumpWriteDump; for
        /// example DataSegs with ThreadInfo gives 0x00001001.
        /// </summary>
        MiniDumpWithDataSegs = 0x00000001,
        MiniDumpWithHandleData = 0x00000004,
        MiniDumpWithUnloadedModules = 0x00000020,
        MiniDumpWithPrivateReadWriteMemory = 0x00000200,
        MiniDumpWithFullMemoryInfo = 0x00000800,
        MiniDumpWithThreadInfo = 0x00001000
    }

    /// <summary>
    /// MINIDUMP_EXCEPTION_INFORMATION, packed to 4 bytes as in the Windows header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct MiniDumpExceptionInformation
    {
        public uint ThreadId;
        public IntPtr ExceptioonPointers;
        [MarshalAs(UnmanagedType.Bool)]
        public bool ClientPointers;
    }

    /// <summary>
    /// Returns a pseudo-handle for the current process, which is passed straight to
    /// MiniDumpWriteDump.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll")]
    internal static extern uint GetCurrentProcessId();

    [DllImport("kernel32.dll")]
    internal static extern uint GetCurrentThreadId();

    /// <summary>
    /// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error after a
    /// false return.
    /// </summary>
    [DllImport("dbghelp.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, uint dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);
}
