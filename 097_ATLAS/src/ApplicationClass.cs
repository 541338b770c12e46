#pragma warning disable 1591

namespace ATLAS
{

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ApplicationClass Class
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E327B6B5-C7A0-11D4-A46D-00300503D4E4")]
    [ComSourceInterfaces("ATLAS.IATLASEventsSink\0\0")]
    [TypeLibType(TypeLibTypeFlags.FAppObject | TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FPreDeclId)]
    [ComImport()]
    public class ApplicationClass : IATLAS8, Application, IATLASEventsSink_Event, IATLAS, IATLAS2, IATLAS3, IATLAS4, IATLAS5, IATLAS6, IATLAS7
    {
        /// <summary>
        /// Every event is extern, so the runtime supplies its add and remove accessors; a handler
        /// attached here is wired to the COM object's outgoing IATLASEventsSink calls, not raised
        /// by managed code in this class.
        /// </summary>
        public virtual extern event IATLASEventsSink_OnSessionLoadedEventHandler OnSessionLoaded;
        public virtual extern event IATLASEventsSink_OnSessionClosedEventHandler OnSessionClosed;
        public virtual extern event IATLASEventsSink_OnTelemetryStartedEventHandler OnTelemetryStarted;
        public virtual extern event IATLASEventsSink_OnTelemetryStoppedEventHandler OnTelemetryStopped;
        public virtual extern event IATLASEventsSink_OnNewLapEventHandler OnNewLap;
        public virtual extern event IATLASEventsSink_OnNewBurstEventHandler OnNewBurst;
        public virtual extern event IATLASEventsSink_OnUploadCompletedEventHandler OnUploadCompleted;
        public virtual extern event IATLASEventsSink_OnExportCompletedEventHandler OnExportCompleted;
        public virtual extern event IATLASEventsSink_OnStartOfBurstEventHandler OnStartOfBurst;
        public virtual extern event IATLASEventsSink_OnNewParameterListEventHandler OnNewParameterList;
        public virtual extern event IATLASEventsSink_OnExitEventHandler OnExit;
        public virtual extern event IATLASEventsSink_OnUploadStartedEventHandler OnUploadStarted;
        public virtual extern event IATLASEventsSink_OnFastestLapUploadCompletedEventHandler OnFastestLapUploadCompleted;
        public virtual extern event IATLASEventsSink_OnNewCoverageCursorEventHandler OnNewCoverageCursor;
        public virtual extern event IATLASEventsSink_OnWorkbookOpenedEventHandler OnWorkbookOpened;
        public virtual extern event IATLASEventsSink_OnSessionEventEventHandler OnSessionEvent;
        /// <summary>
        /// OnSessionEventEx sits beside OnSessionEvent as a separate event, so a handler attached
        /// to one is not attached to the other; subscribe to each one you need.
        /// </summary>
        public virtual extern event IATLASEventsSink_OnSessionEventExEventHandler OnSessionEventEx;

