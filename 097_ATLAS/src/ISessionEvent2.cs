/*
 * Extends the session event view with Priority and Group strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    /// <summary>
    /// Description, Status and Time are declared again with the same DispIds 1 to 3 because a
    /// ComImport interface gets its slots only from its own members; they must stay first and in
    /// this order, ahead of Priority and Group, to line up with the COM layout.
    /// </summary>
    [ComImport, Guid("A48D8035-3629-4FBC-A8FE-1555A62680C9"), TypeLibType(0x1110)]
    public interface ISessionEvent2 : ISessionEvent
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
        [DispId(4)]
        string Priority
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(4)]
            get;
        }
        [DispId(5)]
        string Group
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            get;
        }

    }
}
