/*
 * Declares two COM interfaces, ISession7 (extending ISession6) and ISession8 (extending
 * ISession7), through which managed code drives a session object implemented outside .NET. Every
 * member is an InternalCall stub, so the runtime forwards each call to the COM object, marshaling
 * strings as BSTRs, Array parameters as SAFEARRAYs and the object parameter as a VARIANT.
 * ISession8 repeats the ISession7 member list in the same order with the same DispIds, then
 * appends two loaders. A managed COM interface builds its vtable only from the members it declares
 * itself, so reordering or dropping a repeated member would shift later slots and reach the wrong
 * native method.
 */
namespace ATLAS
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the interface ID the runtime asks the COM object for when a wrapper is cast to
    /// ISession7; an object that does not answer it makes the cast fail with InvalidCastException.
    /// With no InterfaceType attribute the interface is dual, so both vtable position and DispId
    /// matter.
    /// </summary>
    [ComImport, Guid("8BF7EF1D-26A1-46E2-A13C-3EDD2CE0F11C"), TypeLibType(0x10d0)]
    public interface ISession7 : ISession6
    {
        /// <summary>
        /// Declared first, so it takes the first vtable slot after the dispatch methods; the
        /// IParameter argument goes across as an interface pointer and the result comes back
        /// wrapped as a managed object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IParameterDataAccessObject CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
        /// <summary>
        /// The native side returns a BSTR, which the marshaler turns into a managed string for the
        /// caller.
        /// </summary>
        [DispId(1)]
        string Path { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        IParameters Parameters { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(3)]
        Laps Laps { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(4)]
        Markers Markers { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(5)]
        SessionDetails SessionDetails { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(6)]
        double StartTime { [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(7)]
        double EndTime { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// DateTime here is marshaled from the OLE Automation DATE type, so precision and range
        /// follow that format rather than DateTime ticks.
        /// </summary>
        [DispId(8)]
        DateTime TimeOfRecording { [DispId(8), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(9)]
        string Version { [DispId(9), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10)]
        int SessionMajorVersion { [DispId(10), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(11)]
        int SessionMinorVersion { [DispId(11), MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// The order of attributes inside the brackets differs from the neighbouring getters, but
        /// attribute order has no effect on the binding.
        /// </summary>
        [DispId(12)]
        int SessionBuildNumber { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] get; }

        /// <summary>
        /// bool results in COM interop marshal as VARIANT_BOOL by default, so nonzero native values
        /// arrive as true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)]
        bool Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x66)]
        bool SaveSessionDetails();

        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)]
        bool LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68)]
        void UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x69)]
        bool HaveSessionDetailsChanged();

        /// <summary>
        /// The data array is passed by reference as a SAFEARRAY and marked input-only, so the
        /// caller must supply a variable, not an expression.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6a)]
        void AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6b)]
        void AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [DispId(0x6c), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// The samples themselves are not in the argument list; the call names them through
        /// strSharedMemID and nByteOffset, with nSamples as the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6d)]
        void AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        /// <summary>
        /// DispId 110 written in decimal is 0x6e, which fits between 0x6d above and 0x6f below, so
        /// the numbering stays contiguous.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
        void RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [DispId(0x6f), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [DispId(0x70)]
        double CoverageCursor { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x70)] get; }

        [DispId(0x71)]
        ISessionEvents Events { [DispId(0x71), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The session files travel as a VARIANT passed by reference, so the argument must be an
        /// object variable holding something the native side can read from a VARIANT.
        /// </summary>
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// Unlike AddDataArray, timestamps come in their own SAFEARRAY beside the values, with
        /// dwSamples given separately as the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x73)]
        void AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        [DispId(0x74)]
        SessionConstants SessionConstants { [DispId(0x74), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x75), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [DispId(0x76)]
        double LastPacketTime { [DispId(0x76), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x77)]
        IVTSStatus VTSStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x77)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// Extends ISession7 under its own interface ID; a wrapper cast to ISession8 succeeds only if
    /// the COM object answers this Guid.
    /// </summary>
    [ComImport, Guid("0FB7A18B-3EDB-4BEF-AE50-F6598CCD9674"), TypeLibType(0x10d0)]
    public interface ISession8 : ISession7
    {
        /// <summary>
        /// The redeclaration hides the ISession7 member of the same signature, so calls through an
        /// ISession8 reference bind here and use this interface's vtable slot; the matching DispId
        /// keeps late-bound callers on the same member.
        /// </summary>
        [DispId(100), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IParameterDataAccessObject CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
        [DispId(1)]
        string Path { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        IParameters Parameters { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(3)]
        Laps Laps { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(4)]
        Markers Markers { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(5)]
        SessionDetails SessionDetails { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(6)]
        double StartTime { [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(7)]
        double EndTime { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(8)]
        DateTime TimeOfRecording { [DispId(8), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(9)]
        string Version { [DispId(9), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10)]
        int SessionMajorVersion { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; }

        [DispId(11)]
        int SessionMinorVersion { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }

        [DispId(12)]
        int SessionBuildNumber { [DispId(12), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
        bool Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        bool SaveSessionDetails();

        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)]
        bool LockSessionDetails();

        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x69)]
        bool HaveSessionDetailsChanged();

        [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall)]
        void AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [DispId(0x6b), MethodImpl(MethodImplOptions.InternalCall)]
        void AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6c)]
        void RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6d)]
        void AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [DispId(110), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [DispId(0x6f), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Same DispId 0x70 as in ISession7, so IDispatch calls resolve identically through either
        /// interface.
        /// </summary>
        [DispId(0x70)]
        double CoverageCursor { [DispId(0x70), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x71)]
        ISessionEvents Events { [DispId(0x71), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Same VARIANT-by-reference marshaling as the ISession7 declaration; changing MarshalAs
        /// here alone would make the two interfaces send different types for one native method.
        /// </summary>
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x73)]
        void AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        [DispId(0x74)]
        SessionConstants SessionConstants { [DispId(0x74), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x75)]
        void SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Kept in the same position relative to its neighbours as in ISession7 so that the slots
        /// of every later member line up.
        /// </summary>
        [DispId(0x76)]
        double LastPacketTime { [DispId(0x76), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(0x77)]
        IVTSStatus VTSStatus { [DispId(0x77), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// First member beyond the ISession7 set, so it takes the vtable slot after VTSStatus;
        /// DispId 120 is 0x78, the next number after 0x77. lVersion is passed as a plain 32-bit
        /// integer.
        /// </summary>
        [DispId(120), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        /// <summary>
        /// DispId 0x79 (121) follows on from LoadWithSSV, and this is the last slot, so new members
        /// must be added after it to keep existing slots unchanged.
        /// </summary>
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);
    }
}
