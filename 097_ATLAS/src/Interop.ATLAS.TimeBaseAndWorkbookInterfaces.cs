/*
 * Declares managed COM interop bindings for a host's time base, sessions, session events, user
 * properties, recorder status and workbook objects, plus delegates that match the time-base event
 * sink. Each interface is a ComImport binding: the runtime wraps a COM object, and calls go
 * through its vtable for dual interfaces or through IDispatch::Invoke by DispId for the sink.
 * Collections expose DISPID_NEWENUM enumerators, which a custom marshaler turns into IEnumerator
 * so foreach works. Times cross as doubles and laps as ints; the COM side decides which units and
 * ranges it accepts.
 */
namespace ATLAS
{
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The four delegates mirror the ITimeBaseEventsSink methods one for one in name and
    /// parameters, so a handler can be attached per event; ComVisible(false) keeps them out of any
    /// type library exported from this assembly.
    /// </summary>
    [ComVisible(false)]
    public delegate void ITimeBaseEventsSink_OnNewCoverageCursorEventHandler([In] double dCoverageCursor);

    [ComVisible(false)]
    public delegate void ITimeBaseEventsSink_OnNewCursorEventHandler();

    [ComVisible(false)]
    public delegate void ITimeBaseEventsSink_OnNewTimeBaseEventHandler();

    [ComVisible(false)]
    public delegate void ITimeBaseEventsSink_OnScrollEventHandler();

    /// <summary>
    /// Session-event collection that adds enumeration, Add and two lookups on top of
    /// ISessionEvents3; it is vtable bound, so the order of declarations here fixes the slot order
    /// and has to match the COM type.
    /// </summary>
    [ComImport]
    [Guid("6E0C6914-85D6-4428-8079-8BBE491F499F")]
    [TypeLibType(0x10d0)]
    public interface ISessionEvents4 : ISessionEvents3
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM; the custom marshaler wraps the returned IEnumVARIANT as an
        /// IEnumerator, so callers can use foreach over the events.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(0x41)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();

        /// <summary>
        /// The three strings cross as BSTRs; dfTime is a double carrying the event time, and
        /// nPriority and bVolatile go across as plain values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Add([In][MarshalAs(UnmanagedType.BStr)] string strEventName, [In][MarshalAs(UnmanagedType.BStr)] string strDescription, [MarshalAs(UnmanagedType.BStr), In] string strGroupName, [In] int nPriority, [In] bool bVolatile, [In] double dfTime);

        /// <summary>
        /// SpecialName marks this as a property accessor in the type library; C# has no
        /// parameterized properties, so callers invoke get_EventById directly with the id.
        /// </summary>
        [SpecialName]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        ISessionEvent get_EventById([In] int lEventId);

