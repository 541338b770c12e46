/*
 * Writes minidump files through the native MiniDumpWriteDump call, either for the calling process
 * or for a given Process. The four public methods pick one of two flag sets and a target. All of
 * them go through one private Write, which opens the output file, attaches exception information
 * when it can, and calls the native writer. Only the current-process path passes a thread id, so
 * only that path can record the exception being handled. Each method returns the native call's
 * result, or false when the stream exposes no file handle.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using ZenteRix.Diagnostics.Internal;

namespace ZenteRix.Diagnostics;

public sealed class MiniDumper
{
    /// <summary>
    /// Flag set for a large dump: data segments, handle data, unloaded modules, private read/write
    /// memory, full memory info and thread info. Files made with these flags can be large.
    /// </summary>
    const NativeMethods.DumpType FullDumpType = NativeMethods.DumpType.MiniDumpWithDataSegs
                                                | NativeMethods.DumpType.MiniDumpWithHandleData
                                                | NativeMethods.DumpType.MiniDumpWithUnloadedModules
                                                | NativeMethods.DumpType.MiniDumpWithPrivateReadWriteMemory
                                                | NativeMethods.DumpType.MiniDumpWithFullMemoryInfo
                                                | NativeMethods.DumpType.MiniDumpWithThreadInfo;

    /// <summary>
    /// Handle data only, which keeps the dump small.
    /// </summary>
    const NativeMethods.DumpType MinimalDumpType = NativeMethods.DumpType.MiniDumpWithHandleData;

    public static bool WriteFullMiniDump(string fileName)
    {
        return Write(fileName, FullDumpType);
    }

    public static bool WriteFullMiniDump(Process process, string fileName)
    {
        return Write(process, fileName, FullDumpType);
    }

    public static bool WriteMinimalMiniDump(string fileName)
    {
        return Write(fileName, MinimalDumpType);
    }

    public static bool WriteMinimalMiniDump(Process process, string fileName)
    {
        return Write(process, fileName, MinimalDumpType);
    }

    private static bool Write(string fileName, NativeMethods.DumpType dumpType)
    {
        // The thread id is what lets the dump point at the thread that is currently handling an
        // exception.
        var currentProcess = NativeMethods.GetCurrentProcess();
        var currentProcessId = NativeMethods.GetCurrentProcessId();
        var currentThreadId = NativeMethods.GetCurrentThreadId();
        return Write(fileName, currentProcess, currentProcessId, currentThreadId, dumpType);
    }

    private static bool Write(Process process, string fileName, NativeMethods.DumpType dumpType)
    {
        var currentProcess = process.Handle;
        // Process.Id is an int and the native call takes a uint, so unchecked keeps the bits
        // without an overflow check.
        var currentProcessId = unchecked((uint)process.Id);
        // Here default is a null thread id, which makes the shared Write skip exception
        // information entirely.
        return Write(fileName, currentProcess, currentProcessId, default, dumpType);
    }

    private static bool Write(string fileName, IntPtr currentProcess, uint currentProcessId, uint? currentThreadId, NativeMethods.DumpType dumpType)
    {
        // FileMode.Create replaces any existing file at the path, and FileShare.None keeps other
        // writers out during the dump. The stream, and with it the handle, is closed only after
        // the native call returns.
        using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            if (fileStream.SafeFileHandle != null)
            {
                IntPtr miniDumpExceptionsPtr = IntPtr.Zero;
                try
                {
                    if (currentThreadId != null)
                    {
                        // GetExceptionPointers returns zero when no exception is being handled on
                        // this thread; the dump is then written without exception info.
                        IntPtr exceptionPointers = Marshal.GetExceptionPointers();
                        if (exceptionPointers != IntPtr.Zero)
                        {
                            // ClientPointers is false because the pointers refer to memory in the
                            // process doing the dumping.
                            var miniDumpExceptionInformation = new NativeMethods.MiniDumpExceptionInformation
                            {
                                ThreadId = currentThreadId.Value,
                                ClientPointers = false,
                                ExceptioonPointers = exceptionPointers
                            };

                            // The structure is copied to unmanaged memory because the native call
                            // takes a pointer. The finally block frees it even if the call throws.
                            miniDumpExceptionsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(miniDumpExceptionInformation));
                            Marshal.StructureToPtr(miniDumpExceptionInformation, miniDumpExceptionsPtr, false);
                        }
                    }
                    // The two trailing zero pointers pass no user streams and no callback.
                    return NativeMethods.MiniDumpWriteDump(currentProcess, currentProcessId, fileStream.SafeFileHandle.DangerousGetHandle(), (uint)dumpType, miniDumpExceptionsPtr, IntPtr.Zero, IntPtr.Zero);
                }
                finally
                {
                    if (miniDumpExceptionsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(miniDumpExceptionsPtr);
                    }

                }
            }
        }

        // Reached only when the stream has no SafeFileHandle.
        return false;
    }
}
