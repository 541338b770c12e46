/*
 * Declares two COM interfaces through which managed code reads and sets the properties of a
 * parameter object in the ATLAS COM server, and reads its conversion settings. Neither interface
 * has a managed body. Each is marked ComImport, so every call goes through a runtime callable
 * wrapper to the COM object that supports the interface GUID. IParameter4 extends IParameter3 and
 * repeats every IParameter3 member in the same order before adding five of its own, because for an
 * imported interface the runtime builds vtable slots only from the members written in that
 * interface, in declaration order. Callers can make early-bound vtable calls or late-bound
 * IDispatch calls, and IDispatch matches members by their DispId values, not by their names.
 */
namespace ATLAS {
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// These attributes bind IParameter3 to its COM interface ID. The type library flags mark it as
    /// dual and dispatchable, hidden from object browsers, and non-extensible, so it cannot gain
    /// members at run time.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("B0B77D8A-88B0-486A-BE10-AF7430E03B3C")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IParameter3 : IParameter2 {
        /// <summary>
        /// Identifier is read-only because only a getter is declared, so assigning to it does not
        /// compile. Name, Units and Format below each pair a setter with their getter under the
        /// same DispId, which is how IDispatch keeps property get and put together.
        /// </summary>
        [DispId(1)]
        string Identifier {
            // The server returns a BSTR, which the marshaler converts to a managed string and then
            // frees, so the caller never handles the COM buffer.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Name can be both read and written. Its getter and setter share DispId 2 and differ only
        /// in the kind of IDispatch invoke.
        /// </summary>
        [DispId(2)]
        string Name {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // The In attribute passes the value one way only. The server receives a BSTR made from
            // the managed string, and nothing is copied back into the caller's string after the
            // call.
            [DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(3)]
        string Description {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(3)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Units and Format follow the same read-write BSTR pattern as Name, but Description above
        /// has no setter.
        /// </summary>
        [DispId(4)]
        string Units {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(4)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(4)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(5)]
        string Format {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(5)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// The display and warning limits are single-precision floats that can be read and written.
        /// Nothing in the declaration ties DisplayMin to DisplayMax, or WarningMin to WarningMax,
        /// so any order between a pair is up to the server.
        /// </summary>
        [DispId(6)]
        float DisplayMax {
            [DispId(6)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(6)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(7)]
        float DisplayMin {
            [DispId(7)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(7)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(8)]
        float WarningMax {
            [DispId(8)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(8)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(9)]
        float WarningMin {
            [DispId(9)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(9)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// PhysicalMax and PhysicalMin are get-only, so managed code can read the physical range
        /// but cannot change it through this interface.
        /// </summary>
        [DispId(10)]
        float PhysicalMax {
            [DispId(10)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(11)]
        float PhysicalMin {
            [DispId(11)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Frequency, and the MaxFrequency and MinFrequency pair below, come back as double rather
        /// than as float like the limits above.
        /// </summary>
        [DispId(12)]
        double Frequency {
            [DispId(12)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// DispId 100 is out of numeric order, but that does not matter. Vtable calls use the
        /// declaration position and IDispatch calls use the id, so moving this declaration would
        /// shift every later slot. The return value and afData both travel as VARIANTs, because
        /// UnmanagedType.Struct on object means VARIANT. Because afData is passed by reference, the
        /// server may replace it, and the caller sees the new value after the call returns.
        /// </summary>
        [DispId(100)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetValueText([In()] int nSamples, [In()] [MarshalAs(UnmanagedType.Struct)] ref object afData);
        
        /// <summary>
        /// ComAliasName only records the ATLAS.EParameterDataSource alias from the type library.
        /// The value itself is marshaled as the underlying enum.
        /// </summary>
        [DispId(13)]
        [System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")]
        EParameterDataSource DataSource {
            [DispId(13)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")]
            get;
        }
        
        /// <summary>
        /// The result comes back as a COM interface pointer and is wrapped in its own runtime
        /// callable wrapper. A null pointer from the server reaches the caller as null.
        /// </summary>
        [DispId(14)]
        IParameters DataSourceParameters {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(14)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// MaxFrequency and MinFrequency are get-only doubles, so no caller can change the
        /// frequency bounds through this interface.
        /// </summary>
        [DispId(15)]
        double MaxFrequency {
            [DispId(15)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(16)]
        double MinFrequency {
            [DispId(16)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// YScale and Interpolate can both be read and written. YScale has no ComAliasName, so it
        /// is declared directly as the EYScaleMode enum.
        /// </summary>
        [DispId(17)]
        EYScaleMode YScale {
            [DispId(17)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(17)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// The bool uses the default COM mapping for dual interfaces, which is VARIANT_BOOL, in
        /// both the getter and the setter.
        /// </summary>
        [DispId(18)]
        bool Interpolate {
            [DispId(18)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(18)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Fetches the sixteen descriptive values in one cross-boundary call instead of sixteen
        /// property reads, each through an out parameter in the order listed. The range limits
        /// arrive here as double even though the matching properties are float, so code that mixes
        /// the two sources works with different numeric types. The five strings come back as BSTRs,
        /// which the marshaler converts and frees.
        /// </summary>
        [DispId(19)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetProperties([MarshalAs(UnmanagedType.BStr)] out string pIdentifier, [MarshalAs(UnmanagedType.BStr)] out string pName, [MarshalAs(UnmanagedType.BStr)] out string pDescription, [MarshalAs(UnmanagedType.BStr)] out string pUnits, [MarshalAs(UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")] out EParameterDataSource peDataSource, out EYScaleMode peYScaleMode, out bool pbInterpolate);
        
        /// <summary>
        /// Returns an int and hands back two VARIANTs, one through each out parameter. The
        /// declaration fixes neither the meaning of the int nor the element types inside the two
        /// objects, so the caller has to inspect both objects at run time before using them.
        /// </summary>
        [DispId(20)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetTextEnumerations([MarshalAs(UnmanagedType.Struct)] out object adfEnumValues, [MarshalAs(UnmanagedType.Struct)] out object astrEnumStrings);
        
        /// <summary>
        /// GetDistribution and SetDistribution exchange the same pair of ints, minimum first and
        /// maximum second. Here both values come back through out parameters.
        /// </summary>
        [DispId(21)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetDistribution(out int pnMin, out int pnMax);
        
        /// <summary>
        /// Both arguments are passed by value with In, so SetDistribution cannot report any
        /// adjustment back to the caller. Call GetDistribution afterwards to see what the server
        /// kept.
        /// </summary>
        [DispId(22)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDistribution([In()] int nMin, [In()] int nMax);
    }
    
    /// <summary>
    /// IParameter4 has its own interface ID. If a COM object does not support this GUID, casting
    /// its wrapper to IParameter4 throws InvalidCastException, even when the object supports
    /// IParameter3.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("44665AFE-09B0-4B56-BD05-CD999A19DD17")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IParameter4 : IParameter3 {
        /// <summary>
        /// Members 1 to 22 repeat IParameter3 exactly, with the same order, types, marshaling and
        /// DispIds, so the first slots of this interface have the same layout as IParameter3.
        /// Changing any of these members in only one of the two interfaces would send vtable calls
        /// to the wrong slot.
        /// </summary>
        [DispId(1)]
        string Identifier {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(2)]
        string Name {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(3)]
        string Description {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(3)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(4)]
        string Units {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(4)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(4)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(5)]
        string Format {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(5)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(6)]
        float DisplayMax {
            [DispId(6)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(6)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(7)]
        float DisplayMin {
            [DispId(7)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(7)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(8)]
        float WarningMax {
            [DispId(8)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(8)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(9)]
        float WarningMin {
            [DispId(9)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(9)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(10)]
        float PhysicalMax {
            [DispId(10)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(11)]
        float PhysicalMin {
            [DispId(11)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(12)]
        double Frequency {
            [DispId(12)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// GetValueText keeps the same position as in IParameter3 despite its DispId of 100,
        /// because slot position comes from declaration order.
        /// </summary>
        [DispId(100)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetValueText([In()] int nSamples, [In()] [MarshalAs(UnmanagedType.Struct)] ref object afData);
        
        [DispId(13)]
        [System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")]
        EParameterDataSource DataSource {
            [DispId(13)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")]
            get;
        }
        
        [DispId(14)]
        IParameters DataSourceParameters {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(14)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(15)]
        double MaxFrequency {
            [DispId(15)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(16)]
        double MinFrequency {
            [DispId(16)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(17)]
        EYScaleMode YScale {
            [DispId(17)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(17)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        [DispId(18)]
        bool Interpolate {
            [DispId(18)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [DispId(18)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// This is the same signature as in IParameter3. Reordering its out parameters here would
        /// change which value each one receives.
        /// </summary>
        [DispId(19)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetProperties([MarshalAs(UnmanagedType.BStr)] out string pIdentifier, [MarshalAs(UnmanagedType.BStr)] out string pName, [MarshalAs(UnmanagedType.BStr)] out string pDescription, [MarshalAs(UnmanagedType.BStr)] out string pUnits, [MarshalAs(UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")] out EParameterDataSource peDataSource, out EYScaleMode peYScaleMode, out bool pbInterpolate);
        
        [DispId(20)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetTextEnumerations([MarshalAs(UnmanagedType.Struct)] out object adfEnumValues, [MarshalAs(UnmanagedType.Struct)] out object astrEnumStrings);
        
        [DispId(21)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetDistribution(out int pnMin, out int pnMax);
        
        [DispId(22)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDistribution([In()] int nMin, [In()] int nMax);
        
        /// <summary>
        /// The members from here on are new in IParameter4. They come after all the repeated
        /// members, so the repeated slots keep their positions. DataType, DataBitMask, ErrorBitMask
        /// and ConversionType are all get-only strings.
        /// </summary>
        [DispId(23)]
        string DataType {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(23)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// The bit masks come back as text rather than as integers, so a caller has to convert them
        /// before doing any bitwise test.
        /// </summary>
        [DispId(24)]
        string DataBitMask {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(24)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(25)]
        string ErrorBitMask {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(25)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispId(26)]
        string ConversionType {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(26)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Returns six doubles through out parameters, in the order listed. The declaration does
        /// not say how the six values combine, and it does not link them to the ConversionType
        /// string.
        /// </summary>
        [DispId(27)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRationalConversionCoeffs(out double pCoeff1, out double pCoeff2, out double pCoeff3, out double pCoeff4, out double pCoeff5, out double pCoeff6);
    }
}
