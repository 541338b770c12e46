/*
 * Declares the COM collection of session details, enumerable with foreach, read by position
 * through get_Index and edited by name through Add and Remove.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    [ComImport, Guid("3C250CCA-6CC9-11D2-9457-00004B48467E"), TypeLibType(0x1110)]
    public interface ISessionDetails : IEnumerable
    {
        /// <summary>
        /// Enumeration goes through the standard new-enumerator DispId -4, with the COM
        /// IEnumVARIANT wrapped as a managed IEnumerator.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(0x41)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(100), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        SessionDetail get_Index([In] int nIndex);
        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.BStr)] string strDetailName, [In, MarshalAs(UnmanagedType.BStr)] string strDetailValue);
        /// <summary>
        /// Remove takes a detail name while get_Index takes a position, so removal needs no index.
        /// </summary>
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string strDetailName);
    }
}
