/*
 * Adds appending of events to the session events collection, with enumeration, indexing and
 * counting redeclared from ISessionEvents.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    /// <summary>
    /// The inherited members are redeclared first, in the base order and with the base DispIds, so
    /// Add takes the next COM slot after Count.
    /// </summary>
    [ComImport, Guid("BA8F0667-4300-4E5C-8F8E-A4EE98F48FFA"), TypeLibType(0x1110)]
    public interface ISessionEvents2 : ISessionEvents
    {
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(0x41)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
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
            [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// Add takes the event's name, description, group, an int priority, a volatile flag and a
        /// time; it returns nothing, so the call hands back no reference to the new event.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.BStr)] string strEventName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In, MarshalAs(UnmanagedType.BStr)] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);
    }
}
