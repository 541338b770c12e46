/*
 * Wraps a COM collection of named constants: creating the class instantiates the COM object by its
 * GUID, and every extern member forwards to it, so no logic runs in C#. Add builds an entry from a
 * name and a value string and returns it, while get_Index and Remove work by integer position.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;

    [ComImport, Guid("DE8C9117-7ABD-4D9B-92F5-CE7EF94C9699"), ClassInterface(ClassInterfaceType.None)]
    public class SessionConstantsClass : ISessionConstants, SessionConstants, IEnumerable
    {
        /// <summary>
        /// DispId -4 is the COM new-enum slot. The custom marshaler turns the returned enumerator
        /// into an IEnumerator, so foreach works on the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SessionConstant get_Index([In] int nIndex);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SessionConstant Add([In, MarshalAs(UnmanagedType.BStr)] string strName, [In, MarshalAs(UnmanagedType.BStr)] string strValue);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void Remove([In] int nIndex);
    }
}
