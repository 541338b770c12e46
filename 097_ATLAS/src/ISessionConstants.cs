/*
 * Declares the COM collection of session constants, which can be enumerated, read by position
 * through get_Index, grown with Add from a name and value string, and shrunk with Remove by
 * position.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    [ComImport, Guid("DE8C9116-7ABD-4D9B-92F5-CE7EF94C9699"), TypeLibType(0x1110)]
    public interface ISessionConstants : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator ID; the custom marshaler turns the COM
        /// IEnumVARIANT into the managed IEnumerator that foreach uses.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(0x41)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        SessionConstant get_Index([In] int nIndex);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        SessionConstant Add([In, MarshalAs(UnmanagedType.BStr)] string strName, [In, MarshalAs(UnmanagedType.BStr)] string strValue);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Remove([In] int nIndex);
    }
}
