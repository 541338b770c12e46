using System.Runtime.InteropServices;

namespace CDSimClient.Interop;

/// <summary>
/// P/Invoke table of the native PCU simulator client library. The library is loaded on the first
/// call, so nothing here needs it until a simulator is created.
/// </summary>
internal static class NativeMethods
{
    private const string SimulatorLibrary = "CDSimClient";
    private const string RuntimeLibrary = "msvcrt";

    /// <summary>Bytes of one ARGB pixel.</summary>
    public const int PixelARGBByteSize = 4;

    /// <summary>Bits per pixel of an ARGB frame.</summary>
    public const int PixelARGBBitSize = 32;

    /// <summary>Bits per pixel of an RGB frame.</summary>
    public const int PixelRGBBitSize = 24;

    /// <summary>Kinds of message written to the simulator with <see cref="CdscSimWriteMsg"/>.</summary>
    public enum cdsc_sim_msg_type : uint
    {
        CDSC_SIM_MSG_TO_SIM_CAN
    }

    /// <summary>Paths the simulator is created from: its host, its firmware and the setup file.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct cdsc_init_opt
    {
        [MarshalAs(UnmanagedType.LPStr)] public string host_path;
        [MarshalAs(UnmanagedType.LPStr)] public string sim_path;
        [MarshalAs(UnmanagedType.LPStr)] public string setup_path;
    }

    /// <summary>Envelope of a message: its kind and a pointer to its payload.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cdsc_msg
    {
        public uint id;
        public IntPtr data;
    }

    /// <summary>One CAN frame: port, arbitration id, up to 8 data bytes and their count.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cdsc_msg_can
    {
        public byte port;
        public uint arbid;
        public ulong data;
        public byte dlc;
    }

    /// <summary>
    /// Header of a locked frame; the pixel rows follow it in the same buffer, starting at
    /// <see cref="pixels"/>.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cdsc_frame
    {
        public uint width;
        public uint height;
        public uint stride;
        public uint bpp;
        public byte pixels;
    }

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_create", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CdscSimCreate(in cdsc_init_opt options);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_destroy", CallingConvention = CallingConvention.Cdecl)]
    public static extern void CdscSimDestroy(IntPtr simulator);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_start", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CdscSimStart(IntPtr simulator);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_stop", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CdscSimStop(IntPtr simulator, uint timeoutMs);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_poll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CdscSimPoll(IntPtr simulator, uint deadlineMs);

    /// <summary>Returns a pointer to the ANSI text of the last error, or zero.</summary>
    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_error_text", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CdscSimErrorText(IntPtr simulator);

    /// <summary>Returns 1 when the simulator holds a newer frame than <paramref name="frameCounter"/>.</summary>
    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_frame_was_updated", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CdscSimFrameWasUpdated(IntPtr simulator, uint frameCounter);

    /// <summary>
    /// Locks the current frame and returns its buffer (zero when there is none), writing the
    /// frame's counter to <paramref name="frameCounter"/>.
    /// </summary>
    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_lock_frame", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr CdscSimLockFrame(IntPtr simulator, ref uint frameCounter);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_release_frame", CallingConvention = CallingConvention.Cdecl)]
    public static extern void CdscSimReleaseFrame(IntPtr simulator);

    [DllImport(SimulatorLibrary, EntryPoint = "cdsc_sim_write_msg", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CdscSimWriteMsg(IntPtr simulator, IntPtr message);

    /// <summary>Copies count bytes between ranges that may overlap.</summary>
    [DllImport(RuntimeLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr memmove(IntPtr destination, IntPtr source, nuint count);
}
