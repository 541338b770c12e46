/*
 * Wraps a COM collection of session details with no managed logic: every member is extern and
 * forwards to the object created from the GUID, and GetEnumerator, DispId -4, feeds foreach.
 * Entries are read by integer position, added from a name and a string value, and removed by name.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;

    [ComImport, Guid("3C250CC9-6CC9-11D2-9457-00004B48467E"), ClassInterface(ClassInterfaceType.None)]
    public class SessionDetailsClass : ISessionDetails, SessionDetails, IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SessionDetail get_Index([In] int nIndex);

        /// <summary>
        /// Add returns nothing, so the new entry has to be read back through get_Index or
        /// enumeration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.BStr)] string strDetailName, [In, MarshalAs(UnmanagedType.BStr)] string strDetailValue);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
        public virtual extern void Remove([In, MarshalAs(UnmanagedType.BStr)] string strDetailName);
    }
}
