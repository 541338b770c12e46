/*
 * Extends the appendable session events collection with lookup of a single event by its ID.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    /// <summary>
    /// Every member of ISessionEvents2 is declared again in the same order and with the same
    /// DispIds -4 and 0 to 2 before get_EventById, which keeps the base COM slot layout intact.
    /// </summary>
    [ComImport, Guid("4F3EB91C-816D-4AE8-B82E-3BF42D8BE13E"), TypeLibType(0x1110)]
    public interface ISessionEvents3 : ISessionEvents2
    {
        [DispId(-4), TypeLibFunc(0x41), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(0)]
        ISessionEvent this[[In] int lEvent]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(1)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            get;
        }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.BStr)] string strEventName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In, MarshalAs(UnmanagedType.BStr)] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);
        /// <summary>
        /// get_EventById takes an event ID instead of the position the indexer uses, and like the
        /// indexer it returns the base ISessionEvent, so Priority or Group still need a cast to
        /// ISessionEvent2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.Interface)]
        ISessionEvent get_EventById([In] int lEventId);
    }
}
