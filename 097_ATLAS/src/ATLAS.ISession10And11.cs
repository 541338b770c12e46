/*
 * Declares two COM-imported interfaces through which managed code drives a native session object:
 * loading sessions from paths or keys, adding and removing parameter data, saving, closing, and
 * reading timing, version and status properties. Every call goes through a runtime callable
 * wrapper that converts strings to BSTRs, object references to interface pointers and failing
 * HRESULTs to exceptions. ISession11 extends ISession10 and redeclares each ISession10 member with
 * the same DispId and signature, then adds Close. The redeclaration is needed because the runtime
 * builds a COM interface's vtable only from the members declared on that interface itself, in
 * declaration order, not from its managed base interfaces.
 */
namespace ATLAS
{
    /// <summary>
    /// ComImport with this Guid makes the runtime treat ISession10 as an existing COM interface.
    /// Casting a COM object to it runs QueryInterface for this IID, and an object that does not
    /// answer throws InvalidCastException, so the IID must stay exactly as written. TypeLibType
    /// 4304 is the sum of TypeLibTypeFlags FDispatchable (4096), FNonExtensible (128), FDual (64)
    /// and FHidden (16). With no InterfaceType attribute the interface is dual, so member order
    /// fixes vtable slots and DispIds serve late-bound IDispatch callers.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("F982D556-F7EF-47EE-BD19-A6F1435CC4AC")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface ISession10 : ISession9
    {
        /// <summary>
        /// Each DispId here must match the one the COM object publishes, because late-bound callers
        /// dispatch by number, not by name. The BStr return means the native side allocates a BSTR,
        /// which the marshaller copies into a managed string and then frees.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string Path { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        /// <summary>
        /// Interface-typed properties such as this one come back as runtime callable wrappers
        /// around native objects. Each wrapper holds a COM reference until it is collected or
        /// released through Marshal.ReleaseComObject, so the native object can outlive the managed
        /// variable that held it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        IParameters Parameters { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(2)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(3)]
        Laps Laps { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(3)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(4)]
        Markers Markers { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(4)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(5)]
        SessionDetails SessionDetails { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(5)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// StartTime, EndTime, CoverageCursor and LastPacketTime are plain doubles with no
        /// marshalling attribute. The interface gives no unit for them, so compare them only with
        /// one another and with the double time arguments of the Add methods.
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        double StartTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(6)] get; }