        /// <summary>
        /// Same accessor pattern as get_EventById, but the lookup is keyed by both the id and a
        /// time value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [SpecialName]
        ISessionEvent get_EventByIdAndTime([In] int lEventId, [In] double dfTime);
    }

    /// <summary>
    /// Session collection that exposes only enumeration; redeclaring GetEnumerator with new
    /// attaches DISPID_NEWENUM and the enumerator marshaler in place of the plain IEnumerable
    /// member.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("A64DB579-95EA-4E4A-B843-D5EFD15432C5")]
    public interface ISessions : IEnumerable
    {
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Three read-only time properties, then the 100-series navigation methods and the 200-series
    /// range methods; late-bound COM callers resolve members by DispId, while managed calls use the
    /// vtable slot given by the order of declarations, so members must stay in this order.
    /// </summary>
    [Guid("3C250CCE-6CC9-11D2-9457-00004B48467E")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITimeBase
    {
        /// <summary>
        /// Getter only: managed code reads these values from the COM object and changes the time
        /// base only through the methods below.
        /// </summary>
        [DispId(1)]
        double StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        [DispId(2)]
        double EndTime
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(3)]
        double CursorTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }

        /// <summary>
        /// The DispIds are fixed by the COM type, so renumbering one would make late-bound calls
        /// reach a different member or fail.
        /// </summary>
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Refresh();

        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Goto([In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        void GotoStartSession();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        void GotoEndSession();

        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GotoLap([In] int nLap);

        /// <summary>
        /// The offset comes first and the lap number second, both here and in GotoTimeFromEndLap.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        void GotoTimeFromStartLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        void GotoTimeFromEndLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(108)]
        void GotoTimeFromStartSession([In] double dfTimeFromStartSession);

        [DispId(109)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GotoTimeFromEndSession([In] double dfTimeFromEndSession);

        /// <summary>
        /// SetTimebase takes absolute start and end times, unlike the 206–209 methods, which take a
        /// start plus a duration; for example, TimeFromStartSession(10, 5) passes start 10 and
        /// duration 5 rather than an end of 15.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(200)]
        void SetTimebase([In] double dfStartTime, [In] double dfEndTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(201)]
        void FastestLap();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(202)]
        void LatestLap();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        void TimedLaps();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        void AllLaps();

        /// <summary>
        /// Takes two lap numbers, a start and an end; no time values are passed.
        /// </summary>
        [DispId(205)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Laps([In] int nStartLap, [In] int nEndLap);

        [DispId(206)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void TimeFromStartLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(207)]
        void TimeFromEndLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(208)]
        void TimeFromStartSession([In] double dfStart, [In] double dfDuration);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(209)]
        void TimeFromEndSession([In] double dfStart, [In] double dfDuration);
    }

    /// <summary>
    /// Restates every ITimeBase member with new, in the same order and with the same DispIds, then
    /// appends SetOverlayTimebase; a managed ComImport interface gets no slots from its base, so
    /// this repetition lines up the inherited slots with the COM vtable.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("2C9A1A2E-3CDD-4C30-A2CD-26EAA9D23133")]
    [ComImport]
    public interface ITimeBase2 : ITimeBase
    {
        [DispId(1)]
        new double StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        [DispId(2)]
        new double EndTime
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(3)]
        new double CursorTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }

        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void Refresh();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        new void Goto([In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        new void GotoStartSession();

        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GotoEndSession();

        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GotoLap([In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        new void GotoTimeFromStartLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        new void GotoTimeFromEndLap([In] double dfTimeFromEndLap, [In] int nLap);

        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void GotoTimeFromStartSession([In] double dfTimeFromStartSession);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(109)]
        new void GotoTimeFromEndSession([In] double dfTimeFromEndSession);

        [DispId(200)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void SetTimebase([In] double dfStartTime, [In] double dfEndTime);

        [DispId(201)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void FastestLap();

        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void LatestLap();

        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void TimedLaps();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        new void AllLaps();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(205)]
        new void Laps([In] int nStartLap, [In] int nEndLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(206)]
        new void TimeFromStartLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(207)]
        new void TimeFromEndLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(208)]
        new void TimeFromStartSession([In] double dfStart, [In] double dfDuration);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(209)]
        new void TimeFromEndSession([In] double dfStart, [In] double dfDuration);

        /// <summary>
        /// The only member new to ITimeBase2: it takes an absolute start and end like SetTimebase,
        /// plus a layer number as the first argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(210)]
        void SetOverlayTimebase([In] int nLayer, [In] double dfStartTime, [In] double dfEndTime);
    }

    /// <summary>
    /// Outgoing event interface that the COM side calls on a subscriber; because it is IDispatch
    /// only, calls arrive through Invoke by DispId, so the DispIds, not the order of declarations,
    /// tie each method to its event.
    /// </summary>
    [Guid("3C250CCF-6CC9-11D2-9457-00004B48467E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITimeBaseEventsSink
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnNewTimeBase();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnNewCursor();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnScroll();

        /// <summary>
        /// The only event that carries data, a double, which matches the one-parameter delegate
        /// declared above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void OnNewCoverageCursor([In] double dCoverageCursor);
    }

    /// <summary>
    /// Enumerable collection of UserProperty objects with indexed read, Add by name and Remove by
    /// index.
    /// </summary>
    [Guid("3C250CD5-6CC9-11D2-9457-00004B48467E")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IUserProperties : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Indexed read by int position, surfaced as a get_ method because C# interfaces cannot
        /// declare parameterized properties.
        /// </summary>
        [SpecialName]
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        UserProperty get_Index([In] int nIndex);

        /// <summary>
        /// Value is marshaled as UnmanagedType.Struct, which is a VARIANT, so the runtime converts
        /// the boxed object to a VARIANT before the call; the method returns a UserProperty
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        UserProperty Add([In][MarshalAs(UnmanagedType.BStr)] string strName, [In][MarshalAs(UnmanagedType.Struct)] object Value);

        /// <summary>
        /// Removal goes by int index, while Add identifies the entry by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void Remove([In] int nIndex);
    }

    /// <summary>
    /// Read-only status: a record state as EComRecordState plus two file paths returned as BSTRs.
    /// </summary>
    [Guid("A5F3AE5D-2077-4299-8A89-3BCE65E35125")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IVTSStatus
    {
        /// <summary>
        /// ComAliasName only records that the type library declared this type under the alias
        /// ATLAS.EComRecordState; it does not change marshaling.
        /// </summary>
        [DispId(1)]
        [ComAliasName("ATLAS.EComRecordState")]
        EComRecordState ActiveRecorderRecordState
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("ATLAS.EComRecordState")]
            get;
        }

        [DispId(2)]
        string SSNFilePath
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(3)]
        string SSVFilePath
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// Workbook object with three read-only object properties, a read-only Path, Refresh, and seven
    /// read-write string properties; it is vtable bound like the interfaces above.
    /// </summary>
    [Guid("3C250CB0-6CC9-11D2-9457-00004B48467E")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    [ComImport]
    public interface IWorkbook
    {
        /// <summary>
        /// Displays, Layers and UserProperties are all getter only and return interface pointers.
        /// </summary>
        [DispId(1)]
        IDisplays Displays
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(2)]
        Layers Layers
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The getter and setter share DispId 3 as a property get/put pair, and the string crosses
        /// as a BSTR in both directions; the six string properties after it follow the same
        /// pattern.
        /// </summary>
        [DispId(3)]
        string LiveDistanceParameter
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In]
            set;
        }

        [DispId(4)]
        string HistoricDistanceParameter
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(5)]
        string SpeedParameter
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [DispId(5)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(6)]
        string GearParameter
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(6)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        [DispId(7)]
        string ThrottleParameter
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(7)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(7)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(8)]
        string RevsParameter
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(9)]
        string LateralGParameter
        {
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [DispId(9)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(10)]
        string Path
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Refresh has DispId 100 yet sits between Path and UserProperties; its vtable slot comes
        /// from this position, not from the DispId, so moving it would shift the slot of
        /// UserProperties.
        /// </summary>
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Refresh();

        [DispId(11)]
        UserProperties UserProperties
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Adds ClosePage and OpenPage after the IWorkbook members and restates Refresh with new under
    /// the same DispId 100.
    /// </summary>
    [Guid("7694D85B-9F24-4FC8-9A5C-679F0417364C")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IWorkbook2 : IWorkbook
    {
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void Refresh();

        /// <summary>
        /// ClosePage takes both a name and an int index, while OpenPage takes only a path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void ClosePage([In][MarshalAs(UnmanagedType.BStr)] string strName, [In] int unIndex);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void OpenPage([In][MarshalAs(UnmanagedType.BStr)] string strPath);
    }

}
