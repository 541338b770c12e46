/*
 * Gives .NET code a typed, early-bound view of a COM session object. None of the members has a
 * managed body: InternalCall with the Runtime code type makes the interop layer forward each call
 * to the COM object. Read-only properties expose the session's path, parameter, lap and marker
 * collections, details, start and end times, recording time and build numbers. Methods load
 * session files; lock, check and save the session details; and add or remove sample data by
 * parameter id. Late-bound callers reach these members through IDispatch by DispId, while
 * early-bound calls go through the vtable in declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ATLAS
{
	/// <summary>
	/// QueryInterface on the COM object uses this IID when a reference is cast to ISession5, so an
	/// object without this interface makes the cast throw InvalidCastException; FDual allows calls
	/// both through IDispatch and through the vtable.
	/// </summary>
	[Guid("946B3392-12A2-4D68-A42E-365BB14370E1")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface ISession5 : ISession4
	{
		/// <summary>
		/// Members of the base interfaces are declared again because COM interop builds a ComImport
		/// interface's vtable only from its own members. The order here must match the native slots
		/// exactly, since moving or dropping one member sends every later call to the wrong slot.
		/// </summary>
		[DispId(1)]
		string Path
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(2)]
		IParameters Parameters
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(3)]
		Laps Laps
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(4)]
		Markers Markers
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(5)]
		SessionDetails SessionDetails
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(6)]
		double StartTime
		{
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(7)]
		double EndTime
		{
			[DispId(7)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// The marshaler converts the OLE Automation DATE returned by the COM side into a DateTime.
		/// </summary>
		[DispId(8)]
		DateTime TimeOfRecording
		{
			[DispId(8)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(9)]
		string Version
		{
			[DispId(9)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(10)]
		int SessionMajorVersion
		{
			[DispId(10)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(11)]
		int SessionMinorVersion
		{
			[DispId(11)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(12)]
		int SessionBuildNumber
		{
			[DispId(12)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IParameterDataAccessObject CreateParamDataAccess([In] [MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

		/// <summary>
		/// PreserveSig is not set, so a failing HRESULT raises an exception rather than returning
		/// false, and the bool is read from the retval; callers must handle both outcomes.
		/// </summary>
		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool Load([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool SaveSessionDetails();

		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool LockSessionDetails();

		/// <summary>
		/// Only LockSessionDetails reports an outcome; this call returns nothing, so its failure
		/// can surface only as an exception.
		/// </summary>
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void UnlockSessionDetails();

		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool HaveSessionDetailsChanged();

		/// <summary>
		/// The [In] attribute on a ref parameter limits marshaling to the call direction, so
		/// changes the COM side makes to the array are not copied back.
		/// </summary>
		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddDataArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RemoveData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);

		/// <summary>
		/// Unlike AddDataArray, no array crosses the boundary; only the id, the timing values, a
		/// sample count, a memory id string and a byte offset are passed.
		/// </summary>
		[DispId(109)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

		[DispId(110)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RemoveSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool LoadAll([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

		[DispId(112)]
		double CoverageCursor
		{
			[DispId(112)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(113)]
		ISessionEvents Events
		{
			[DispId(113)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The object is marshaled as a VARIANT, and a managed array stored in it travels as a
		/// SAFEARRAY inside that VARIANT.
		/// </summary>
		[DispId(114)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

		/// <summary>
		/// Time and data arrive as two arrays with an explicit sample count, instead of the start
		/// time and fixed interval that AddDataArray takes.
		/// </summary>
		[DispId(115)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void AddDataTimeArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

		[DispId(116)]
		SessionConstants SessionConstants
		{
			[DispId(116)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Returns void, unlike Load and SaveSessionDetails, so a failed save shows only as an
		/// exception.
		/// </summary>
		[DispId(117)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SaveSessionAs([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
	}
}
