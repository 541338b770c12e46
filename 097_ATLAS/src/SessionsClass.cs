/*
 * Wraps a COM collection of sessions whose only managed member is enumeration. The object comes
 * from the GUID, and GetEnumerator (DispId -4) is marshalled to an IEnumerator, so foreach is the
 * one way to reach the items from this class.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;

    [ComImport, Guid("23C0AAA5-E748-4F26-AAAD-D2F787A7F106"), ClassInterface(ClassInterfaceType.None)]
    public class SessionsClass : ISessions, Sessions, IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();
    }
}