        /// <summary>
        /// The public members from here on are the class's own entries; any member of the
        /// implemented interfaces that is not implemented explicitly further down binds to these.
        /// The DispId on each sets the dispatch identifier used for late-bound IDispatch calls, so
        /// changing it breaks callers that bind by number. The path crosses as a BSTR and nLayer as
        /// a plain 32-bit integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        public virtual extern void LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        /// <summary>
        /// Takes only the layer index, so the session to close is chosen by nLayer alone, with no
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        public virtual extern void CloseSession([In] int nLayer);
        /// <summary>
        /// The parameter is named exactly like its enum type; that is legal C#, and because there
        /// is no body here, the name clash never needs resolving.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        public virtual extern void RunChecks([In] ECheckMode ECheckMode);
        /// <summary>
        /// The argument is a ref object marshaled as a VARIANT, so a managed array placed in it
        /// crosses as a SAFEARRAY. Because it is passed by reference, the COM side can replace the
        /// value, and the caller's variable reflects that after the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        public virtual extern void LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        /// <summary>
        /// Same arguments as LoadSession plus a 32-bit lFlags value, passed through unchanged. Any
        /// meaning of its bits lives in the COM object, not in this declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        public virtual extern void LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        /// <summary>
        /// Returns three values through out parameters instead of a return value. ComAliasName
        /// keeps the type library's alias names for the two enums, so the out types stay tied to
        /// EComRecorderType and EComRecordState even if those are aliases in the library.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(108)]
        public virtual extern void RecorderStatus([In] int nLayer, out bool bConnected, [ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);
        /// <summary>
        /// The get_ prefix together with an argument marks a property that takes a parameter, which
        /// C# cannot declare by name, so callers invoke it as a method. The result is marshaled as
        /// a COM interface pointer wrapped in SessionDetails.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(109)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SessionDetails get_SessionDetails([In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        /// <summary>
        /// Both times come back through out doubles read for the session at strSessionPath; the
        /// caller gets whatever values the COM side writes, and no conversion happens here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        public virtual extern void SessionStartAndEndTime([In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, out double pdfStartTime, out double pdfEndTime);
        /// <summary>
        /// Unlike LoadSession, the session is named by a key plus a connection string, both passed
        /// as BSTRs; no session path is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        public virtual extern void LoadSessionFromSQLRace([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString);
        /// <summary>
        /// Both collections are ref objects sent as VARIANTs, like the single collection in
        /// LoadMultipleSessions, so the COM side may rewrite either one before returning.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(112)]
        public virtual extern void LoadMultipleSessionsFromSQLRace([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrKeys, [In, MarshalAs(UnmanagedType.Struct)] ref object astrConnectionStrings);
        /// <summary>
        /// The lookup counterpart of get_SessionDetails for the key and connection string pair,
        /// with the same interface-pointer marshaling of the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SessionDetails get_SessionDetailsFromSQLRace([In, MarshalAs(UnmanagedType.BStr)] string strKey, [In, MarshalAs(UnmanagedType.BStr)] string strConnectionString);
        /// <summary>
        /// From here on, each member names an interface, so it is an explicit implementation,
        /// reachable only through a reference cast to that interface. Each one is still forwarded
        /// straight into the COM object.
        /// </summary>
        extern IWorkbook IATLAS.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// The version string is returned as a BSTR and converted to a managed string by the
        /// marshaler.
        /// </summary>
        extern string IATLAS.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Returns the IATLAS interface, not ApplicationClass, so callers holding the result see
        /// only the first interface version's members until they cast.
        /// </summary>
        extern IATLAS IATLAS.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Parent is typed as IATLAS as well, the same as Application above.
        /// </summary>
        extern IATLAS IATLAS.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// The application name is marshaled from a BSTR, like Version.
        /// </summary>
        extern string IATLAS.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// VBAVersion is a BSTR read, marshaled the same way as Version and Name.
        /// </summary>
        extern string IATLAS.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Marshaled as IDispatch and typed object, so the result is late-bound; reach its members
        /// through dynamic or reflection, not through a typed interface.
        /// </summary>
        extern object IATLAS.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// These three calls complete the IATLAS surface: LoadSession, CloseSession and RunChecks,
        /// with the same signatures as the public versions above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS.RunChecks([In] ECheckMode ECheckMode);
        /// <summary>
        /// IATLAS2 repeats every IATLAS member, because an explicit implementation serves only the
        /// one interface it names, so each version needs its own copy of each declaration.
        /// </summary>
        extern IWorkbook IATLAS2.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS2.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS2.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS2.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS2.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS2.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS2.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS2.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS2.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS2.RunChecks([In] ECheckMode ECheckMode);
        /// <summary>
        /// LoadMultipleSessions first appears in the IATLAS2 set; code holding only an IATLAS
        /// reference must cast to IATLAS2 or later to reach it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS2.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        extern IWorkbook IATLAS3.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS3.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS3.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS3.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS3.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS3.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS3.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS3.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS3.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS3.RunChecks([In] ECheckMode ECheckMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS3.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        /// <summary>
        /// IATLAS3 adds LoadSessionEx to what IATLAS2 declares; its lFlags parameter matches the
        /// public overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS3.LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        extern IWorkbook IATLAS4.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS4.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS4.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS4.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS4.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS4.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS4.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS4.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS4.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS4.RunChecks([In] ECheckMode ECheckMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS4.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS4.LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        /// <summary>
        /// IATLAS4 adds a read-only indexer keyed by layer number that returns a BSTR; the class
        /// has no public indexer, so it is reachable only through IATLAS4 or a later interface.
        /// </summary>
        extern string IATLAS4.this[
        [In]
        int nLayer]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IWorkbook IATLAS5.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS5.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS5.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS5.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS5.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS5.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS5.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.RunChecks([In] ECheckMode ECheckMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        extern string IATLAS5.this[
        [In]
        int nLayer]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// IATLAS5 adds RecorderStatus, keeping the same out parameters and enum aliases as the
        /// public declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS5.RecorderStatus([In] int nLayer, out bool bConnected, [ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);
        /// <summary>
        /// The explicit members listed for IATLAS6 match the IATLAS5 set one for one; no further
        /// call is added here.
        /// </summary>
        extern IWorkbook IATLAS6.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS6.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS6.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS6.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS6.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS6.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS6.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.RunChecks([In] ECheckMode ECheckMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        extern string IATLAS6.this[
        [In]
        int nLayer]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS6.RecorderStatus([In] int nLayer, out bool bConnected, [ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);
        /// <summary>
        /// IATLAS7 repeats the full IATLAS6 set, then adds one more call at its end.
        /// </summary>
        extern IWorkbook IATLAS7.Workbook
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS7.Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern IATLAS IATLAS7.Application
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern IATLAS IATLAS7.Parent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        extern string IATLAS7.Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern string IATLAS7.VBAVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        extern object IATLAS7.VBE
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.LoadSession([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.CloseSession([In] int nLayer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.RunChecks([In] ECheckMode ECheckMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.LoadMultipleSessions([In] int nLayer, [In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.LoadSessionEx([In] int nLayer, [In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, [In] int lFlags);
        extern string IATLAS7.this[
        [In]
        int nLayer]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.RecorderStatus([In] int nLayer, out bool bConnected, [ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);
        /// <summary>
        /// SessionStartAndEndTime is explicit only under IATLAS7. Earlier interface references
        /// reach it only by casting to IATLAS7 or by calling the public method on the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IATLAS7.SessionStartAndEndTime([In, MarshalAs(UnmanagedType.BStr)] string strSessionPath, out double pdfStartTime, out double pdfEndTime);
    }
}
