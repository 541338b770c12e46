/*
 * Declares managed views of a COM application object as a chain of six interfaces. Each interface
 * extends the one before it and adds one member: batch session loading, session loading with
 * flags, a per-layer data stream name, recorder status, and session details. Every interface is
 * marked ComImport with its own GUID. Casting a COM object reference to one of them makes the
 * runtime call QueryInterface, and calls then go through the native vtable. Interop lays out an
 * interface from its own declarations only, so each derived interface repeats every inherited
 * member with new, in the same order and with the same DispIds, before its added member.
 */
namespace ATLAS {
    /// <summary>
    /// Base interface of the chain. ComImport means there is no managed implementation. The runtime
    /// wraps the COM object and routes each member to the native slot of the same position. The
    /// Guid is the interface ID used when a wrapper is cast to this type. With no InterfaceType
    /// attribute the interface is treated as dual, so the vtable starts with the three IUnknown and
    /// four IDispatch methods. Workbook's getter is therefore zero-based slot 7, Version 8, and so
    /// on through RunChecks at 16.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("4C64F12B-2229-11D7-9805-00300503D548")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface IATLAS {
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime-callable wrapper typed as
        /// IWorkbook. Each property carries the same DispId on the property and on its getter, and
        /// late-bound callers find the member by that number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        IWorkbook Workbook {
            // InternalCall tells the runtime that the body comes from the COM interop layer and
            // not from managed IL. Every getter and method in these interfaces is marked this way.
            // All properties are get-only, so no setter slot exists and none may be added without
            // changing the native layout.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// The BSTR returned by the native getter is converted to a managed string by the
        /// marshaler. Callers see a .NET string and do not free anything themselves.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Typed as the base IATLAS, even in the derived interfaces. Reaching LoadSessionEx or
        /// RecorderStatus through this result needs a cast to the newer interface. That cast
        /// performs QueryInterface and throws InvalidCastException if the object does not support
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Returns the same base interface type as Application. Code that walks Parent results gets
        /// IATLAS references and must cast them as described above.
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// String result marshaled from a BSTR, like Version.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Another BSTR-marshaled string, kept at slot 12 between Name and VBE.
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Marshaled as IDispatch into a plain object, so no typed interface is offered for it
        /// here. Its members can only be reached by late binding, for example through dynamic or
        /// Type.InvokeMember.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        /// <summary>
        /// Both arguments are In only: the layer number goes as a plain int and the path as a BSTR.
        /// The signature keeps the default HRESULT translation, so a failure code from the native
        /// side surfaces as a COMException and not as a return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        /// <summary>
        /// Takes only the layer number and no path. Its DispId is 103, which differs from the
        /// position-based slot 15; late-bound calls use the DispId while early-bound calls use the
        /// slot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        /// <summary>
        /// The ECheckMode enum crosses as its underlying integer value. The parameter shares its
        /// type's name, which C# accepts, so inside the signature the name refers to the parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);
    }

    /// <summary>
    /// Adds batch loading to the base interface under a new Guid. Inheriting from IATLAS alone does
    /// not give the native vtable the base slots when called through this type. For that reason
    /// every base member is declared again here with new, in identical order and with identical
    /// attributes, ahead of the added method.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    [System.Runtime.InteropServices.Guid("2DC6A9E5-3642-425F-8F82-67427466702F")]
    public interface IATLAS2 : IATLAS {
        /// <summary>
        /// First redeclared slot, matching IATLAS.Workbook exactly. Moving any redeclaration within
        /// this block shifts every later slot, and calls would land on the wrong native method.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        new IWorkbook Workbook {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Redeclared members keep the DispIds of the base interface. A late-bound caller therefore
        /// reaches the same member whichever interface version it holds.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        new string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Still returns IATLAS and not IATLAS2, so a caller holding an IATLAS2 still casts the
        /// result to use LoadMultipleSessions.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        new IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(4)]
        new IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(5)]
        new string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(6)]
        new string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(7)]
        new object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        /// <summary>
        /// The base methods follow the properties in the same sequence as in IATLAS (101, 103,
        /// 104), which fills slots 14 to 16 before the new member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        new void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        new void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        new void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);

        /// <summary>
        /// Slot 17 and DispId 105. The list argument is an object marshaled as a VARIANT and passed
        /// by reference, so a variable is required, not a value. A managed string array placed in
        /// it travels as a SAFEARRAY of BSTRs. After the call the variable holds whatever the
        /// native side left in the VARIANT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        void LoadMultipleSessions([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);
    }

    /// <summary>
    /// Extends IATLAS2 with LoadSessionEx under a new Guid. All eight IATLAS members and
    /// LoadMultipleSessions are repeated first, so the added method lands at slot 18.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("C7D5FB1B-41BE-418E-97F6-B592F8AEFB87")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface IATLAS3 : IATLAS2 {
        /// <summary>
        /// Redeclaration block for IATLAS3 begins. It must stay identical in order and marshaling
        /// to IATLAS2's block, or early-bound calls through IATLAS3 reach different native code
        /// than the same calls through IATLAS2.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        new IWorkbook Workbook {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(2)]
        new string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(3)]
        new IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(4)]
        new IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(5)]
        new string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(6)]
        new string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(7)]
        new object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        new void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        new void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        new void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);

        /// <summary>
        /// LoadMultipleSessions is repeated here, not only in IATLAS2, so that slot 17 stays
        /// occupied and LoadSessionEx is placed after it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        new void LoadMultipleSessions([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// Takes the same layer and path as LoadSession plus an int flags value that is passed
        /// through unchanged. No flag values are defined in this file, so valid combinations come
        /// from the native side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(106)]
        void LoadSessionEx([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, [System.Runtime.InteropServices.In] int lFlags);
    }

    /// <summary>
    /// Extends IATLAS3 with a read-only indexed string under a new Guid. Its getter follows the ten
    /// repeated members at slot 19.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    [System.Runtime.InteropServices.Guid("4194FC93-D5C2-49D3-B9EF-0E7EFAFC43AF")]
    public interface IATLAS4 : IATLAS3 {
        /// <summary>
        /// Start of IATLAS4's copy of the base members. Every member declared so far appears again,
        /// including LoadMultipleSessions and LoadSessionEx.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        new IWorkbook Workbook {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(2)]
        new string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(3)]
        new IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(4)]
        new IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(5)]
        new string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(6)]
        new string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(7)]
        new object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        new void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        new void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        new void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        new void LoadMultipleSessions([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        /// <summary>
        /// LoadSessionEx repeated at slot 18 so that the indexer getter after it lines up with the
        /// native vtable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(106)]
        new void LoadSessionEx([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, [System.Runtime.InteropServices.In] int lFlags);

        /// <summary>
        /// IndexerName makes the C# indexer compile to a property named DataStreamName, which is
        /// the name late binding and other .NET languages see. In C#, callers still write
        /// obj[nLayer]. The getter takes the layer number and returns a BSTR marshaled to string,
        /// and no setter exists.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DataStreamName")]
        [System.Runtime.InteropServices.DispId(107)]
        string this[[System.Runtime.InteropServices.In] int nLayer] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(107)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Extends IATLAS4 with RecorderStatus under a new Guid. Its repeated block includes the
    /// indexer, so RecorderStatus lands at slot 20.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("8B4F9A87-1F3A-4B68-8863-C3EB30923F82")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface IATLAS5 : IATLAS4 {
        /// <summary>
        /// IATLAS5's copy of the inherited members starts here. It is unchanged from IATLAS4's
        /// except that it adds new to the indexer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        new IWorkbook Workbook {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(2)]
        new string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(3)]
        new IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(4)]
        new IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(5)]
        new string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(6)]
        new string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(7)]
        new object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        new void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        new void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        new void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        new void LoadMultipleSessions([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(106)]
        new void LoadSessionEx([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, [System.Runtime.InteropServices.In] int lFlags);

        /// <summary>
        /// The indexer is redeclared with its own IndexerName attribute, since attributes on the
        /// inherited declaration do not carry over. Without it the property would get the default
        /// name Item here but DataStreamName in IATLAS4.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DataStreamName")]
        [System.Runtime.InteropServices.DispId(107)]
        new string this[[System.Runtime.InteropServices.In] int nLayer] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(107)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Returns three values through out parameters, so they flow only from the native side back
        /// to the caller: a connection flag and two enums. ComAliasName records the alias names of
        /// the enum types without changing how they marshal. Each enum crosses as its integer
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(108)]
        void RecorderStatus([System.Runtime.InteropServices.In] int nLayer, out bool bConnected, [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);
    }

    /// <summary>
    /// Last interface of the chain under a new Guid. It adds the session details lookup at slot 21
    /// after a full repeat of every member from IATLAS through IATLAS5.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("C03AC080-B490-4A99-B879-40EFABC36E9B")]
    [System.Runtime.InteropServices.TypeLibType(4304)]
    public interface IATLAS6 : IATLAS5 {
        /// <summary>
        /// IATLAS6's repeated block starts here. The first seven slots after IDispatch are the same
        /// seven getters in the same order as in every interface above.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        new IWorkbook Workbook {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(2)]
        new string Version {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(3)]
        new IATLAS Application {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(4)]
        new IATLAS Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(4)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [System.Runtime.InteropServices.DispId(5)]
        new string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(5)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(6)]
        new string VBAVersion {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [System.Runtime.InteropServices.DispId(7)]
        new object VBE {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(7)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        /// <summary>
        /// The base methods come next, 101, 103, 104, then 105 and 106, so that slots 14 to 18
        /// match what IATLAS5 exposes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        new void LoadSession([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        new void CloseSession([System.Runtime.InteropServices.In] int nLayer);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        new void RunChecks([System.Runtime.InteropServices.In] ECheckMode ECheckMode);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(105)]
        new void LoadMultipleSessions([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object astrSessionFiles);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(106)]
        new void LoadSessionEx([System.Runtime.InteropServices.In] int nLayer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath, [System.Runtime.InteropServices.In] int lFlags);

        /// <summary>
        /// The indexer is repeated with its name and DispId 107 and stays at slot 19.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DataStreamName")]
        [System.Runtime.InteropServices.DispId(107)]
        new string this[[System.Runtime.InteropServices.In] int nLayer] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(107)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// RecorderStatus is repeated at slot 20 with the same out parameters and aliases, which
        /// places get_SessionDetails after it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(108)]
        void RecorderStatus([System.Runtime.InteropServices.In] int nLayer, out bool bConnected, [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecorderType")] out EComRecorderType eRecorderType, [System.Runtime.InteropServices.ComAliasName("ATLAS.EComRecordState")] out EComRecordState eRecorderState);

        /// <summary>
        /// SpecialName together with the get_ prefix marks this as a property getter that takes an
        /// argument. C# has no named indexed properties, so callers invoke it as a method,
        /// get_SessionDetails(path). The path crosses as a BSTR, and the result is a COM interface
        /// pointer wrapped as SessionDetails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(109)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        SessionDetails get_SessionDetails([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strSessionPath);
    }
}
