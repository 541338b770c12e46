/*
 * Declares managed proxies for objects of an unmanaged COM component, plus the enumerations that
 * go with them. Each class is marked ComImport with a Guid, so constructing it with new asks COM
 * to create the object with that class identifier. Every extern member is then forwarded by the
 * runtime to that object instead of running managed code. Strings cross as BSTRs, and object
 * results come back as interface pointers wrapped for managed use, so a display returned by the
 * displays collection can be asked for its layers, parameters, time base and active layer. The
 * collection classes expose GetEnumerator under dispatch id -4 with an enumerator marshaler, which
 * lets foreach walk the COM enumeration.
 */
namespace ATLAS
{
    /// <summary>
    /// COM proxy for one display. Because the class is ComImport, every member must stay extern
    /// with no body, and adding managed logic here fails to compile. ClassInterfaceType.None means
    /// no class interface is generated, so COM clients reach this object only through the
    /// interfaces it lists. The public methods carry dispatch ids 100 to 104 for late-bound
    /// callers, while the explicit IDisplay members are reachable only through a reference typed as
    /// IDisplay.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("3C250CB3-6CC9-11D2-9457-00004B48467E")]
    public class DisplayClass : IDisplay2, Display, IDisplay
    {
        
        /// <summary>
        /// The public Refresh is bound to dispatch id 100, and the explicit IDisplay.Refresh
        /// further down is a separate entry point. Which one a call binds to depends on the static
        /// type of the variable used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(100)]
        public virtual extern void Refresh();

        /// <summary>
        /// The flag is marshaled in only ([In]), so the COM side cannot hand a changed value back
        /// through it; the state is read with IsPaused instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        public virtual extern void Pause([System.Runtime.InteropServices.In()] bool bPause);

        /// <summary>
        /// Each call crosses into COM, and no value is cached in this class, so the result reflects
        /// the object's state at the moment of the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(102)]
        public virtual extern bool IsPaused();

        /// <summary>
        /// The layer number is passed by value as a 32-bit integer. The accepted range, and what
        /// happens for a number already added, are decided by the COM object. A failing HRESULT
        /// from the object is raised as a COMException by the interop layer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        public virtual extern void AddOverlayLayer([System.Runtime.InteropServices.In()] int nLayer);

        /// <summary>
        /// Counterpart of AddOverlayLayer under dispatch id 104; the same kind of integer
        /// identifies the layer to drop.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        public virtual extern void RemoveOverlayLayer([System.Runtime.InteropServices.In()] int nLayer);

