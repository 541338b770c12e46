/*
 * Declares COM interop interfaces for parameter metadata and sample data, so managed code can call
 * a COM component through runtime callable wrappers. IParameter5 exposes a parameter's
 * descriptive, display, warning and conversion properties. IParameter6 extends IParameter5 and
 * redeclares six of its methods with the same dispatch IDs. IParameterDataAccessObject stands
 * apart and exchanges sample data as VARIANT-marshalled objects, which callers must cast to
 * whatever type the component places in them. Each interface is ComImport, so the order of its
 * members fixes its vtable slots, and members must not be reordered, inserted or removed unless
 * the COM type changes the same way.
 */
namespace ATLAS
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Casting a COM object to this type makes the runtime query for this GUID, and the cast throws
    /// InvalidCastException if the object does not answer to it.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B6E69A85-8504-49C9-9633-19D8EEE9B046")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(4304)]
    public interface IParameter6 : ATLAS.IParameter5
    {
        
        /// <summary>
        /// Passes nSamples and a by-reference VARIANT in, and returns another VARIANT. DispId 100
        /// matches GetValueText on IParameter5, so a late-bound call by ID names the same member on
        /// both interfaces.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(100)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        object GetValueText([System.Runtime.InteropServices.InAttribute()] int nSamples, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object afData);
        
        /// <summary>
        /// Returns sixteen values in one call. The display, warning and physical limits come back
        /// as double here, while the matching IParameter5 properties such as DisplayMax are float
        /// and carry only single precision.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetProperties([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pIdentifier, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pDescription, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pUnits, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [System.Runtime.InteropServices.ComAliasNameAttribute("ATLAS.EParameterDataSource")] out ATLAS.EParameterDataSource peDataSource, out ATLAS.EYScaleMode peYScaleMode, out bool pbInterpolate);
        
        /// <summary>
        /// Both outputs arrive as VARIANT-wrapped objects that the caller must cast, and an int
        /// result comes back alongside them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetTextEnumerations([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object adfEnumValues, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object astrEnumStrings);
        
        /// <summary>
        /// GetDistribution and SetDistribution are a get/set pair over the same two ints. Their
        /// DispIds, 21 and 22, equal 0x15 and 0x16 on IParameter5.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetDistribution(out int pnMin, out int pnMax);
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDistribution([System.Runtime.InteropServices.InAttribute()] int nMin, [System.Runtime.InteropServices.InAttribute()] int nMax);
        
        /// <summary>
        /// DispId 27 is the decimal form of the 0x1b that IParameter5 uses for this method. All six
        /// coefficients are out doubles, so a caller receives them together.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRationalConversionCoeffs(out double pCoeff1, out double pCoeff2, out double pCoeff3, out double pCoeff4, out double pCoeff5, out double pCoeff6);
    }

	#region IParameter5

	/// <summary>
	/// DispIds here run from 1 to 0x1c, with GetValueText at 100. Mixing decimal and hex literals
	/// does not change the values: 0x10 is 16 and 0x1b is 27.
	/// </summary>
	[ComImport, TypeLibType(4304), Guid("B122EAEC-8F28-4AEF-A89E-3D5232760867")]
	public interface IParameter5 : IParameter4
	{
		/// <summary>
		/// Identifier and Description are get-only, while Name, Units and Format also have setters
		/// whose strings are marshalled as BSTR.
		/// </summary>
		[DispId(1)]
		string Identifier { [DispId(1), MethodImplAttribute(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get; }
		[DispId(2)]
		string Name { get; [param: In, MarshalAs(UnmanagedType.BStr)][DispId(2)]
		set; }
		[DispId(3)]
		string Description { get; }
		[DispId(4)]
		string Units { get; [param: In, MarshalAs(UnmanagedType.BStr)][DispId(4)]
		set; }
		[DispId(5)]
		string Format { get; [param: In, MarshalAs(UnmanagedType.BStr)][DispId(5)]
		set; }
		/// <summary>
		/// The display and warning limits are settable float pairs, but the physical limits below
		/// them are get-only.
		/// </summary>
		[DispId(6)]
		float DisplayMax { get; [param: In][DispId(6)]
		set; }
		[DispId(7)]
		float DisplayMin { get; [param: In][DispId(7)]
		set; }
		[DispId(8)]
		float WarningMax { get; [param: In][DispId(8)]
		set; }
		[DispId(9)]
		float WarningMin { get; [param: In][DispId(9)]
		set; }
		[DispId(10)]
		float PhysicalMax { get; }
		[DispId(11)]
		float PhysicalMin { get; }
		[DispId(12)]
		double Frequency { get; }
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetValueText([In] int nSamples, [In, MarshalAs(UnmanagedType.Struct)] ref object afData);
		/// <summary>
		/// ComAliasName records the type library alias for the enum, both on the property and on
		/// its getter's return value.
		/// </summary>
		[DispId(13), ComAliasName("ATLAS.EParameterDataSource")]
		EParameterDataSource DataSource { [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
		[return: ComAliasName("ATLAS.EParameterDataSource")]
		get; }
		/// <summary>
		/// Comes back as a COM interface pointer wrapped as IParameters. The wrapper holds a COM
		/// reference until it is released or collected.
		/// </summary>
		[DispId(14)]
		IParameters DataSourceParameters { [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get; }
		[DispId(15)]
		double MaxFrequency { get; }
		[DispId(0x10)]
		double MinFrequency { get; }
		[DispId(0x11)]
		EYScaleMode YScale { get; [param: In][DispId(0x11)]
		set; }
		[DispId(0x12)]
		bool Interpolate { get; [DispId(0x12)][param: In]
		set; }
		/// <summary>
		/// 0x13 equals 19, the same ID that IParameter6 gives its GetProperties.
		/// </summary>
		[DispId(0x13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetProperties([MarshalAs(UnmanagedType.BStr)] out string pIdentifier, [MarshalAs(UnmanagedType.BStr)] out string pName, [MarshalAs(UnmanagedType.BStr)] out string pDescription, [MarshalAs(UnmanagedType.BStr)] out string pUnits, [MarshalAs(UnmanagedType.BStr)] out string pFormat, out double pdfDisplayMax, out double pdfDisplayMin, out double pdfWarningMax, out double pdfWarningMin, out double pdfPhysicalMax, out double pdfPhysicalMin, out double pdfMaxFrequency, out double pdfMinFrequency, [ComAliasName("ATLAS.EParameterDataSource")] out EParameterDataSource peDataSource, out EYScaleMode peYScaleMode, out bool pbInterpolate);
		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetTextEnumerations([MarshalAs(UnmanagedType.Struct)] out object adfEnumValues, [MarshalAs(UnmanagedType.Struct)] out object astrEnumStrings);
		[DispId(0x15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDistribution(out int pnMin, out int pnMax);
		[DispId(0x16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDistribution([In] int nMin, [In] int nMax);
		/// <summary>
		/// DataType, DataBitMask, ErrorBitMask and ConversionType are get-only strings, not enums,
		/// so callers compare text values.
		/// </summary>
		[DispId(0x17)]
		string DataType { get; }
		[DispId(0x18)]
		string DataBitMask { get; }
		[DispId(0x19)]
		string ErrorBitMask { get; }
		[DispId(0x1a)]
		string ConversionType { get; }
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)]
		void GetRationalConversionCoeffs(out double pCoeff1, out double pCoeff2, out double pCoeff3, out double pCoeff4, out double pCoeff5, out double pCoeff6);
		/// <summary>
		/// At 0x1c, which is 28, this is the highest DispId below 100 on this interface.
		/// </summary>
		[DispId(0x1c)]
		int ChannelId { get; }
	}
	#endregion

	#region IParameterDataAccessObject

	/// <summary>
	/// Not part of the IParameter inheritance chain. A caller reaches it by casting a COM object
	/// that answers to this GUID.
	/// </summary>
	[Guid("3C250CC0-6CC9-11D2-9457-00004B48467E"), ComImport, TypeLibType(4304)]
	public interface IParameterDataAccessObject
	{
		/// <summary>
		/// Interpolate, SampleTime and SampleMode are the only read-write members here, with
		/// DispIds 1 to 3.
		/// </summary>
		[DispId(1)]
		bool Interpolate { get; [DispId(1)][param: In]
		set; }
		[DispId(2)]
		double SampleTime { get; [DispId(2)][param: In]
		set; }
		[DispId(3)]
		ESampleMode SampleMode { get; [DispId(3)][param: In]
		set; }
		/// <summary>
		/// Takes a sample count and returns data and status as VARIANTs. The status output carries
		/// OptionalAttribute, which lets late-bound callers leave it out.
		/// </summary>
		[DispId(100), MethodImpl(MethodImplOptions.InternalCall)]
		void GetNextData([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus);
		/// <summary>
		/// Has the same shape as GetNextData plus an optional time output. GetPrevSamples below has
		/// an identical parameter list.
		/// </summary>
		[DispId(0x65)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetNextSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);
		/// <summary>
		/// Takes a start time and a duration rather than an end time, unlike GetSamples and
		/// GetSampleCount. The maximum, minimum and mean are required outputs, while the time and
		/// status of each extreme are optional.
		/// </summary>
		[DispId(0x66)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDataStats([In] double dfStartTime, [In] double dfDuration, [MarshalAs(UnmanagedType.Struct)] out object pfMaxValue, [MarshalAs(UnmanagedType.Struct)] out object pfMinValue, [MarshalAs(UnmanagedType.Struct)] out object pfMeanValue, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMaxTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMaxStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMinTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMinStatus);
		[DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)]
		void Goto([In] double dfTime);
		/// <summary>
		/// Each MATLAB-suffixed method takes only a sample count and hands its result back as a
		/// single VARIANT return value instead of out parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(0x68)]
		object GetNextSamplesMATLAB([In] int nSamples);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x69)]
		void GetPrevSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [MarshalAs(UnmanagedType.Struct), Optional] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);
		/// <summary>
		/// Takes nMaxSamples plus an explicit start and end time, returns an int, and marks all
		/// three outputs optional.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x6a)]
		int GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Out, MarshalAs(UnmanagedType.Struct), Optional] out object adfData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out object adfTime);
		/// <summary>
		/// Takes the same time range as GetSamples but returns only an int, with no data outputs.
		/// </summary>
		[DispId(0x6b), MethodImpl(MethodImplOptions.InternalCall)]
		int GetSampleCount([In] double dfStartTime, [In] double dfEndTime);
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x6c)]
		object GetNextDataMATLAB([In] int nSamples);
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x6d)]
		object GetNextSamplesOnlyMATLAB([In] int nSamples);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(0x6e)]
		object GetNextDataOnlyMATLAB([In] int nSamples);
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(0x6f), MethodImpl(MethodImplOptions.InternalCall)]
		object GetNextSamplesStatusMATLAB([In] int nSamples);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x70)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetNextSampleTimesMATLAB([In] int nSamples);
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x71)]
		object GetNextDataStatusMATLAB([In] int nSamples);
		/// <summary>
		/// Adds a double dDiff after the count. GetPrevDiffSamples below uses the same layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0x72)]
		void GetNextDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Out, MarshalAs(UnmanagedType.Struct), Optional] out object adfTime);
		[DispId(0x73), MethodImpl(MethodImplOptions.InternalCall)]
		void GetPrevDiffSamples([In] int nSamples, [In] double dDiff, [Out, MarshalAs(UnmanagedType.Struct)] out object afData, [Out, MarshalAs(UnmanagedType.Struct), Optional] out object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out object adfTime);
		/// <summary>
		/// The only method on this interface that returns bool. Over a start and end time it fills
		/// three VARIANT outputs and an int length.
		/// </summary>
		[DispId(0x74), MethodImpl(MethodImplOptions.InternalCall)]
		bool GetSequentialData([In] double dStartTime, [In] double dEndTime, [MarshalAs(UnmanagedType.Struct)] out object awData, [Out, MarshalAs(UnmanagedType.Struct)] out object adwSequences, [Out, MarshalAs(UnmanagedType.Struct)] out object awMasks, out int pDataLength);
	}
	#endregion
}
