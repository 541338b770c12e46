/*
 * Wraps Win32 calls that return the calling thread's native ID and a process's GDI or USER object
 * count through GetGuiResources.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZenteRix.Diagnostics.Tracer.Internal;

internal static class NativeMethods
{
    [DllImport("kernel32.dll", ExactSpelling = true)]
    public static extern uint GetCurrentThreadId();

    [DllImport("User32")]
    private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

    public static int GetGuiResourcesGDICount(Process process)
    {
        // Flag 0 selects GDI objects and flag 1 selects USER objects; a null process still throws
        // when Handle is read.
        return GetGuiResources(process!.Handle, 0);
    }

    public static int GetGuiResourcesUserCount(Process process)
    {
        return GetGuiResources(process!.Handle, 1);
    }
}