        /// <summary>
        /// Explicit getter only: the layer collection arrives as a COM interface pointer
        /// (UnmanagedType.Interface) that the runtime wraps. The collection stays owned by the COM
        /// object, and no setter exists to replace it.
        /// </summary>
        extern DisplayLayers IDisplay.Layers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Parameter collection of this display, returned as an interface pointer. Entries in it
        /// are added and removed by a string parameter id, as declared on DisplayParametersClass.
        /// </summary>
        extern DisplayParameters IDisplay.Parameters
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Time base object of the display, returned as an interface pointer. Only a getter is
        /// declared, so managed code cannot swap the time base through this property.
        /// </summary>
        extern ITimeBase IDisplay.TimeBase
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Read and written as a BSTR, with the setter's [In] making the string caller-to-callee
        /// only. A null string is sent as a null BSTR, and how the COM object treats that, or a
        /// name already in use, is up to the object.
        /// </summary>
        extern string IDisplay.Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// Read-only in this class. The only setter declared for the active layer is on
        /// ActiveLayerIndex below, so changing the active layer goes through the index.
        /// </summary>
        extern ILayer IDisplay.ActiveLayer
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Integer index of the active layer, read and written straight through to COM. Nothing
        /// here checks the range or whether counting starts at zero; a rejected value comes back as
        /// an exception.
        /// </summary>
        extern int IDisplay.ActiveLayerIndex {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// Carries an EActiveLink value, which marshals as its underlying int. A value cast from an
        /// int outside 0 to 2 is passed through unchanged, because no managed code validates it.
        /// </summary>
        extern EActiveLink IDisplay.ActiveLink {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// Two-way flag, marshaled in on set. Reading it back after a set shows the state the COM
        /// object actually kept.
        /// </summary>
        extern bool IDisplay.LiveMode {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }

        /// <summary>
        /// Read-only string, returned as a BSTR and converted to a new managed string on each read.
        /// </summary>
        extern string IDisplay.Type
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Unlike the public Refresh, this explicit implementation has no DispId attribute. A call
        /// made through an IDisplay-typed variable binds here rather than to the public method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void IDisplay.Refresh();

        /// <summary>
        /// Another independent two-way flag with the same marshaling as LiveMode; this class keeps
        /// no relation between the two.
        /// </summary>
        extern bool IDisplay.StayLive {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }

    /// <summary>
    /// Proxy for a display's layer collection. It implements System.Collections.IEnumerable, so
    /// foreach yields each layer as object and the caller casts it to the interface it needs.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("3C250CD0-6CC9-11D2-9457-00004B48467E")]
    public class DisplayLayersClass : IDisplayLayers, DisplayLayers, System.Collections.IEnumerable
    {
        
        /// <summary>
        /// Dispatch id -4 is DISPID_NEWENUM, the id COM uses for enumeration. TypeLibFunc(65)
        /// combines FRestricted (1) and FHidden (64), which hides the member from type-library
        /// browsers. The custom marshaler turns the object's IEnumVARIANT into a managed
        /// IEnumerator, and that is what makes foreach work here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(-4)]
        [System.Runtime.InteropServices.TypeLibFunc(65)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, C" +
            "ustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a" +
            "3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Named like a property getter because C# cannot declare a named property that takes an
        /// argument. Callers pass a layer number and get back the selection state the COM object
        /// reports for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        public virtual extern bool get_IsSelected([System.Runtime.InteropServices.In()] int lLayer);
    }

    /// <summary>
    /// Proxy for a display's parameter collection. Parameters are added and removed by string id
    /// and read back by integer position, and the class enumerates the same way as the layer
    /// collection.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("3C250CD2-6CC9-11D2-9457-00004B48467E")]
    public class DisplayParametersClass : IDisplayParameters, DisplayParameters, System.Collections.IEnumerable
    {
        
        /// <summary>
        /// Same DISPID_NEWENUM enumerator pattern as the layer collection: foreach over the
        /// parameters yields each item as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(-4)]
        [System.Runtime.InteropServices.TypeLibFunc(65)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, C" +
            "ustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a" +
            "3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Adds the parameter with the given id and returns its IParameter interface. Whether a
        /// duplicate or unknown id fails or returns an existing entry is decided by the COM object.
        /// A failure surfaces as a COMException rather than a null result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(100)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IParameter Add([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// Takes the same kind of string id as Add, not a position, so removing an entry does not
        /// require knowing its index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        public virtual extern void Remove([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strParamID);

        /// <summary>
        /// Positional access to a parameter. C# has no named indexed property, so the getter is
        /// exposed as an ordinary method. The index base, and the behaviour past the end, belong to
        /// the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(102)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IParameter get_Index([System.Runtime.InteropServices.In()] int nIndex);
    }

    /// <summary>
    /// Proxy for the collection of displays. It creates displays of each kind by name, removes them
    /// by name and loads one from a path. Displays are found by integer position through get_Index
    /// or by string through the interface indexers. The public members serve late-bound and
    /// class-typed callers, while the explicit IDisplays and IDisplays2 members serve calls made
    /// through those interface types.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("3C250CB1-6CC9-11D2-9457-00004B48467E")]
    public class DisplaysClass : IDisplays2, Displays, IDisplays
    {
        
        /// <summary>
        /// Public enumerator under DISPID_NEWENUM. The explicit IDisplays.GetEnumerator further
        /// down is the one reached when the variable is typed as IDisplays.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(-4)]
        [System.Runtime.InteropServices.TypeLibFunc(65)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, C" +
            "ustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a" +
            "3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Integer lookup returning IDisplay. It complements the string-keyed indexers, which exist
        /// only on the IDisplays and IDisplays2 interfaces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay get_Index([System.Runtime.InteropServices.In()] int nIndex);

        /// <summary>
        /// Each Create method takes the new display's name as a BSTR and returns it as IDisplay,
        /// and they differ only in dispatch id and in the kind of display the COM object builds.
        /// Casting the returned IDisplay to another interface makes the runtime query the COM
        /// object for it, and an unsupported interface throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(100)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateBar([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateCircuit([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(102)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateFourier([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateHistogram([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateLoadmap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateNumeric([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(107)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreatePitwall([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(108)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateScatter([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(109)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateSummary([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(110)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateWaveform([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(111)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateError([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(112)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateEvent([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(113)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay CreateMap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        /// <summary>
        /// Removes a display by its name string rather than by position or by object reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(114)]
        public virtual extern void Remove([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        /// <summary>
        /// Builds a display from a file path instead of a name. The path is handed to the COM
        /// object as a BSTR, and the new display comes back as IDisplay like the Create methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(115)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern IDisplay LoadDisplay([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPath);

        /// <summary>
        /// Explicit IDisplays enumerator. It uses the same marshaler and hidden, restricted flags
        /// as the public one but has no DispId attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.TypeLibFunc(65)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, C" +
            "ustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a" +
            "3a")]
        extern System.Collections.IEnumerator IDisplays.GetEnumerator();

        /// <summary>
        /// String-keyed lookup, reachable only through an IDisplays reference; strIndex is sent as
        /// a BSTR.
        /// </summary>
        extern IDisplay IDisplays.this[[System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strIndex]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Read from COM on each access; no count is stored in this class, so the value always
        /// comes from the object.
        /// </summary>
        extern int IDisplays.Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Current active display as an IDisplay interface pointer; no setter is declared, so it is
        /// read-only here.
        /// </summary>
        extern IDisplay IDisplays.ActiveDisplay
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IDisplays2 declares its own indexer, Count and ActiveDisplay with the same shapes as
        /// IDisplays. Each one therefore needs its own explicit implementation, even though all of
        /// them forward to the same COM object.
        /// </summary>
        extern IDisplay IDisplays2.this[[System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strIndex]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        extern int IDisplays2.Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        extern IDisplay IDisplays2.ActiveDisplay
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Explicit IDisplays versions of the create methods, paired one to one with the public
        /// ones above. The declared type of the caller's variable decides which of the two is
        /// bound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateBar([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateCircuit([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateFourier([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateHistogram([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateLoadmap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateNumeric([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreatePitwall([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateScatter([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateSummary([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateWaveform([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateError([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateEvent([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        extern IDisplay IDisplays.CreateMap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);

        /// <summary>
        /// Explicit IDisplays.Remove; like the public Remove, it takes a name string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void IDisplays.Remove([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strName);
    }

    /// <summary>
    /// Values run 0 to 2, and this is the type carried by IDisplay.ActiveLink.
    /// default(EActiveLink), and so any unset field of this type, is LinkDurationAndPosition.
    /// </summary>
    public enum EActiveLink
    {
        
        LinkDurationAndPosition = 0,
        
        LinkPositionOnly = 1,
        
        LinkIndependent = 2,
    }

    /// <summary>
    /// Contiguous values 0 to 2; default(ECheckMode) is CheckCursor.
    /// </summary>
    public enum ECheckMode
    {
        
        CheckCursor = 0,
        
        CheckTimebase = 1,
        
        CheckSession = 2,
    }

    /// <summary>
    /// The states run 0 to 4, and COM_IDLE is the default. COM_RECORD_STATE_COUNT is one past
    /// COM_AUTO_RECORDING.
    /// </summary>
    public enum EComRecordState
    {
        
        COM_IDLE = 0,
        
        COM_MONITOR_UNIT_STATUS = 1,
        
        COM_AUTORECORD_IDLE = 2,
        
        COM_MANUAL_RECORDING = 3,
        
        COM_AUTO_RECORDING = 4,
        
        /// <summary>
        /// Equals 5, the number of members before it, so it can size an array indexed by state. For
        /// example, a loop from COM_IDLE while less than this value visits exactly the five values
        /// 0 to 4.
        /// </summary>
        COM_RECORD_STATE_COUNT = 5,
    }

    /// <summary>
    /// Values 0 to 6 with COM_TYPE_NONE as 0, so default(EComRecorderType) is COM_TYPE_NONE. Unlike
    /// the record-state and destination enumerations, it has no trailing count member.
    /// </summary>
    public enum EComRecorderType
    {
        
        COM_TYPE_NONE = 0,
        
        COM_TYPE_DATA_SEVER_TELEMETRY = 1,
        
        COM_TYPE_DATA_SEVER_WIRELINK = 2,
        
        COM_TYPE_DIRECT_TELEMETRY = 3,
        
        COM_TYPE_DIRECT_WIRELINK = 4,
        
        COM_TYPE_NARROW_BAND = 5,
        
        COM_TYPE_FILE = 6,
    }

    /// <summary>
    /// COM_SESSION_DESTINATION_COUNT is 3, the number of members before it, and that count includes
    /// COM_SESSION_DESTINATION_UNKNOWN at 2. The default value is COM_SESSION_DESTINATION_SQLRACE,
    /// not UNKNOWN.
    /// </summary>
    public enum EComSessionDestination
    {
        
        COM_SESSION_DESTINATION_SQLRACE = 0,
        
        COM_SESSION_DESTINATION_SESSIONFILE = 1,
        
        COM_SESSION_DESTINATION_UNKNOWN = 2,
        
        COM_SESSION_DESTINATION_COUNT = 3,
    }

    /// <summary>
    /// Each nonzero member is a distinct single bit (1, 2, 4, 0x20, 0x40), so values can be
    /// combined with | and tested with &amp;; for example, Valid | OutOfRange is 5. The enum has no
    /// Flags attribute, so ToString on 5 prints "5" rather than the member names. DataStatusInvalid
    /// is 0, so (s &amp; DataStatusInvalid) is always 0, and invalidity has to be tested with ==
    /// instead.
    /// </summary>
    public enum EDataStatus
    {
        
        DataStatusInvalid = 0,
        
        DataStatusValid = 0x1,
        
        DataStatusDefault = 0x2,
        
        DataStatusOutOfRange = 0x4,
        
        /// <summary>
        /// Enum.IsDefined on a combined value such as 0x21 (Valid | Missing) returns false, because
        /// that value matches no single member.
        /// </summary>
        DataStatusMissing = 0x20,
        
        DataStatusPageFault = 0x40,
    }

    /// <summary>
    /// Contiguous values 0 to 4; default(ELapType) is LapTypeMainStraight, not LapTypeDefault,
    /// which is 2.
    /// </summary>
    public enum ELapType
    {
        
        LapTypeMainStraight = 0,
        
        LapTypePitLane = 1,
        
        LapTypeDefault = 2,
        
        LapTypeStart = 3,
        
        LapTypeEnd = 4,
    }

    /// <summary>
    /// Values 0 to 7 with DataSourceUnknown as 0, so a zeroed or uninitialized value reads as
    /// DataSourceUnknown.
    /// </summary>
    public enum EParameterDataSource
    {
        
        DataSourceUnknown = 0,
        
        DataSourceBurst = 1,
        
        DataSourceDataLab = 2,
        
        DataSourceSlowRow = 3,
        
        DataSourceMerged = 4,
        
        DataSourceFunction = 5,
        
        DataSourceSynchro = 6,
        
        DataSourceLap = 7,
    }

    /// <summary>
    /// Members are listed in descending order (Mean 3, Maximum 2, Minimum 1), and there is no
    /// member for 0. So default(ESampleMode) matches no named value and prints as "0". Comparisons
    /// such as &lt; follow the numbers, not the order of listing.
    /// </summary>
    public enum ESampleMode
    {
        
        SampleModeMean = 3,
        
        SampleModeMaximum = 2,
        
        SampleModeMinimum = 1,
    }

    /// <summary>
    /// Contiguous values 0 to 3; YScaleOff is 0 and is therefore also the default value.
    /// </summary>
    public enum EYScaleMode
    {
        
        YScaleOff = 0,
        
        YScaleAutomatic = 1,
        
        YScaleLeft = 2,
        
        YScaleRight = 3,
    }
}
