/*
 * Wraps a COM collection of user properties, each a name and a value, with every member an extern
 * call into the object created from the GUID. Entries are read and removed by integer position,
 * added by name and value, and enumerated through GetEnumerator (DispId -4).
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;

    [ComImport, Guid("3C250CD4-6CC9-11D2-9457-00004B48467E"), ClassInterface(ClassInterfaceType.None)]
    public class UserPropertiesClass : IUserProperties, UserProperties, IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern UserProperty get_Index([In] int nIndex);

        /// <summary>
        /// Value is marshalled as a VARIANT, so any type COM can carry in a VARIANT may be passed.
        /// The new UserProperty is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern UserProperty Add([In, MarshalAs(UnmanagedType.BStr)] string strName, [In, MarshalAs(UnmanagedType.Struct)] object Value);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void Remove([In] int nIndex);
    }
}
