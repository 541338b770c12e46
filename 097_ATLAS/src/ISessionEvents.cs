/*
 * Declares the read-only COM collection of session events returned by ISession9.Events, which can
 * be enumerated, indexed and counted.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    [ComImport, Guid("3C250CD9-6CC9-11D2-9457-00004B48467E"), TypeLibType(0x1110)]
    public interface ISessionEvents : IEnumerable
    {
        [DispId(-4), TypeLibFunc(0x41), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes the indexer the default member; lEvent is an int position, and each item
        /// comes back as ISessionEvent, so reaching Priority or Group needs a cast to
        /// ISessionEvent2, which calls QueryInterface.
        /// </summary>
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

    }
}
