/*
 * Wraps a COM session object for managed callers. Constructing SessionClass makes the runtime
 * create the COM class registered under the GUID below. Every member here is an extern
 * InternalCall that the runtime forwards to that object, so no data or logic lives on the managed
 * side. The same operations are reachable in two ways: through eleven numbered interfaces,
 * ISession to ISession11, implemented explicitly, and through public members that serve any listed
 * interface with no explicit members here. In this class, each numbered interface's block repeats
 * the previous block's members and adds one or two, so a caller holding an older interface
 * reference sees a subset of the newest surface. Nothing here checks arguments, tracks state or
 * enforces call order; any such rules belong to the COM object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATLAS
{
    /// <summary>
    /// ComImport with this Guid makes SessionClass the managed face of an existing COM class rather
    /// than an ordinary .NET type. Writing new SessionClass() asks COM to create that class, and if
    /// the class is not registered the failure surfaces as an exception at construction. FCanCreate
    /// marks the class as creatable. ClassInterfaceType.None stops a class interface from being
    /// generated, so the object is reached only through the interfaces listed on the declaration.
    /// </summary>
    [Guid("3C250CBD-6CC9-11D2-9457-00004B48467E")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SessionClass : ISession12, Session, ISession, ISession2, ISession3, ISession4, ISession5, ISession6, ISession7, ISession8, ISession9, ISession10, ISession11
    {
        /// <summary>
        /// Public members have no interface prefix, so C# lets them satisfy matching members of
        /// ISession12 and Session, the two listed interfaces with no explicit members in this
        /// class. DispId records each public member's dispatch identifier. Here they run from 100
        /// to 128, and 112, 113, 116, 118 and 119 do not appear; each must stay equal to the
        /// identifier the COM object publishes. pParameter crosses as a COM interface pointer, and
        /// the result comes back as one, wrapped by the runtime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(100)]
        public virtual extern IParameterDataAccessObject CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        /// <summary>
        /// The bool is the COM method's own result. A failed HRESULT is thrown as an exception by
        /// the runtime instead of being returned, so callers must handle both a false result and an
        /// exception. strPath crosses as a BSTR, and a null string arrives on the COM side as a
        /// null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        public virtual extern bool Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Takes no arguments and reports its outcome only through the bool, so a caller that
        /// discards the result cannot tell whether the save went through. Calls made through
        /// ISession.SaveSessionDetails or its later copies reach the same COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        public virtual extern bool SaveSessionDetails();

        /// <summary>
        /// Returns a bool, while UnlockSessionDetails below returns void, so only the lock step
        /// reports an outcome as a value. Nothing on the managed side records that a lock was
        /// taken, so any pairing of lock and unlock is decided by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        public virtual extern bool LockSessionDetails();

        /// <summary>
        /// Void COM method: its only failure signal is an exception raised from a failed HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        public virtual extern void UnlockSessionDetails();

        /// <summary>
        /// Queries the COM object on every call, with no cached flag on the managed side. Two calls
        /// can therefore return different answers if the object changes between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        public virtual extern bool HaveSessionDetailsChanged();

        /// <summary>
        /// adfData is a System.Array passed by reference, which COM interop marshals as a
        /// SAFEARRAY. The In attribute limits marshaling to the caller-to-callee direction, so the
        /// caller's variable is not refreshed after the call. The signature does not fix the
        /// array's element type, so which element types are accepted is decided by the COM object.
        /// The start time and interval are plain doubles passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        public virtual extern void AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        /// <summary>
        /// Sends one time and one value, both doubles by value, per call. Adding many samples this
        /// way therefore costs one COM call each, whereas AddDataArray and AddDataTimeArray pass
        /// whole arrays in a single call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        public virtual extern void AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        /// <summary>
        /// Takes only the parameter ID string, with no time range or sample count, so whatever is
        /// removed is selected by that ID alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(108)]
        public virtual extern void RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// Passes no data array. Instead it names a shared-memory region with the BSTR
        /// strSharedMemID plus an int byte offset, and gives a sample count and sample time as
        /// plain values. nSamples and nByteOffset are 32-bit ints, so offsets above int.MaxValue
        /// cannot be expressed, and nothing on this side checks the values' range.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(109)]
        public virtual extern void AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        /// <summary>
        /// Its arguments are the subset of AddSharedData's that name a region: parameter ID, sample
        /// count, shared-memory ID and byte offset. It takes neither a start time nor a sample
        /// time.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        public virtual extern void RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        /// <summary>
        /// Same signature as Load, a BSTR path in and a bool out. Any difference between the two
        /// calls lies wholly in the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        public virtual extern bool LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// astrSessionFiles is an object marshaled as a VARIANT (UnmanagedType.Struct), so a
        /// string[] boxed into it travels as a VARIANT holding a SAFEARRAY of BSTRs. Because the
        /// parameter is ref object, the caller needs a variable of type object rather than of type
        /// string[]. The In attribute means that variable is not written back after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(114)]
        public virtual extern bool LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// Takes a sample count plus separate time and value arrays, each marshaled by reference as
        /// a SAFEARRAY and inbound only. dwSamples is passed apart from the arrays' own lengths,
        /// and nothing here checks that they agree. For example, dwSamples of 3 with two 3-element
        /// arrays keeps them consistent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(115)]
        public virtual extern void AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        /// <summary>
        /// Unlike SaveSessionDetails it returns void, so a failed save can only surface as an
        /// exception, not as a false result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(117)]
        public virtual extern void SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Adds an int lVersion, passed by value after Load's path argument, and keeps the bool
        /// result. What the version number selects is defined by the COM object, not here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(120)]
        public virtual extern bool LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        /// <summary>
        /// Pairs with LoadWithSSV the way LoadAll pairs with Load, with the same argument order:
        /// path, then version.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(121)]
        public virtual extern bool LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        /// <summary>
        /// Returns a 32-bit int from the COM object. The value is opaque on this side, and nothing
        /// here converts it to a pointer-sized handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(122)]
        public virtual extern int GetSessionHandle();

        /// <summary>
        /// Takes a key and a connection string, both as BSTRs, and returns a bool. The argument
        /// order, key before connection string, is the same in LoadMultipleSessionsFromSQLRace,
        /// AssociateSqlRaceSession and GetSessionConnectionDetails.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(123)]
        public virtual extern bool LoadFromSQLRace([In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString);

        /// <summary>
        /// Both arguments are VARIANTs passed by reference, so two string arrays boxed in object
        /// variables become SAFEARRAYs of BSTRs. Nothing on the managed side checks that the two
        /// arrays have the same length.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(124)]
        public virtual extern bool LoadMultipleSessionsFromSQLRace([In, MarshalAs(UnmanagedType.Struct)] ref object astrKeys, [In, MarshalAs(UnmanagedType.Struct)] ref object astrConnectionStrings);

        /// <summary>
        /// Public here and explicit only on ISession11, so a caller holding ISession through
        /// ISession10 must cast to ISession11 or to SessionClass to reach it. Calling Close does
        /// not release the runtime callable wrapper; that still happens through
        /// Marshal.ReleaseComObject or garbage collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(125)]
        public virtual extern void Close();

        /// <summary>
        /// Returns an EComSessionDestination enum value. ComAliasName records the type-library
        /// alias so tools can map the enum back to its COM name. An integer outside the enum's
        /// declared members still converts without error, so a switch over the result needs a
        /// default branch.
        /// </summary>
        [return: ComAliasName("ATLAS.EComSessionDestination")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(126)]
        public virtual extern EComSessionDestination GetSessionDestination();

        /// <summary>
        /// Exists only as a public member, with no explicit copy in ISession to ISession11. It
        /// takes key, connection string and type identifier, all as BSTRs, and returns void, so
        /// failure shows only as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(127)]
        public virtual extern void AssociateSqlRaceSession([In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString, [In, MarshalAs(UnmanagedType.BStr)] string strTypeIdentifier);

        /// <summary>
        /// Returns three strings through out parameters. The COM object allocates each BSTR, and
        /// the marshaler copies it into a managed string and frees it. A null BSTR comes back as
        /// null, so callers should test each of the three before use. Like AssociateSqlRaceSession,
        /// it has no explicit copy in the numbered interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(128)]
        public virtual extern void GetSessionConnectionDetails([MarshalAs(UnmanagedType.BStr)] out string strKey, [MarshalAs(UnmanagedType.BStr)] out string strConnectionString, [MarshalAs(UnmanagedType.BStr)] out string strSessionIdentifier);

        /// <summary>
        /// Start of the explicit ISession members. Every property in this class has only a getter,
        /// so no value can be set through any interface here. This getter's result crosses as a
        /// BSTR.
        /// </summary>
        extern string ISession.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Returns the COM parameter collection as an interface pointer. Each read is a fresh call
        /// into the COM object, so a caller looping over it can hold the returned reference instead
        /// of reading the property each time.
        /// </summary>
        extern IParameters ISession.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The property type is Laps, not an I-prefixed interface.
        /// MarshalAs(UnmanagedType.Interface) still makes the marshaler treat the result as a COM
        /// interface pointer.
        /// </summary>
        extern Laps ISession.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// StartTime and EndTime are raw doubles read on each access, and their unit and time base
        /// are fixed by the COM object. Reading both takes two calls, so if the session changes
        /// between the reads, the pair can be inconsistent.
        /// </summary>
        extern double ISession.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// COM interop marshals a DateTime result from an OLE Automation DATE. DATE carries no
        /// time-zone information, so the returned DateTime is marked neither UTC nor local.
        /// </summary>
        extern DateTime ISession.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Version arrives as one BSTR. SessionMajorVersion, SessionMinorVersion and
        /// SessionBuildNumber below arrive as three separate ints, each its own COM call, and
        /// nothing here combines them with this string.
        /// </summary>
        extern string ISession.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Explicit methods carry no DispId. A call through an ISession reference goes to the COM
        /// object's ISession implementation, which the runtime obtains by QueryInterface on the
        /// same object the public members use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        /// <summary>
        /// Reached only through an ISession-typed reference. A call on a SessionClass-typed
        /// variable binds to the public Load above instead, and both end in the same COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        /// <summary>
        /// Every data-writing method in the ISession block returns void, so a rejected sample or
        /// removal is reported only as an exception from a failed HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// The argument order must match the public AddSharedData: ID, start time, count, sample
        /// time, memory ID, offset. Swapping the two doubles or the two ints still compiles but
        /// sends different values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        /// <summary>
        /// Load and LoadAll are the only loaders in the base interface. Later interfaces add the
        /// SSV and SQLRace variants, and each of those also returns bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Read-only double. Like every getter here it has no setter, so the cursor cannot be moved
        /// through this interface.
        /// </summary>
        extern double ISession.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns an ISessionEvents interface pointer from the COM object. This class declares no
        /// C# events, so this getter is its only member that yields an events object.
        /// </summary>
        extern ISessionEvents ISession.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ISession2 block: every ISession member again, plus LoadMultipleSessions at the end.
        /// Because each interface is implemented explicitly, the same getter is declared once per
        /// interface, though all of them reach one COM object.
        /// </summary>
        extern string ISession2.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession2.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession2.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession2.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession2.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession2.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession2.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession2.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession2.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession2.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession2.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession2.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession2.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession2.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession2.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession2.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The only member ISession2 adds over ISession. Code holding an ISession reference must
        /// cast to ISession2 or later to reach it, and the cast succeeds only if the COM object
        /// answers QueryInterface for that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession2.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// ISession3 block: the ISession2 members plus AddDataTimeArray.
        /// </summary>
        extern string ISession3.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession3.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession3.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession3.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession3.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession3.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession3.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession3.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession3.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession3.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession3.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession3.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession3.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession3.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession3.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession3.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// The member ISession3 adds. Its sample count and two arrays marshal exactly as in the
        /// public AddDataTimeArray, with the arrays inbound only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession3.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        /// <summary>
        /// ISession4 block: the ISession3 members plus the SessionConstants getter.
        /// </summary>
        extern string ISession4.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession4.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession4.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession4.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession4.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession4.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession4.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession4.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession4.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession4.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession4.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession4.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession4.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession4.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession4.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession4.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession4.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        /// <summary>
        /// Like every property here, SessionConstants has no public counterpart, so it can be read
        /// only through ISession4 to ISession11. It is returned as a COM interface pointer.
        /// </summary>
        extern SessionConstants ISession4.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ISession5 block: the ISession4 members plus SaveSessionAs.
        /// </summary>
        extern string ISession5.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession5.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession5.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession5.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession5.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession5.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession5.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession5.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession5.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession5.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession5.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession5.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession5.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession5.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession5.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession5.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession5.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// SaveSessionAs first appears in ISession5, with a BSTR path and a void return.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession5.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// ISession6 block: the ISession5 members plus the LastPacketTime getter.
        /// </summary>
        extern string ISession6.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession6.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession6.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession6.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession6.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession6.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession6.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession6.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession6.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession6.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession6.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession6.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession6.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession6.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession6.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession6.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession6.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession6.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// A double fetched from the COM object on each read. Comparing it with EndTime takes two
        /// separate calls, so the two values are not read at the same instant.
        /// </summary>
        extern double ISession6.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// ISession7 block: the ISession6 members plus the VTSStatus getter.
        /// </summary>
        extern string ISession7.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession7.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession7.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession7.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession7.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession7.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession7.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession7.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession7.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession7.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession7.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession7.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession7.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession7.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession7.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession7.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession7.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession7.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession7.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns an IVTSStatus interface pointer and, like the other getters, has no setter.
        /// </summary>
        extern IVTSStatus ISession7.VTSStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ISession8 block: the ISession7 members plus LoadWithSSV and LoadAllWithSSV.
        /// </summary>
        extern string ISession8.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession8.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession8.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession8.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession8.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession8.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession8.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession8.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession8.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession8.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession8.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession8.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession8.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession8.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession8.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession8.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession8.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession8.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern IVTSStatus ISession8.VTSStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Both SSV loaders start in ISession8. lVersion is a 32-bit int passed by value after the
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession8.LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        /// <summary>
        /// ISession9 block: the ISession8 members plus GetSessionHandle.
        /// </summary>
        extern string ISession9.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession9.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession9.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession9.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession9.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession9.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession9.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession9.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession9.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession9.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession9.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession9.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession9.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession9.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession9.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession9.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession9.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession9.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern IVTSStatus ISession9.VTSStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession9.LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        /// <summary>
        /// GetSessionHandle first appears in ISession9 and returns the same int type as the public
        /// member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int ISession9.GetSessionHandle();

        /// <summary>
        /// ISession10 block: the ISession9 members plus LoadFromSQLRace and
        /// LoadMultipleSessionsFromSQLRace.
        /// </summary>
        extern string ISession10.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession10.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession10.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession10.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession10.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession10.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession10.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession10.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession10.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession10.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession10.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession10.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession10.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession10.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession10.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession10.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession10.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession10.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern IVTSStatus ISession10.VTSStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int ISession10.GetSessionHandle();

        /// <summary>
        /// LoadFromSQLRace starts in ISession10, taking key then connection string, both as BSTRs,
        /// and returning bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadFromSQLRace([In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString);

        /// <summary>
        /// Both arguments are ref object, so callers must pass object variables holding the arrays.
        /// A string[] variable cannot bind to a ref parameter of type object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession10.LoadMultipleSessionsFromSQLRace([In, MarshalAs(UnmanagedType.Struct)] ref object astrKeys, [In, MarshalAs(UnmanagedType.Struct)] ref object astrConnectionStrings);

        /// <summary>
        /// ISession11 block: the ISession10 members plus Close. It is the newest interface with
        /// explicit members in this class.
        /// </summary>
        extern string ISession11.Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern IParameters ISession11.Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Laps ISession11.Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern Markers ISession11.Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern SessionDetails ISession11.SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        extern double ISession11.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ISession11.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern DateTime ISession11.TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISession11.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern int ISession11.SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession11.SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern int ISession11.SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        extern IParameterDataAccessObject ISession11.CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.SaveSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.UnlockSessionDetails();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.HaveSessionDetailsChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Every explicit getter in this class is marked InternalCall, so each read leaves managed
        /// code, and no managed field backs any of them.
        /// </summary>
        extern double ISession11.CoverageCursor
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern ISessionEvents ISession11.Events
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

        extern SessionConstants ISession11.SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);

        extern double ISession11.LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern IVTSStatus ISession11.VTSStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The signature is the same in ISession8 through ISession11 and in the public member, so a
        /// caller can use whichever reference it holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int ISession11.GetSessionHandle();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadFromSQLRace([In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString);

        /// <summary>
        /// Keys and connection strings go as two separate VARIANTs, and the marshaler converts each
        /// one independently of the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ISession11.LoadMultipleSessionsFromSQLRace([In, MarshalAs(UnmanagedType.Struct)] ref object astrKeys, [In, MarshalAs(UnmanagedType.Struct)] ref object astrConnectionStrings);

        /// <summary>
        /// Close is the only member ISession11 adds. AssociateSqlRaceSession,
        /// GetSessionConnectionDetails and GetSessionDestination have no explicit copy in any
        /// numbered interface, so they come only from the public members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ISession11.Close();
    }
}