        [System.Runtime.InteropServices.DispId(7)]
        double EndTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(7)] get; }

        /// <summary>
        /// A DateTime return in COM interop crosses as an OLE Automation DATE, a double counting
        /// days from 30 December 1899, and the marshaller converts it back to a DateTime.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        System.DateTime TimeOfRecording { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(8)] get; }

        [System.Runtime.InteropServices.DispId(9)]
        string Version { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(9)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        /// <summary>
        /// The major, minor and build numbers come back as three separate 32-bit ints, so a version
        /// check can compare them field by field without parsing the Version string. Nothing in
        /// this interface ties the two forms together.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        int SessionMajorVersion { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(10)] get; }

        [System.Runtime.InteropServices.DispId(11)]
        int SessionMinorVersion { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(11)] get; }

        [System.Runtime.InteropServices.DispId(12)]
        int SessionBuildNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(12)] get; }

        /// <summary>
        /// Method DispIds start at 100 after the properties' 1 to 12. The numbers are not
        /// contiguous and must not be renumbered to close the gap. pParameter is passed as an
        /// interface pointer, so it must be a COM object or a managed object the runtime can expose
        /// through a COM callable wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(100)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        new IParameterDataAccessObject CreateParamDataAccess([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IParameter pParameter);

        /// <summary>
        /// A bool with no MarshalAs in a COM method crosses as VARIANT_BOOL. PreserveSig is not
        /// set, so a failing HRESULT is thrown as a COMException or a mapped exception type.
        /// Callers must handle both a false return and an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool Load([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(102)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool SaveSessionDetails();

        /// <summary>
        /// Lock returns a success flag but the matching Unlock at DispId 104 returns nothing.
        /// Nothing in the interface ties an Unlock to an earlier Lock, so any pairing rule is kept
        /// by the COM object, not by the marshaller.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LockSessionDetails();

        [System.Runtime.InteropServices.DispId(104)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void UnlockSessionDetails();

        /// <summary>
        /// This is a plain query with no arguments, so it can be called between edits and
        /// SaveSessionDetails to decide whether a save is worth the round trip.
        /// </summary>
        [System.Runtime.InteropServices.DispId(105)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool HaveSessionDetailsChanged();

        /// <summary>
        /// adfData is passed by reference as a System.Array with only [In], which asks the
        /// marshaller to copy the array into the call and not back out. A single start time and
        /// interval describe the whole array, unlike AddDataTimeArray, which takes a separate time
        /// array.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddDataArray([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfStartTime, [System.Runtime.InteropServices.In] double dfInterval, [System.Runtime.InteropServices.In] ref System.Array adfData);

        /// <summary>
        /// Adds one time and value pair per call. Each call is a separate COM round trip, so long
        /// series cost one transition per sample, where AddDataArray or AddDataTimeArray carry many
        /// samples in one call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(107)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfTime, [System.Runtime.InteropServices.In] double dfData);

        /// <summary>
        /// Takes only the parameter ID, with no time range, so what it removes is decided by the ID
        /// alone.
        /// </summary>
        [System.Runtime.InteropServices.DispId(108)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void RemoveData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// No sample values pass through this call. They are named by strSharedMemID plus
        /// nByteOffset, with nSamples and dfSampleTime describing them. The offset is a 32-bit int,
        /// so a position above 2,147,483,647 bytes cannot be expressed.
        /// </summary>
        [System.Runtime.InteropServices.DispId(109)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddSharedData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfStartTime, [System.Runtime.InteropServices.In] int nSamples, [System.Runtime.InteropServices.In] double dfSampleTime, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSharedMemID, [System.Runtime.InteropServices.In] int nByteOffset);

        /// <summary>
        /// Takes the same ID, sample count, shared-memory ID and byte offset as AddSharedData but
        /// neither time argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void RemoveSharedData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] int nSamples, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSharedMemID, [System.Runtime.InteropServices.In] int nByteOffset);

        /// <summary>
        /// Sits beside Load at DispId 101 with the same single BStr path argument and VARIANT_BOOL
        /// result. A false return and a thrown exception are separate outcomes that callers must
        /// check.
        /// </summary>
        [System.Runtime.InteropServices.DispId(111)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadAll([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(112)]
        double CoverageCursor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(112)] get; }

        /// <summary>
        /// Events returns an ISessionEvents interface pointer wrapped in an RCW. Any event hookup
        /// must hold that wrapper while callbacks are expected, because each read of the property
        /// can return a new wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispId(113)]
        ISessionEvents Events { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(113)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// UnmanagedType.Struct on a ref object marshals it as a VARIANT by reference, so a managed
        /// array assigned to the object crosses as a SAFEARRAY inside that VARIANT. Because the
        /// VARIANT is by reference, the object may hold a different value after the call returns.
        /// </summary>
        [System.Runtime.InteropServices.DispId(114)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadMultipleSessions([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// The sample count travels separately from the two arrays, so the array lengths do not set
        /// it. dwSamples is a signed int despite its prefix, so counts above 2,147,483,647 cannot
        /// be passed. Both arrays use [In] by-ref marshalling like AddDataArray.
        /// </summary>
        [System.Runtime.InteropServices.DispId(115)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddDataTimeArray([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] int dwSamples, [System.Runtime.InteropServices.In] ref System.Array adfTime, [System.Runtime.InteropServices.In] ref System.Array adfData);

        [System.Runtime.InteropServices.DispId(116)]
        SessionConstants SessionConstants { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(116)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// Returns void, unlike the load and save methods that return bool. A failed save here
        /// shows up only as an exception from the failing HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(117)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SaveSessionAs([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(118)]
        double LastPacketTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(118)] get; }

        /// <summary>
        /// VTSStatus returns an IVTSStatus interface pointer wrapped in an RCW, with the same
        /// reference lifetime as the other interface-typed properties.
        /// </summary>
        [System.Runtime.InteropServices.DispId(119)]
        IVTSStatus VTSStatus { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(119)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// LoadWithSSV and LoadAllWithSSV mirror Load and LoadAll with an extra 32-bit lVersion
        /// argument, passed by value with no marshalling attribute.
        /// </summary>
        [System.Runtime.InteropServices.DispId(120)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadWithSSV([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath, [System.Runtime.InteropServices.In] int lVersion);

        [System.Runtime.InteropServices.DispId(121)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadAllWithSSV([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath, [System.Runtime.InteropServices.In] int lVersion);

        /// <summary>
        /// The handle is a method result rather than a property and comes back as a 32-bit int.
        /// Nothing here says how long it stays valid.
        /// </summary>
        [System.Runtime.InteropServices.DispId(122)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetSessionHandle();

        /// <summary>
        /// Both strings cross as BSTRs. Like the other loaders, it reports through a VARIANT_BOOL
        /// result and, on a failing HRESULT, through an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(123)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool LoadFromSQLRace([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strKey, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strConnectionString);

        /// <summary>
        /// Both arguments are VARIANTs passed by reference, like LoadMultipleSessions. Each can
        /// carry a managed array as a SAFEARRAY, and either may hold a different value after the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(124)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool LoadMultipleSessionsFromSQLRace([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrKeys, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrConnectionStrings);
    }

    /// <summary>
    /// ISession11 has its own IID, so casting an RCW to it issues a separate QueryInterface. An
    /// object that implements ISession10 but not this IID throws InvalidCastException here, which
    /// is how callers tell whether Close is available. The flags and dual default match ISession10.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("80EB86D1-E6D5-415A-9987-E50185AF4051")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface ISession11 : ISession10
    {
        /// <summary>
        /// From here through DispId 124, each member repeats ISession10's declaration with the same
        /// DispId and signature, in the same order. This keeps the first vtable slots identical for
        /// both interfaces. Inserting, removing or reordering any of them would shift Close and
        /// break calls through ISession11.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string Path { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        [System.Runtime.InteropServices.DispId(2)]
        IParameters Parameters { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(2)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(3)]
        Laps Laps { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(3)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(4)]
        Markers Markers { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(4)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(5)]
        SessionDetails SessionDetails { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(5)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(6)]
        double StartTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(6)] get; }

        [System.Runtime.InteropServices.DispId(7)]
        double EndTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(7)] get; }

        [System.Runtime.InteropServices.DispId(8)]
        System.DateTime TimeOfRecording { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(8)] get; }

        [System.Runtime.InteropServices.DispId(9)]
        string Version { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(9)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        [System.Runtime.InteropServices.DispId(10)]
        int SessionMajorVersion { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(10)] get; }

        [System.Runtime.InteropServices.DispId(11)]
        int SessionMinorVersion { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(11)] get; }

        [System.Runtime.InteropServices.DispId(12)]
        int SessionBuildNumber { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(12)] get; }

        /// <summary>
        /// Members marked new hide the inherited declaration of the same signature, so a call
        /// through an ISession11 reference binds to this interface's vtable slot rather than the
        /// base interface's.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(100)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        new IParameterDataAccessObject CreateParamDataAccess([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IParameter pParameter);

        [System.Runtime.InteropServices.DispId(101)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool Load([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(102)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool SaveSessionDetails();

        [System.Runtime.InteropServices.DispId(103)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LockSessionDetails();

        [System.Runtime.InteropServices.DispId(104)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void UnlockSessionDetails();

        [System.Runtime.InteropServices.DispId(105)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool HaveSessionDetailsChanged();

        /// <summary>
        /// The [In] by-ref array, start time and interval must match ISession10's AddDataArray
        /// exactly. A change to a parameter's type or marshalling here would alter this slot's
        /// native signature.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddDataArray([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfStartTime, [System.Runtime.InteropServices.In] double dfInterval, [System.Runtime.InteropServices.In] ref System.Array adfData);

        [System.Runtime.InteropServices.DispId(107)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfTime, [System.Runtime.InteropServices.In] double dfData);

        [System.Runtime.InteropServices.DispId(108)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void RemoveData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID);

        [System.Runtime.InteropServices.DispId(109)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddSharedData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] double dfStartTime, [System.Runtime.InteropServices.In] int nSamples, [System.Runtime.InteropServices.In] double dfSampleTime, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSharedMemID, [System.Runtime.InteropServices.In] int nByteOffset);

        [System.Runtime.InteropServices.DispId(110)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void RemoveSharedData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] int nSamples, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSharedMemID, [System.Runtime.InteropServices.In] int nByteOffset);

        [System.Runtime.InteropServices.DispId(111)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadAll([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(112)]
        double CoverageCursor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(112)] get; }

        [System.Runtime.InteropServices.DispId(113)]
        ISessionEvents Events { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(113)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// The by-ref VARIANT marshalling must match ISession10's LoadMultipleSessions. If only
        /// this copy changed, the same method would marshal differently depending on the interface
        /// type used to call it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(114)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadMultipleSessions([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// Unlike ISession10's copy, this one carries new because ISession10 already declares it.
        /// The slot position and [In] by-ref arrays stay the same.
        /// </summary>
        [System.Runtime.InteropServices.DispId(115)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddDataTimeArray([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID, [System.Runtime.InteropServices.In] int dwSamples, [System.Runtime.InteropServices.In] ref System.Array adfTime, [System.Runtime.InteropServices.In] ref System.Array adfData);

        [System.Runtime.InteropServices.DispId(116)]
        SessionConstants SessionConstants { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(116)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        /// <summary>
        /// Still void, as in ISession10, so failures arrive only as exceptions.
        /// </summary>
        [System.Runtime.InteropServices.DispId(117)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void SaveSessionAs([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        [System.Runtime.InteropServices.DispId(118)]
        double LastPacketTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(118)] get; }

        [System.Runtime.InteropServices.DispId(119)]
        IVTSStatus VTSStatus { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(119)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

        [System.Runtime.InteropServices.DispId(120)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadWithSSV([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath, [System.Runtime.InteropServices.In] int lVersion);

        [System.Runtime.InteropServices.DispId(121)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool LoadAllWithSSV([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath, [System.Runtime.InteropServices.In] int lVersion);

        /// <summary>
        /// GetSessionHandle keeps the same 32-bit int result and DispId 122 as in ISession10.
        /// </summary>
        [System.Runtime.InteropServices.DispId(122)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetSessionHandle();

        [System.Runtime.InteropServices.DispId(123)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool LoadFromSQLRace([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strKey, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strConnectionString);

        /// <summary>
        /// This is the last repeated member. Close must stay directly after it so that its vtable
        /// slot follows every ISession10 slot.
        /// </summary>
        [System.Runtime.InteropServices.DispId(124)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool LoadMultipleSessionsFromSQLRace([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrKeys, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrConnectionStrings);

        /// <summary>
        /// Close is the only member with no counterpart in ISession10 and takes DispId 125, the
        /// next number after 124. A reference typed as ISession10 must be cast to ISession11 before
        /// calling it. Close has no return value, so a failure surfaces only as an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispId(125)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Close();
    }
}
