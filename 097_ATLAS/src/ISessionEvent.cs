/*
 * Declares a read-only COM view of one session event: Description and Status strings, each
 * marshalled as a BSTR, and a Time as a double.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    /// <summary>
    /// Only getters are declared, so nothing about the event can be changed through this interface.
    /// </summary>
    [ComImport, Guid("3C250CDB-6CC9-11D2-9457-00004B48467E"), TypeLibType(0x1110)]
    public interface ISessionEvent
    {
        [DispId(1)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
        }
        [DispId(2)]
        string Status
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
        }
        [DispId(3)]
        double Time
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            get;
        }

    }
}
