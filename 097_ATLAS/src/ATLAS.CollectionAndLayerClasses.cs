/*
 * Declares runtime-callable wrappers for COM classes: collections of laps, markers, layers and
 * overlay layers, plus a single layer. Each class is ComImport with a Guid, so constructing one
 * with new asks COM to create the object with that class ID. Every extern member has no managed
 * body, and the runtime forwards each call to the COM object. The collections expose their COM
 * enumerators as IEnumerator so foreach works over them. The lap and marker collections also
 * forward Add and Remove calls.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATLAS
{
	/// <summary>
	/// ClassInterfaceType.None means no class interface is generated, so callers reach the COM
	/// object only through the interfaces listed after the colon.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3C250CC1-6CC9-11D2-9457-00004B48467E")]
	public class LapsClass : ILaps, Laps, IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard COM new-enumerator ID. The custom marshaler wraps the returned
		/// IEnumVARIANT as an IEnumerator. TypeLibFunc 65 combines the restricted and hidden flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeLibFunc(65)]
		public virtual extern IEnumerator GetEnumerator();

		/// <summary>
		/// SpecialName marks this as the getter of the COM Number property. lNumber selects the
		/// lap, and the result comes back as a COM interface pointer wrapped as Lap.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[SpecialName]
		[DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern Lap get_Number([In] int lNumber);

		/// <summary>
		/// The time is passed as a double to dispatch ID 100 and nothing is returned, so a failing
		/// HRESULT from COM surfaces only as a managed exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(100)]
		public virtual extern void Add([In] double dfTime);

		/// <summary>
		/// Uses dispatch ID 101, as MarkersClass.Remove does; nLap is passed through as an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(101)]
		public virtual extern void Remove([In] int nLap);
	}

	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3C250CB7-6CC9-11D2-9457-00004B48467E")]
	public class LayerClass : ILayer3, Layer, ILayer, ILayer2
	{
		/// <summary>
		/// ILayer and ILayer2 declare properties with the same names, so each is implemented
		/// explicitly per interface, and every getter forwards to this COM object.
		/// </summary>
		extern string ILayer.Name
		{
			// BStr marshaling turns the returned COM string into a managed string.
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern string ILayer.Description
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern bool ILayer.IsSessionLoaded
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		extern ISession ILayer.Session
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		extern bool ILayer.IsRecording
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		extern ITimeBase ILayer.TimeBase
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		extern string ILayer2.Name
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern string ILayer2.Description
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		extern bool ILayer2.IsSessionLoaded
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		extern ISession ILayer2.Session
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		extern bool ILayer2.IsRecording
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		extern ITimeBase ILayer2.TimeBase
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Of the two interfaces implemented here, only the ILayer2 members include Sessions; the
		/// collection returns as a COM interface pointer.
		/// </summary>
		extern Sessions ILayer2.Sessions
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3C250CB5-6CC9-11D2-9457-00004B48467E")]
	public class LayersClass : ILayers, Layers, IEnumerable
	{
		/// <summary>
		/// Same enumerator marshaling as in LapsClass, giving foreach over the layers.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeLibFunc(65)]
		public virtual extern IEnumerator GetEnumerator();
	}

	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3C250CC5-6CC9-11D2-9457-00004B48467E")]
	public class MarkersClass : IMarkers, Markers, IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeLibFunc(65)]
		public virtual extern IEnumerator GetEnumerator();

		/// <summary>
		/// The name crosses as a BSTR and the time as a double, in that order; dispatch ID 100
		/// matches Add in LapsClass.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(100)]
		public virtual extern void Add([In] [MarshalAs(UnmanagedType.BStr)] string strMarkerName, [In] double dfTime);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(101)]
		public virtual extern void Remove([In] int nMarker);
	}

	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("96F125B7-3800-4005-8AA5-7620E087E992")]
	public class OverlayLayersClass : IOverlayLayers, OverlayLayers, IEnumerable
	{
		/// <summary>
		/// Same enumerator marshaling as in LapsClass, here for the overlay layers.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeLibFunc(65)]
		public virtual extern IEnumerator GetEnumerator();
	}
}
