/*
 * Wraps a COM collection of session events, with every member an extern call into the object
 * created from the GUID. Events go in through Add, which takes a name, description, group, integer
 * priority, volatile flag and time. They come out by index, by id, by id and time, or by
 * enumeration. Count, the indexer and the extra GetEnumerator and Add copies are explicit
 * implementations of ISessionEvents, ISessionEvents2 and ISessionEvents3, so code holding the
 * class needs a cast to use them.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;

    [ComImport, Guid("3C250CD8-6CC9-11D2-9457-00004B48467E"), ClassInterface(ClassInterfaceType.None)]
    public class SessionEventsClass : ISessionEvents4, SessionEvents, ISessionEvents, ISessionEvents2, ISessionEvents3
    {
        /// <summary>
        /// DispId -4 marks the COM new-enum member. The custom marshaler exposes the returned
        /// enumerator as an IEnumerator, so foreach over the class walks the events.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();

        /// <summary>
        /// The public Add carries DispId 2, so late-bound callers reach it by that number. The
        /// ISessionEvents2 and ISessionEvents3 copies below take the same six arguments and have no
        /// DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.BStr)] string strEventName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In, MarshalAs(UnmanagedType.BStr)] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);

        /// <summary>
        /// Returns the ISessionEvent view, so reading Priority, Group or Id needs a cast of the
        /// returned object to ISessionEvent2 or ISessionEvent3.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISessionEvent get_EventById([In] int lEventId);

        /// <summary>
        /// Takes the time as a double, the same type as the dfTime passed to Add and the Time an
        /// event returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISessionEvent get_EventByIdAndTime([In] int lEventId, [In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        extern IEnumerator ISessionEvents.GetEnumerator();

        /// <summary>
        /// This indexer is reachable only through an ISessionEvents reference, for example
        /// ((ISessionEvents)events)[i]. The valid range of lEvent is decided by the COM object.
        /// </summary>
        extern ISessionEvent ISessionEvents.this[[In] int lEvent]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Count is likewise explicit, so a loop over positions needs the same cast for both Count
        /// and the indexer.
        /// </summary>
        extern int ISessionEvents.Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        extern IEnumerator ISessionEvents2.GetEnumerator();

        extern ISessionEvent ISessionEvents2.this[[In] int lEvent]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern int ISessionEvents2.Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISessionEvents2.Add([In, MarshalAs(UnmanagedType.BStr)] string strEventName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In, MarshalAs(UnmanagedType.BStr)] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        extern IEnumerator ISessionEvents3.GetEnumerator();

        extern ISessionEvent ISessionEvents3.this[[In] int lEvent]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern int ISessionEvents3.Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISessionEvents3.Add([In, MarshalAs(UnmanagedType.BStr)] string strEventName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In, MarshalAs(UnmanagedType.BStr)] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);
    }
}
