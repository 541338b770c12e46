/*
 * Extends the ISession5 session interface with one read-only double, LastPacketTime, under DispId
 * 118. Every ISession5 member is declared again with the same DispId and signature, and the new
 * property comes last. This keeps the start of the ISession6 vtable in the same layout as
 * ISession5. The COM object supplies every implementation, and a caller needs this interface only
 * to read LastPacketTime.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ATLAS
{
	/// <summary>
	/// A distinct IID lets QueryInterface tell whether the COM object offers this extended
	/// interface. Casting an object that lacks it throws InvalidCastException, so code that needs
	/// only ISession5 members can cast to ISession5 instead.
	/// </summary>
	[Guid("93615662-2E07-451C-9B03-C9739667C76E")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface ISession6 : ISession5
	{
		/// <summary>
		/// ComImport interfaces take no vtable slots from their bases, so the ISession5 members are
		/// restated. Keep them in this order, because the new member's slot depends on everything
		/// declared above it.
		/// </summary>
		[DispId(1)]
		string Path
		{
			// The returned BSTR is converted to a managed string.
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

		/// <summary>
		/// Interface-typed results arrive wrapped in runtime callable wrappers, and the COM
		/// reference is released only when the wrapper is released or collected.
		/// </summary>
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
		/// The marshaler converts the COM DATE value to a DateTime.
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

		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool Load([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

		/// <summary>
		/// The bool comes from the retval slot; because PreserveSig is not set, a failing HRESULT
		/// throws instead of returning.
		/// </summary>
		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool SaveSessionDetails();

		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool LockSessionDetails();

		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void UnlockSessionDetails();

		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool HaveSessionDetailsChanged();

		/// <summary>
		/// Because of [In], the ref array is marshaled to the callee only, and edits made on the
		/// COM side do not reach the caller's array.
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
		/// Passes no array; the samples are identified only by the memory id string and the byte
		/// offset.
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
		/// The VARIANT built from this object carries any managed array as a SAFEARRAY.
		/// </summary>
		[DispId(114)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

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
		/// With a void return, a failed save appears only as an exception.
		/// </summary>
		[DispId(117)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SaveSessionAs([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

		/// <summary>
		/// Placed after SaveSessionAs so that every earlier slot keeps its ISession5 position;
		/// DispId 118 continues the numbering after 117, and the accessor repeats it.
		/// </summary>
		[DispId(118)]
		double LastPacketTime
		{
			[DispId(118)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
}
