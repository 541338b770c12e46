/*
 * Declares managed views of COM dual interfaces so .NET code can drive an external component
 * through its GUIDs and DispIds: a session with path, time and version properties and calls that
 * load, lock or change data, a per-parameter reader that fetches samples and statistics, and a
 * parameter collection that can be enumerated, indexed and edited. ISession ties them together by
 * returning an IParameters collection and by creating a data-access object from an IParameter. The
 * runtime wraps the COM object that implements each interface, so the shapes declared here must
 * match that object's layout exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace ATLAS
{
    /// <summary>
    /// ComImport with InterfaceIsDual makes the runtime build the vtable from declaration order, so
    /// reordering, inserting or removing members breaks calls even though DispIds still serve late
    /// binding. PreserveSig is not set, so a failing HRESULT surfaces as a managed exception and
    /// each declared return value is the method's retval.
    /// </summary>
    [ComImport, Guid("3C250CBE-6CC9-11D2-9457-00004B48467E"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISession
    {
        /// <summary>
        /// The BSTR results are converted into managed strings by the marshaller.
        /// </summary>
        [DispId(1)]
        string Path { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Casting the returned object to IParameters2 to reach Refresh issues a QueryInterface,
        /// and it throws InvalidCastException if the COM object does not support that interface.
        /// </summary>
        [DispId(2)]
        IParameters Parameters { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(3)]
        Laps Laps { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(4)]
        Markers Markers { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(5)]
        SessionDetails SessionDetails { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(6)]
        double StartTime { get; }
        [DispId(7)]
        double EndTime { get; }
        /// <summary>
        /// DateTime here is converted from an OLE Automation DATE rather than read as native ticks.
        /// </summary>
        [DispId(8)]
        DateTime TimeOfRecording { get; }
        [DispId(9)]
        string Version { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(10)]
        int SessionMajorVersion { get; }
        [DispId(11)]
        int SessionMinorVersion { get; }
        [DispId(12)]
        int SessionBuildNumber { get; }

        /// <summary>
        /// The result is typed as the base data-access interface, so the sample-reading methods
        /// below need a cast to IParameterDataAccessObject2, which goes through QueryInterface in
        /// the same way.
        /// </summary>
        [DispId(100)]
        IParameterDataAccessObject CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
        /// <summary>
        /// A bool in a COM interface is marshalled as VARIANT_BOOL by default, so a false return
        /// and a thrown exception are two separate outcomes a caller must handle.
        /// </summary>
        [DispId(101)]
        bool Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);
        [DispId(102)]
        bool SaveSessionDetails();
        [DispId(103)]
        bool LockSessionDetails();
        [DispId(104)]
        void UnlockSessionDetails();
        [DispId(105)]
        bool HaveSessionDetailsChanged();

        [DispId(106)]
        void AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);
        [DispId(107)]
        void AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);
        [DispId(108)]
        void RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);
        /// <summary>
        /// Sample counts and byte offsets are Int32, so values above Int32.MaxValue cannot be
        /// passed in either this method or RemoveSharedData.
        /// </summary>
        [DispId(109)]
        void AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] Int32 nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] Int32 nByteOffset);
        [DispId(110)]
        void RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] Int32 nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] Int32 nByteOffset);
        [DispId(111)]
        bool LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [DispId(112)]
        double CoverageCursor { get; }
        [DispId(113)]
        ISessionEvents Events { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// Outputs come back as VARIANTs in object out-parameters, so callers must cast each result to
    /// the type the COM object stored in it. C# still requires an argument for every Optional out
    /// parameter, while late-bound callers may leave them out.
    /// </summary>
    [ComImport, Guid("E7CDC076-EF6B-4A77-A280-80AAEBC3BB7D"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IParameterDataAccessObject2 : IParameterDataAccessObject
    {
        [DispId(100)]
        void GetNextData([In] Int32 nSamples, [Out, MarshalAs(UnmanagedType.Struct)] out Object afData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus);
        [DispId(101)]
        void GetNextSamples([In] Int32 nSamples, [Out, MarshalAs(UnmanagedType.Struct)] out Object afData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfTime);
        [DispId(102)]
        void GetDataStats([In] double dfStartTime, [In] double dfDuration, [Out, MarshalAs(UnmanagedType.Struct)] out Object pfMaxValue, [Out, MarshalAs(UnmanagedType.Struct)] out Object pfMinValue, [Out, MarshalAs(UnmanagedType.Struct)] out Object pfMeanValue, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object pdfMaxTime, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object peMaxStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object pdfMinTime, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object peMinStatus);
        [DispId(103)]
        void Goto([In] double dfTime);
        /// <summary>
        /// The MATLAB-suffixed methods return their whole result as one VARIANT return value rather
        /// than through out parameters, so the caller must unpack that object itself.
        /// </summary>
        [DispId(104)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextSamplesMATLAB([In] int nSamples);
        [DispId(105)]
        void GetPrevSamples([In] Int32 nSamples, [Out, MarshalAs(UnmanagedType.Struct)] out Object afData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfTime);
        [DispId(106)]
        int GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfTime);
        [DispId(107)]
        int GetSampleCount([In] double dfStartTime, [In] double dfEndTime);
        [DispId(108)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextDataMATLAB([In] int nSamples);
        [DispId(109)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextSamplesOnlyMATLAB([In] int nSamples);
        [DispId(110)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextDataOnlyMATLAB([In] int nSamples);
        [DispId(111)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextSamplesStatusMATLAB([In] int nSamples);
        [DispId(112)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextSampleTimesMATLAB([In] int nSamples);
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetNextDataStatusMATLAB([In] int nSamples);
        [DispId(114)]
        void GetNextDiffSamples([In] Int32 nSamples, [In] double dDiff, [Out, MarshalAs(UnmanagedType.Struct)] out Object afData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfTime);
        [DispId(115)]
        void GetPrevDiffSamples([In] Int32 nSamples, [In] double dDiff, [Out, MarshalAs(UnmanagedType.Struct)] out Object afData, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object aeDataStatus, [Optional, Out, MarshalAs(UnmanagedType.Struct)] out Object adfTime);
        [DispId(116)]
        bool GetSequentialData([In] double dStartTime, [In] double dEndTime, [Out, MarshalAs(UnmanagedType.Struct)] out Object awData, [Out, MarshalAs(UnmanagedType.Struct)] out Object adwSequences, [Out, MarshalAs(UnmanagedType.Struct)] out Object awMasks, out Int32 pDataLength);
        /// <summary>
        /// Unlike the other readers, this method's outputs are typed as plain double and UInt16 out
        /// parameters rather than VARIANTs, and its return value is a 32-bit integer.
        /// </summary>
        [DispId(117)]
        Int32 GetSamplesNonVariant([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, out double adfData, out UInt16 aeDataStatus, out double adfTime);
    }

    /// <summary>
    /// Deriving from IEnumerable lets foreach walk the collection through the enumerator declared
    /// below.
    /// </summary>
    [ComImport, Guid("3C250CBA-6CC9-11D2-9457-00004B48467E"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IParameters : IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, the standard automation id for _NewEnum. The custom
        /// marshaler wraps the IEnumVARIANT that the COM object returns as a managed IEnumerator.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes this string indexer the default member, so late-bound callers reach it
        /// without naming it. get_Index is the separate lookup by integer position.
        /// </summary>
        [DispId(0)]
        IParameter this[[In, MarshalAs(UnmanagedType.BStr)] string strIndex] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(1)]
        Int32 Count { [DispId(1)] get; }
        [DispId(10)]
        IParameter get_Index([In] Int32 nIndex);
        /// <summary>
        /// These two flags are read and written as VARIANT_BOOL.
        /// </summary>
        [DispId(11)]
        bool ShowSlowRowParameters { get; set; }
        [DispId(12)]
        bool ShowChannelParameters { get; set; }
        /// <summary>
        /// Add sends the id, name, description, physical minimum and maximum and a groups string as
        /// one call and returns the resulting IParameter.
        /// </summary>
        [DispId(100)]
        IParameter Add([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In, MarshalAs(UnmanagedType.BStr)] string strParamName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In] double dfPhysicalMin, [In] double dfPhysicalMax, [In, MarshalAs(UnmanagedType.BStr)] string strGroups);
        [DispId(101)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string strParamID);
    }

    /// <summary>
    /// IParameters2 restates every IParameters member with new, in the same order and with the same
    /// DispIds, because a ComImport interface's vtable holds only the members it declares itself.
    /// That puts Refresh in the slot after Remove, so if either list changes the other must change
    /// in step.
    /// </summary>
    [ComImport, Guid("841B772E-6CDF-4153-B655-AD3FC869FE39"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IParameters2 : IParameters
    {
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        [DispId(0)]
        new IParameter this[[In, MarshalAs(UnmanagedType.BStr)] string strIndex] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(1)]
        new Int32 Count { [DispId(1)] get; }
        [DispId(10)]
        new IParameter get_Index([In] Int32 nIndex);
        [DispId(11)]
        new bool ShowSlowRowParameters { get; set; }
        [DispId(12)]
        new bool ShowChannelParameters { get; set; }
        [DispId(100)]
        new IParameter Add([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In, MarshalAs(UnmanagedType.BStr)] string strParamName, [In, MarshalAs(UnmanagedType.BStr)] string strDescription, [In] double dfPhysicalMin, [In] double dfPhysicalMax, [In, MarshalAs(UnmanagedType.BStr)] string strGroups);
        [DispId(101)]
        new void Remove([In, MarshalAs(UnmanagedType.BStr)] string strParamID);
        /// <summary>
        /// Refresh is the only member IParameters2 adds to the restated base members.
        /// </summary>
        [DispId(102)]
        void Refresh();
    }

}
