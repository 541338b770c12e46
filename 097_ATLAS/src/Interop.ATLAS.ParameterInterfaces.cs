/*
 * Declares the managed view of two dual COM interfaces that describe a parameter: its text labels,
 * its display, warning and physical limits, its sampling frequencies, its data source and its
 * plotting options. Every member is marked InternalCall, so a call goes through the runtime's COM
 * wrapper to the native object and no managed body runs. IParameter2 extends IParameter, repeats
 * all of its members with new and the same DispIds, and adds one method for enumeration text. A
 * client can read each property on its own or fetch most of them in one round trip through
 * GetProperties.
 */
namespace ATLAS
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The interface is hidden and non-extensible in the type library. FDual lets clients bind
    /// either through the vtable, in declaration order, or through IDispatch, by the DispId on each
    /// member. Both the member order and the ids must therefore stay as they are.
    /// </summary>
    [Guid("3C250CBC-6CC9-11D2-9457-00004B48467E")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IParameter
    {
        /// <summary>
        /// Identifier is read-only here, while Name below also has a setter. Strings cross the
        /// boundary as BSTRs in both directions.
        /// </summary>
        [DispId(1)]
        string Identifier { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(3)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        string Units { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(5)]
        string Format { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// The four display and warning limits are float properties with setters. The [In] on each
        /// setter marks the value as passed only into the object.
        /// </summary>
        [DispId(6)]
        float DisplayMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In] set; }
        [DispId(7)]
        float DisplayMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [param: In] set; }
        [DispId(8)]
        float WarningMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [param: In] set; }
        [DispId(9)]
        float WarningMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In] set; }
        /// <summary>
        /// PhysicalMax, PhysicalMin and Frequency expose only getters, so these values can be read
        /// but not changed through this interface.
        /// </summary>
        [DispId(10)]
        float PhysicalMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; }
        [DispId(11)]
        float PhysicalMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }
        [DispId(12)]
        double Frequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] get; }
        /// <summary>
        /// DispId 100 breaks the run of 1 to 0x13 used elsewhere. The data argument is a VARIANT
        /// passed by reference, and the result comes back as a VARIANT. The managed caller
        /// therefore receives object and must cast it to whatever type the native side places in
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetValueText([In] int nSamples, [In, MarshalAs(UnmanagedType.Struct)] ref object afData);
        /// <summary>
        /// ComAliasName records the type library alias for the enum so that tools can map it back;
        /// the value is read-only.
        /// </summary>
        [DispId(13), ComAliasName("ATLAS.EParameterDataSource")]
        EParameterDataSource DataSource { [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] [return: ComAliasName("ATLAS.EParameterDataSource")] get; }
        /// <summary>
        /// Returns an IParameters object marshalled as an interface pointer, so the caller holds a
        /// runtime callable wrapper to it.
        /// </summary>
        [DispId(14)]
        IParameters DataSourceParameters { [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(15)]
        double MaxFrequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] get; }
        /// <summary>
        /// The DispIds continue in hexadecimal here: 0x10 is 16, following 15 above.
        /// </summary>
        [DispId(0x10)]
        double MinFrequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] get; }
        [DispId(0x11)]
        EYScaleMode YScale { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] [param: In] set; }
        [DispId(0x12)]
        bool Interpolate { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] [param: In] set; }
        /// <summary>
        /// Fetches sixteen values in a single call instead of one call per property. The limits
        /// arrive as double although the matching properties are float. Frequency has no out
        /// parameter here; only MaxFrequency and MinFrequency do.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        void GetProperties([MarshalAs(UnmanagedType.BStr)] out string pIdentifier, [MarshalAs(UnmanagedType.BStr)] out string pName, [MarshalAs(UnmanagedType.BStr)] out string pDescription, [MarshalAs(UnmanagedType.BStr)] out string pUnits, [MarshalAs(UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [ComAliasName("ATLAS.EParameterDataSource")] out EParameterDataSource peDataSource, out EYScaleMode peYScaleMode, out bool pbInterpolate);
    }

    /// <summary>
    /// Extends IParameter with GetTextEnumerations. The vtable of a ComImport interface holds only
    /// the members declared in it. Every base member is therefore redeclared below with new, in the
    /// same order and with the same DispIds, so the base slots come first and the new method lands
    /// after them.
    /// </summary>
    [Guid("0CDF072C-F9EA-4435-8AB9-23C7222460DB")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IParameter2 : IParameter
    {
        /// <summary>
        /// The redeclared members hide the IParameter ones, and a call through either interface
        /// uses the same DispId on the native object.
        /// </summary>
        [DispId(1)]
        new string Identifier { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        new string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(3)]
        new string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        new string Units { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(5)]
        new string Format { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(6)]
        new float DisplayMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In] set; }
        [DispId(7)]
        new float DisplayMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [param: In] set; }
        [DispId(8)]
        new float WarningMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] [param: In] set; }
        [DispId(9)]
        new float WarningMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In] set; }
        [DispId(10)]
        new float PhysicalMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; }
        [DispId(11)]
        new float PhysicalMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }
        [DispId(12)]
        new double Frequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] get; }
        /// <summary>
        /// Keeps DispId 100 and the VARIANT marshalling of the base declaration, so late-bound
        /// callers see no difference between the two interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        [return: MarshalAs(UnmanagedType.Struct)]
        new object GetValueText([In] int nSamples, [In, MarshalAs(UnmanagedType.Struct)] ref object afData);
        [DispId(13), ComAliasName("ATLAS.EParameterDataSource")]
        new EParameterDataSource DataSource { [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] [return: ComAliasName("ATLAS.EParameterDataSource")] get; }
        [DispId(14)]
        new IParameters DataSourceParameters { [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(15)]
        new double MaxFrequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] get; }
        [DispId(0x10)]
        new double MinFrequency { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] get; }
        [DispId(0x11)]
        new EYScaleMode YScale { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] [param: In] set; }
        [DispId(0x12)]
        new bool Interpolate { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] [param: In] set; }
        /// <summary>
        /// Has the same signature as the base GetProperties; only the order of the attributes
        /// differs, which has no effect.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        new void GetProperties([MarshalAs(UnmanagedType.BStr)] out string pIdentifier, [MarshalAs(UnmanagedType.BStr)] out string pName, [MarshalAs(UnmanagedType.BStr)] out string pDescription, [MarshalAs(UnmanagedType.BStr)] out string pUnits, [MarshalAs(UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [ComAliasName("ATLAS.EParameterDataSource")] out EParameterDataSource peDataSource, out EYScaleMode peYScaleMode, out bool pbInterpolate);
        /// <summary>
        /// Exists only on IParameter2, so a caller holding IParameter needs a cast, which the
        /// runtime turns into a QueryInterface. adfEnumValues and astrEnumStrings come back as two
        /// VARIANTs that the caller must unpack, and the int result is passed straight back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        int GetTextEnumerations([MarshalAs(UnmanagedType.Struct)] out object adfEnumValues, [MarshalAs(UnmanagedType.Struct)] out object astrEnumStrings);
    }
}
