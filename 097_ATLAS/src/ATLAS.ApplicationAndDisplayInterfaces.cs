/*
 * Declares the managed view of an unmanaged ATLAS automation object model so .NET code can drive
 * it through COM. IATLAS7 and IATLAS8 expose the application object: loading and closing sessions
 * by layer number, running checks, recorder status, session details and start and end times.
 * IDisplay, IDisplay2 and IDisplayLayers expose a display's layers, parameters, time base and live
 * or paused state. IATLASEventsSink is the callback dispinterface that is invoked by DispId, and
 * the delegates after it repeat its callback signatures one for one. No interface member has a
 * managed body; each call crosses into the COM object, so GUIDs, DispIds, member order and
 * marshaling attributes must match the unmanaged type library.
 */
namespace ATLAS {
    /// <summary>
    /// ComImport with this Guid makes the runtime treat IATLAS7 as an existing COM interface.
    /// Casting an application object to it becomes a QueryInterface for this IID, so the Guid must
    /// stay exactly as the unmanaged side registers it. FDual means the members can be reached
    /// through the vtable or through IDispatch by DispId. FNonExtensible fixes the dispatch set to
    /// the listed members, and FHidden keeps the interface out of type browsers.
    /// </summary>
    [System.Runtime.InteropServices.ComImport(), System.Runtime.InteropServices.Guid("C694EAA5-1ED7-47A6-A180-F937134469C8"), System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IATLAS7 : ATLAS.IATLAS6 {
        
        /// <summary>
        /// The runtime builds early-bound vtable slots from the members declared in this body, in
        /// declaration order, after the IDispatch slots; inherited IATLAS6 members get no slots
        /// here. Moving or inserting a member shifts every later slot and routes calls to a
        /// different unmanaged method. DispId 1 is the number late-bound callers use.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        ATLAS.IWorkbook Workbook {
            // Marshaled as an interface pointer, so the caller receives a runtime callable wrapper
            // on the unmanaged workbook rather than a copy. The getter repeats the property's
            // DispId, so both dispatch paths reach the same member.
            [System.Runtime.InteropServices.DispId(1), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Returned as a BSTR. The runtime copies it into a managed string and frees the unmanaged
        /// buffer, so the caller has nothing to release.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        string Version {
            [System.Runtime.InteropServices.DispId(2), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Typed as the base IATLAS interface, so the newer members declared below need a cast to
        /// IATLAS7 or IATLAS8. Each cast performs a QueryInterface and throws InvalidCastException
        /// if the object does not support that IID.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        ATLAS.IATLAS Application {
            [System.Runtime.InteropServices.DispId(3), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(4)]
        ATLAS.IATLAS Parent {
            [System.Runtime.InteropServices.DispId(4), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(5)]
        string Name {
            [System.Runtime.InteropServices.DispId(5), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(6)]
        string VBAVersion {
            [System.Runtime.InteropServices.DispId(6), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Marshaled as a bare IDispatch and typed object, so its members can only be reached
        /// late-bound, for example through dynamic, unless the caller casts it to an interface the
        /// object implements.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        object VBE {
            [System.Runtime.InteropServices.DispId(7), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// DispIds jump from 7 to 101 here, and late-bound callers address methods by these
        /// numbers, so they must not be renumbered. nLayer selects the layer, and strSessionPath
        /// goes across as a BSTR. Without PreserveSig, a failing HRESULT from the unmanaged side
        /// surfaces as an exception instead of a return value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSession(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);
        
        /// <summary>
        /// Identifies the target only by layer number, so callers that loaded sessions into several
        /// layers have to keep track of which layer each one went to.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CloseSession([System.Runtime.InteropServices.In()] int nLayer);
        
        /// <summary>
        /// The parameter shares its name with its enum type, which C# allows. The value crosses as
        /// the enum's underlying integer, so only values the unmanaged side defines for ECheckMode
        /// have a meaning.
        /// </summary>
        [System.Runtime.InteropServices.DispId(104), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RunChecks([System.Runtime.InteropServices.In()] ATLAS.ECheckMode ECheckMode);
        
        /// <summary>
        /// UnmanagedType.Struct on an object marshals it as a VARIANT, so a managed string[] stored
        /// in the object travels as a SAFEARRAY of BSTRs. Because the parameter is ref, the caller
        /// must pass an assignable variable, and whatever the callee leaves in the VARIANT is
        /// converted back into that variable after the call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(105), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadMultipleSessions(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);
        
        /// <summary>
        /// Same inputs as LoadSession plus lFlags, an int passed through unchanged. The bits have
        /// no meaning defined here, so callers must use the values the unmanaged side expects.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSessionEx(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, 
            [System.Runtime.InteropServices.In()] int lFlags);
        
        /// <summary>
        /// IndexerName makes this indexer appear as DataStreamName to other .NET languages, while
        /// C# callers write app[nLayer]. Late-bound callers invoke DispId 107 with the layer number
        /// as the argument, and the BSTR result is copied into a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DataStreamName")]
        [System.Runtime.InteropServices.DispId(107)]
        string this[
            [System.Runtime.InteropServices.In()] int nLayer] {
            [System.Runtime.InteropServices.DispId(107), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Returns three values through out parameters, which COM sees as pointers the callee
        /// fills. The caller supplies variables, and C# treats them as assigned after the call.
        /// ComAliasName only records each enum's type library name; the values still cross as
        /// integers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(108), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RecorderStatus(
            [System.Runtime.InteropServices.In()] int nLayer, 
            out bool bConnected, 
            [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecorderType")] out ATLAS.EComRecorderType eRecorderType, 
            [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecordState")] out ATLAS.EComRecordState eRecorderState);
        
        /// <summary>
        /// Written as a method named like a property getter because it takes an argument, and C#
        /// cannot declare a named property with parameters, so callers write
        /// get_SessionDetails(path). It takes a path rather than a layer number, and the result
        /// arrives as a wrapper on the unmanaged object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(109), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ATLAS.SessionDetails get_SessionDetails([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);
        
        /// <summary>
        /// Returns both times through out doubles in a single call, keyed by path. Nothing here
        /// converts or checks them, so their units and the ordering of start before end are
        /// whatever the unmanaged side delivers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SessionStartAndEndTime(
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, 
            out double pdfStartTime, 
            out double pdfEndTime);
    }
    
    /// <summary>
    /// A separate COM interface with its own IID that extends IATLAS7. Getting it from an
    /// application object is a QueryInterface for this Guid, which throws InvalidCastException on
    /// an object that does not implement it. The flags are the same combination as IATLAS7's,
    /// written as an explicit Int16 cast.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)((((System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual) 
                    | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible) 
                    | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)))]
    [System.Runtime.InteropServices.Guid("6eabffc0-2c38-4ec4-acbe-192499f15cd1")]
    public interface IATLAS8 : ATLAS.IATLAS7 {
        
        /// <summary>
        /// Members repeated from IATLAS7 keep their DispIds, so a late-bound call to DispId 101
        /// reaches the same method through either interface. A call through an IATLAS8 reference
        /// binds to these declarations, which hide IATLAS7's, and these declarations give IATLAS8
        /// its own vtable slots in the order written here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSession(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);
        
        [System.Runtime.InteropServices.DispId(103), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CloseSession([System.Runtime.InteropServices.In()] int nLayer);
        
        [System.Runtime.InteropServices.DispId(104), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RunChecks([System.Runtime.InteropServices.In()] ATLAS.ECheckMode ECheckMode);
        
        [System.Runtime.InteropServices.DispId(105), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadMultipleSessions(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);
        
        [System.Runtime.InteropServices.DispId(106), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSessionEx(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, 
            [System.Runtime.InteropServices.In()] int lFlags);
        
        [System.Runtime.InteropServices.DispId(108), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RecorderStatus(
            [System.Runtime.InteropServices.In()] int nLayer, 
            out bool bConnected, 
            [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecorderType")] out ATLAS.EComRecorderType eRecorderType, 
            [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecordState")] out ATLAS.EComRecordState eRecorderState);
        
        /// <summary>
        /// MarshalAs and MarshalAsAttribute name the same attribute, so the return is marshaled
        /// exactly as in the IATLAS7 declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispId(109), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ATLAS.SessionDetails get_SessionDetails([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);
        
        [System.Runtime.InteropServices.DispId(110), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SessionStartAndEndTime(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, 
            out double pdfStartTime, 
            out double pdfEndTime);
        
        /// <summary>
        /// First member added by IATLAS8, under DispId 111. The session is identified by strKey
        /// plus strConnectionString instead of a file path, and both go across as BSTRs. The
        /// connection string is passed through as text, unchanged and unparsed on the managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(111), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSessionFromSQLRace(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strKey, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strConnectionString);
        
        /// <summary>
        /// Both arguments use the same VARIANT marshaling as LoadMultipleSessions, so each can
        /// carry a string array as a SAFEARRAY of BSTRs. Both are ref, so each needs an assignable
        /// variable and may come back holding whatever the callee leaves in it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(112), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadMultipleSessionsFromSQLRace(
            [System.Runtime.InteropServices.In()] int nLayer, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrKeys, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrConnectionStrings);
        
        /// <summary>
        /// Counterpart of get_SessionDetails that is keyed by key and connection string instead of
        /// a path. Because it has parameters, it keeps the get_ method form, and the SessionDetails
        /// result comes back as a wrapper on the unmanaged object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(113), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ATLAS.SessionDetails get_SessionDetailsFromSQLRace(
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strKey, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strConnectionString);
    }
    
    /// <summary>
    /// InterfaceIsIDispatch makes this a pure dispinterface: its members are reached through
    /// IDispatch::Invoke using each DispId. For that reason the DispIds, not the order of
    /// declaration, must match the caller's, and renumbering a member breaks delivery of that
    /// callback.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.Guid("3C250CAC-6CC9-11D2-9457-00004B48467E")]
    [System.Runtime.InteropServices.ComImport()]
    public interface IATLASEventsSink {
        
        /// <summary>
        /// Carries the layer and a path string. The BSTR is copied into a managed string before the
        /// implementing method sees it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSessionLoaded(
            [System.Runtime.InteropServices.In()] int lLayer, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUNCPath);
        
        [System.Runtime.InteropServices.DispId(2), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSessionClosed(
            [System.Runtime.InteropServices.In()] int lLayer, 
            [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUNCPath);
        
        /// <summary>
        /// OnTelemetryStarted and OnTelemetryStopped pass only the layer, so an implementation that
        /// needs more about that layer has to ask the application object for it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnTelemetryStarted([System.Runtime.InteropServices.In()] int lLayer);
        
        [System.Runtime.InteropServices.DispId(4), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnTelemetryStopped([System.Runtime.InteropServices.In()] int lLayer);
        
        /// <summary>
        /// Passes the layer, a lap number and a lap time as a double. Nothing here fixes the time's
        /// unit or requires lap numbers to rise.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewLap(
            [System.Runtime.InteropServices.In()] int lLayer, 
            [System.Runtime.InteropServices.In()] int nLapNumber, 
            [System.Runtime.InteropServices.In()] double dfLapTime);
        
        [System.Runtime.InteropServices.DispId(6), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewBurst([System.Runtime.InteropServices.In()] int lLayer);
        
        [System.Runtime.InteropServices.DispId(7), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnUploadCompleted([System.Runtime.InteropServices.In()] int lLayer);
        
        /// <summary>
        /// Unlike the layer callbacks, this one identifies the export by name and type strings. It
        /// also passes start and end times, a lap number, a lap time and the time taken, all by
        /// value and all in this fixed order.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnExportCompleted(
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strExportName, 
            [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strType, 
            [System.Runtime.InteropServices.In()] double dfStartTime, 
            [System.Runtime.InteropServices.In()] double dfEndTime, 
            [System.Runtime.InteropServices.In()] int lLapNumber, 
            [System.Runtime.InteropServices.In()] double dfLapTime, 
            [System.Runtime.InteropServices.In()] double dfTimeTaken);
        
        [System.Runtime.InteropServices.DispId(9), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnStartOfBurst([System.Runtime.InteropServices.In()] int lLayer);
        
        /// <summary>
        /// dwConfigID is declared int, so a 32-bit id with the top bit set reaches the
        /// implementation as a negative number. unchecked((uint)dwConfigID) recovers the original
        /// bits; for example, 0x80000001 arrives as -2147483647.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewParameterList(
            [System.Runtime.InteropServices.In()] int lLayer, 
            [System.Runtime.InteropServices.In()] int dwConfigID);
        
        /// <summary>
        /// Takes no arguments, so it carries no layer and is the same notification whichever layers
        /// are loaded.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnExit();
        
        [System.Runtime.InteropServices.DispId(12), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnUploadStarted([System.Runtime.InteropServices.In()] int lLayer);
        
        [System.Runtime.InteropServices.DispId(13), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnFastestLapUploadCompleted([System.Runtime.InteropServices.In()] int lLayer);
        
        /// <summary>
        /// Only nEventId carries In. For a by-value int, the missing attribute on nLayer marshals
        /// the same way, as an input. Event ids are plain ints with no meaning defined here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(14), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSessionEvent(
            [System.Runtime.InteropServices.In()] int nEventId, 
            int nLayer);
        
        /// <summary>
        /// Same id and layer as OnSessionEvent plus a double time, under its own DispId 15. It is
        /// therefore a distinct callback rather than an overload of DispId 14, and an
        /// implementation must handle each one separately.
        /// </summary>
        [System.Runtime.InteropServices.DispId(15), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSessionEventEx(
            [System.Runtime.InteropServices.In()] int nEventId, 
            int nLayer, 
            double dTime);
        
        /// <summary>
        /// Carries a single double and no layer, so this callback does not tie the cursor value to
        /// any layer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(16), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewCoverageCursor([System.Runtime.InteropServices.In()] double dCoverageCursor);
        
        /// <summary>
        /// No arguments. An implementation that needs the workbook reads it through the application
        /// object's Workbook property.
        /// </summary>
        [System.Runtime.InteropServices.DispId(17), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnWorkbookOpened();
    }

    /// <summary>
    /// ComVisible(false) keeps each delegate here out of what the assembly exposes to COM. Each
    /// delegate from here down repeats the parameter list, including In and MarshalAs, of the sink
    /// method named in its suffix, so a method written for that callback fits the delegate
    /// unchanged.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnSessionLoadedEventHandler(
        [System.Runtime.InteropServices.In()] int lLayer, 
        [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUNCPath);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnSessionClosedEventHandler(
        [System.Runtime.InteropServices.In()] int lLayer, 
        [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strUNCPath);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnTelemetryStartedEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnTelemetryStoppedEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnNewLapEventHandler(
        [System.Runtime.InteropServices.In()] int lLayer, 
        [System.Runtime.InteropServices.In()] int nLapNumber, 
        [System.Runtime.InteropServices.In()] double dfLapTime);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnNewBurstEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnUploadCompletedEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    /// <summary>
    /// The seven parameters follow the sink's OnExportCompleted order. Reordering the four doubles
    /// would still compile and would silently swap values such as dfStartTime and dfEndTime.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnExportCompletedEventHandler(
        [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strExportName, 
        [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strType, 
        [System.Runtime.InteropServices.In()] double dfStartTime, 
        [System.Runtime.InteropServices.In()] double dfEndTime, 
        [System.Runtime.InteropServices.In()] int lLapNumber, 
        [System.Runtime.InteropServices.In()] double dfLapTime, 
        [System.Runtime.InteropServices.In()] double dfTimeTaken);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnStartOfBurstEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnNewParameterListEventHandler(
        [System.Runtime.InteropServices.In()] int lLayer, 
        [System.Runtime.InteropServices.In()] int dwConfigID);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnExitEventHandler();
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnUploadStartedEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnFastestLapUploadCompletedEventHandler([System.Runtime.InteropServices.In()] int lLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnNewCoverageCursorEventHandler([System.Runtime.InteropServices.In()] double dCoverageCursor);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnWorkbookOpenedEventHandler();
    
    /// <summary>
    /// The two session-event delegates come last although their sink methods carry DispIds 14 and
    /// 15. Declaration order among delegates has no effect, because each delegate is an independent
    /// type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnSessionEventEventHandler(
        [System.Runtime.InteropServices.In()] int nEventId, 
        int nLayer);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void IATLASEventsSink_OnSessionEventExEventHandler(
        [System.Runtime.InteropServices.In()] int nEventId, 
        int nLayer, 
        double dTime);

    /// <summary>
    /// A dual COM collection interface. Deriving from IEnumerable lets C# foreach walk it, with the
    /// enumerator coming from the DispId -4 member below.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("3c250cd1-6cc9-11d2-9457-00004b48467e")]
    [System.Runtime.InteropServices.ComImport()]
    public interface IDisplayLayers : System.Collections.IEnumerable {

        /// <summary>
        /// DispId -4 is the standard COM id for a collection's new-enumerator member. The custom
        /// marshaler wraps the IEnumVARIANT the object returns so it works as a managed
        /// IEnumerator. new hides the inherited IEnumerable.GetEnumerator, so callers of
        /// IDisplayLayers bind to this declaration with its marshaling. FRestricted and FHidden
        /// keep the member out of scripting and browsers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4), System.Runtime.InteropServices.TypeLibFunc(System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted | System.Runtime.InteropServices.TypeLibFuncFlags.FHidden), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// A parameterized property exposed as a get_ method, since C# cannot name an indexed
        /// property. The bool return is marshaled by default as a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_IsSelected([System.Runtime.InteropServices.In()] int lLayer);
    }

    /// <summary>
    /// Declares no base interface beyond what its flags give it. Its vtable holds the members below
    /// in declaration order, so Refresh, with DispId 100, takes the slot between Type and StayLive
    /// even though its DispId is out of sequence.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("3c250cb4-6cc9-11d2-9457-00004b48467e")]
    [System.Runtime.InteropServices.ComImport()]
    public interface IDisplay {
        
        /// <summary>
        /// Typed as ATLAS.DisplayLayers and marshaled as an interface pointer, so the caller gets a
        /// wrapper on the display's unmanaged layer object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        ATLAS.DisplayLayers Layers {
            [System.Runtime.InteropServices.DispId(1), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(2)]
        ATLAS.DisplayParameters Parameters {
            [System.Runtime.InteropServices.DispId(2), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(3)]
        ATLAS.ITimeBase TimeBase {
            [System.Runtime.InteropServices.DispId(3), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Read-write: the setter sends the new value as a BSTR under the same DispId 4 as the
        /// getter, and late-bound callers tell the two apart as a property get or a property put.
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        string Name {
            [System.Runtime.InteropServices.DispId(4), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            
            [System.Runtime.InteropServices.DispId(4), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Read-only. On this interface, changing which layer is active can only be done through
        /// the ActiveLayerIndex setter below.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        ATLAS.ILayer ActiveLayer {
            [System.Runtime.InteropServices.DispId(5), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispId(6)]
        int ActiveLayerIndex {
            [System.Runtime.InteropServices.DispId(6), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            
            [System.Runtime.InteropServices.DispId(6), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        
        /// <summary>
        /// Read-write enum that crosses as its underlying integer, so only values the unmanaged
        /// side defines for EActiveLink are meaningful when set.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        ATLAS.EActiveLink ActiveLink {
            [System.Runtime.InteropServices.DispId(7), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            
            [System.Runtime.InteropServices.DispId(7), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        
        /// <summary>
        /// By default on a COM interface, the bool is marshaled as a VARIANT_BOOL in both
        /// directions. Setting it sends the value to the unmanaged object under DispId 8.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        bool LiveMode {
            [System.Runtime.InteropServices.DispId(8), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            
            [System.Runtime.InteropServices.DispId(8), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        
        [System.Runtime.InteropServices.DispId(9)]
        string Type {
            [System.Runtime.InteropServices.DispId(9), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Placed between Type and StayLive, so its vtable slot comes before StayLive's accessors.
        /// Moving it would shift those slots even though every DispId would still match.
        /// </summary>
        [System.Runtime.InteropServices.DispId(100), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Refresh();
        
        /// <summary>
        /// Read-write bool under DispId 10, marshaled the same way as LiveMode.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        bool StayLive {
            [System.Runtime.InteropServices.DispId(10), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            
            [System.Runtime.InteropServices.DispId(10), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }

    /// <summary>
    /// Its own IID, with the members declared here laid out after the IDispatch slots. Refresh is
    /// repeated first with DispId 100, so through IDisplay2 it takes that first slot. Cast an
    /// IDisplay to IDisplay2 to reach the pause and overlay calls; the cast performs a
    /// QueryInterface and throws InvalidCastException if the object does not support it.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("b6a6ec27-3c96-43dd-8bd4-0c783f4d8ead")]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)((((System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDual) 
                    | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible) 
                    | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)))]
    public interface IDisplay2 : ATLAS.IDisplay {
        
        [System.Runtime.InteropServices.DispId(100), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Refresh();
        
        /// <summary>
        /// Takes the desired state as a bool argument rather than having separate pause and resume
        /// members. The value crosses as a VARIANT_BOOL by default.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Pause([System.Runtime.InteropServices.In()] bool bPause);
        
        /// <summary>
        /// A method rather than a property, so C# callers write IsPaused(), and late-bound callers
        /// invoke DispId 102 as a method call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool IsPaused();
        
        /// <summary>
        /// Adding and removing an overlay are separate calls keyed by a layer number, so code that
        /// adds an overlay must keep that number to pass to RemoveOverlayLayer later.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddOverlayLayer([System.Runtime.InteropServices.In()] int nLayer);
        
        [System.Runtime.InteropServices.DispId(104), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoveOverlayLayer([System.Runtime.InteropServices.In()] int nLayer);
    }
}
