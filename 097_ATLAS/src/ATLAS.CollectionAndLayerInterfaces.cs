/*
 * Declares the COM interop interfaces through which managed code calls the host application's
 * display, parameter, lap, marker and layer objects; nothing here has a body, so every call goes
 * to the COM server through a runtime-callable wrapper. Each interface is marked [ComImport] with
 * a fixed Guid, which the CLR uses as the interface ID when it queries the COM object. The member
 * order sets the vtable slots and the DispIds serve late-bound callers, so both must match the
 * server's type library. The collections expose their enumerator at DISPID_NEWENUM (-4) through a
 * custom marshaler, which lets C# foreach walk them. Warning 1591 (missing XML doc comment) is
 * turned off because the public members have no doc comments.
 */
#pragma warning disable 1591

namespace ATLAS
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    
    
    /// <summary>
    /// Collection of the parameters on a display, keyed by parameter ID string. TypeLibType 4304
    /// combines the Dispatchable, NonExtensible, Dual and Hidden flags, so callers can bind early
    /// through the vtable or late through IDispatch.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("3C250CD3-6CC9-11D2-9457-00004B48467E")]
    [ComImport()]
    public interface IDisplayParameters : IEnumerable
    {
        
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator so that foreach uses this COM slot. The
        /// EnumeratorToEnumVariantMarshaler wraps the IEnumVARIANT the server returns in a managed
        /// IEnumerator. TypeLibFunc 65 marks the member Restricted and Hidden, the usual form for
        /// _NewEnum.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();
        
        /// <summary>
        /// Adds the parameter named by the ID and returns its interface. The BStr attributes
        /// marshal the managed string as a COM BSTR. What the server does with an unknown or
        /// duplicate ID is decided on the server side.
        /// </summary>
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IParameter Add([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);
        
        [DispId(101)]
        void Remove([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);
        
        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IParameter get_Index([In] int nIndex);
    }

    /// <summary>
    /// Collection of displays. Members can be read by name through the indexer or by position
    /// through get_Index, and display objects of each supported kind are created through the Create
    /// methods.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("3C250CB2-6CC9-11D2-9457-00004B48467E")]
    [ComImport()]
    public interface IDisplays : IEnumerable
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Default member (DispId 0), so late-bound clients can index the collection directly by a
        /// string key. Each lookup crosses into the COM server.
        /// </summary>
        [DispId(0)]
        IDisplay this[[In] [MarshalAs(UnmanagedType.BStr)] string strIndex]
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(1)]
        int Count
        {
            [DispId(1)]
            get;
        }

        /// <summary>
        /// Positional access is a plain method rather than a second indexer, because C# interfaces
        /// cannot declare indexers that differ only in parameter type under different DispIds. The
        /// valid index range is set by the server, not by this declaration.
        /// </summary>
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay get_Index([In] int nIndex);

        [DispId(11)]
        IDisplay ActiveDisplay
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Each Create method takes the new display's name and returns it as IDisplay. The kinds
        /// differ only in DispId, and those IDs need not be contiguous because late binding looks
        /// each one up separately.
        /// </summary>
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateBar([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateCircuit([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateFourier([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(103)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateHistogram([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(104)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateLoadmap([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(105)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateNumeric([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(107)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreatePitwall([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(108)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateScatter([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(109)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateSummary([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(110)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateWaveform([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(111)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateError([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(112)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateEvent([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay CreateMap([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        /// <summary>
        /// Removes a display by the same name string used to create or index it.
        /// </summary>
        [DispId(114)]
        void Remove([In] [MarshalAs(UnmanagedType.BStr)] string strName);
    }

    /// <summary>
    /// Later version of IDisplays with its own interface ID. COM interop does not carry
    /// base-interface vtable slots into a derived interface, so every IDisplays member is declared
    /// again with new, in the original order, before LoadDisplay. Reordering or dropping any of
    /// these lines would shift LoadDisplay into the wrong slot.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("64BDB8FD-37BE-42B2-BF0C-FF0F38AE126F")]
    [ComImport()]
    public interface IDisplays2 : IDisplays
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// The redeclared members keep the same DispIds as in IDisplays, so late-bound calls
        /// resolve the same way through either interface.
        /// </summary>
        [DispId(0)]
        new IDisplay this[[In] [MarshalAs(UnmanagedType.BStr)] string strIndex]
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(1)]
        new int Count
        {
            [DispId(1)]
            get;
        }

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay get_Index([In] int nIndex);

        [DispId(11)]
        new IDisplay ActiveDisplay
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateBar([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateCircuit([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateFourier([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(103)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateHistogram([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(104)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateLoadmap([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(105)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateNumeric([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(107)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreatePitwall([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(108)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateScatter([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(109)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateSummary([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(110)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateWaveform([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(111)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateError([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(112)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateEvent([In] [MarshalAs(UnmanagedType.BStr)] string strName);
        
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IDisplay CreateMap([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        [DispId(114)]
        new void Remove([In] [MarshalAs(UnmanagedType.BStr)] string strName);

        /// <summary>
        /// The only member added in IDisplays2. It creates a display from a path string passed as a
        /// BSTR and returns it, and it occupies the vtable slot directly after Remove.
        /// </summary>
        [DispId(115)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDisplay LoadDisplay([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
    }

    /// <summary>
    /// Collection of laps. Reads are by lap number, Add takes a time and Remove takes an integer.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("3C250CC2-6CC9-11D2-9457-00004B48467E")]
    [ComImport()]
    public interface ILaps : IEnumerable
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();
        
        /// <summary>
        /// Looks a lap up by its number and returns it marshalled as an interface. Whether the
        /// numbering starts at zero or one is up to the server.
        /// </summary>
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Lap get_Number([In] int lNumber);
        
        /// <summary>
        /// Adds a lap at the given time value. Add passes only the double, so the server assigns
        /// the lap its number.
        /// </summary>
        [DispId(100)]
        void Add([In] double dfTime);
        
        [DispId(101)]
        void Remove([In] int nLap);
    }
    
    /// <summary>
    /// Read-only view of one layer: its name, description, recording and session-loaded flags, the
    /// session, and the time base. ILayer does not derive from IEnumerable. Every member is a
    /// getter that calls into the server, so values can change between reads.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("D62BDAE9-C98B-11D6-97EA-00300503D548")]
    [ComImport()]
    public interface ILayer
    {
        
        [DispId(1)]
        string Name
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(2)]
        string Description
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(4)]
        bool IsSessionLoaded
        {
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        ISession Session {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(6)]
        bool IsRecording {
            [DispId(6)]
            get;
        }

        [DispId(7)]
        ITimeBase TimeBase {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Later version of ILayer. The six original getters are declared again with new and the same
    /// DispIds so that the vtable layout matches, and the Sessions getter follows them as the
    /// seventh slot.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("8E544A47-22A8-4CA0-8D18-483ECBF2F3FB")]
    [ComImport()]
    public interface ILayer2 : ILayer
    {
        
        [DispId(1)]
        new string Name
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(2)]
        new string Description
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(4)]
        new bool IsSessionLoaded
        {
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        new ISession Session {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(6)]
        new bool IsRecording {
            [DispId(6)]
            get;
        }
        
        [DispId(7)]
        new ITimeBase TimeBase {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The only member added in ILayer2. It returns the Sessions object, where ILayer offers
        /// only the single Session property.
        /// </summary>
        [DispId(8)]
        Sessions Sessions {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// Layer collection that can only be enumerated. With no Count or indexer, callers reach
    /// individual layers only through foreach.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("3C250CB6-6CC9-11D2-9457-00004B48467E")]
    [ComImport()]
    public interface ILayers : IEnumerable
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Collection of markers. Add takes a name and a time, while Remove takes an integer index.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("3C250CC6-6CC9-11D2-9457-00004B48467E")]
    [ComImport()]
    public interface IMarkers : IEnumerable
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();
        
        /// <summary>
        /// Adds a marker with the given name and time value. The name crosses as a BSTR and the
        /// time as a double.
        /// </summary>
        [DispId(100)]
        void Add([In] [MarshalAs(UnmanagedType.BStr)] string strMarkerName, [In] double dfTime);
        
        [DispId(101)]
        void Remove([In] int nMarker);
    }
    
    /// <summary>
    /// Overlay layer collection with its own interface ID. Like ILayers, it exposes only the
    /// marshalled enumerator.
    /// </summary>
    [TypeLibType(4304)]
    [Guid("B992CADD-9EED-4369-94FC-A5C82A8A7C21")]
    [ComImport()]
    public interface IOverlayLayers : IEnumerable
    {
        
        [DispId(-4)]
        [TypeLibFunc(65)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarsha" +
            "ler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f" +
            "11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
