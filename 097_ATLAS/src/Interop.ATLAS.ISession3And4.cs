/*
 * Declares two COM interfaces that give managed code access to a native session object: ISession3
 * extends ISession2, and ISession4 extends ISession3. ISession4 repeats every ISession3 member
 * with the same dispatch ids and adds SessionConstants as id 116. No member has a managed body, so
 * each call goes through the runtime's COM wrapper. That wrapper marshals strings as BSTRs, arrays
 * as SAFEARRAYs and interface results as COM pointers. Read-only properties use ids 1 to 12, 112,
 * 113 and 116, and methods use 100 to 111, 114 and 115.
 */
namespace ATLAS
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// ComImport with this Guid binds the interface to the native interface of that id. With no
	/// InterfaceType attribute it is treated as dual, so early-bound calls go through vtable slots
	/// in declaration order and the order of members below must not change. Late-bound callers use
	/// the DispId values instead.
	/// </summary>
	[ComImport]
	[TypeLibType(4304)]
	[Guid("2DFF1AD8-F22D-4CB1-AA71-4713E2E885D6")]
	public interface ISession3 : ISession2
	{
		/// <summary>
		/// The BSTR result surfaces as a managed string, and a null BSTR comes back as null.
		/// </summary>
		[DispId(1)]
		string Path
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(1)]
			get;
		}
		
		[DispId(2)]
		IParameters Parameters
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(2)]
			get;
		}
		
		[DispId(3)]
		Laps Laps
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(3)]
			get;
		}
		
		[DispId(4)]
		Markers Markers
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			get;
		}
		
		[DispId(5)]
		SessionDetails SessionDetails
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			get;
		}
		
		[DispId(6)]
		double StartTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			get;
		}
		
		[DispId(7)]
		double EndTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			get;
		}
		
		/// <summary>
		/// The default marshaler converts the COM DATE value to System.DateTime.
		/// </summary>
		[DispId(8)]
		System.DateTime TimeOfRecording
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(8)]
			get;
		}
		
		[DispId(9)]
		string Version
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(9)]
			get;
		}
		
		[DispId(10)]
		int SessionMajorVersion
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			get;
		}
		
		[DispId(11)]
		int SessionMinorVersion
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(11)]
			get;
		}
		
		[DispId(12)]
		int SessionBuildNumber
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(12)]
			get;
		}
		
		/// <summary>
		/// InternalCall marks a member with no managed body, which the runtime forwards to the COM
		/// object. The IParameter argument goes in as an interface pointer, and the result comes
		/// back wrapped as a runtime-callable wrapper.
		/// </summary>
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IParameterDataAccessObject CreateParamDataAccess([In] [MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
		
		/// <summary>
		/// PreserveSig is not set, so a failing HRESULT is raised as an exception. A false return
		/// and a thrown exception are therefore separate outcomes for callers. The bool result is
		/// marshaled as a VARIANT_BOOL.
		/// </summary>
		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Load([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
		
		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool SaveSessionDetails();
		
		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LockSessionDetails();
		
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UnlockSessionDetails();
		
		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool HaveSessionDetailsChanged();
		
		/// <summary>
		/// The data array is passed by reference as a SAFEARRAY together with one start time and
		/// one interval. Unlike AddDataTimeArray, no per-sample time array is supplied.
		/// </summary>
		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddDataArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref System.Array adfData);
		
		/// <summary>
		/// Takes a single time and value pair for one parameter id, the scalar counterpart of the
		/// two array methods.
		/// </summary>
		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);
		
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);
		
		/// <summary>
		/// Identifies the data by a BSTR memory id and a byte offset rather than by a managed
		/// array, so no sample values cross the call here.
		/// </summary>
		[DispId(109)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
		
		/// <summary>
		/// Takes the same parameter id, sample count, memory id and byte offset as AddSharedData
		/// but no start time or sample time. A caller removing data therefore needs only those four
		/// values.
		/// </summary>
		[DispId(110)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
		
		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LoadAll([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
		
		[DispId(112)]
		double CoverageCursor
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(112)]
			get;
		}
		
		[DispId(113)]
		ISessionEvents Events
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(113)]
			get;
		}
		
		/// <summary>
		/// MarshalAs Struct on an object parameter passes it as a VARIANT by reference, so the
		/// runtime wraps whatever boxed value the caller supplies. The type the native side accepts
		/// is not fixed by this signature.
		/// </summary>
		[DispId(114)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
		
		/// <summary>
		/// The sample count travels separately from the two SAFEARRAYs of times and values, so the
		/// caller must keep the count and both arrays consistent.
		/// </summary>
		[DispId(115)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddDataTimeArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref System.Array adfTime, [In] ref System.Array adfData);
	}
	
	/// <summary>
	/// Redeclares every ISession3 member in the same order and with the same DispIds, so this
	/// interface's vtable holds the inherited slots before SessionConstants. These declarations
	/// hide the base ones, so a call through an ISession4 reference uses ISession4's slots.
	/// </summary>
	[ComImport]
	[TypeLibType(4304)]
	[Guid("57A4820C-FAF0-4D04-85AB-1813650228EF")]
	public interface ISession4 : ISession3
	{
		/// <summary>
		/// Each repeated member must stay identical to its ISession3 counterpart. If a signature or
		/// DispId changes in only one interface, the two declarations disagree about the same
		/// native member.
		/// </summary>
		[DispId(1)]
		string Path
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(1)]
			get;
		}
		
		[DispId(2)]
		IParameters Parameters
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(2)]
			get;
		}
		
		[DispId(3)]
		Laps Laps
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(3)]
			get;
		}
		
		[DispId(4)]
		Markers Markers
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(4)]
			get;
		}
		
		[DispId(5)]
		SessionDetails SessionDetails
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(5)]
			get;
		}
		
		[DispId(6)]
		double StartTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			get;
		}
		
		[DispId(7)]
		double EndTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			get;
		}
		
		[DispId(8)]
		System.DateTime TimeOfRecording
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(8)]
			get;
		}
		
		[DispId(9)]
		string Version
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(9)]
			get;
		}
		
		[DispId(10)]
		int SessionMajorVersion
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			get;
		}
		
		[DispId(11)]
		int SessionMinorVersion
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(11)]
			get;
		}
		
		[DispId(12)]
		int SessionBuildNumber
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(12)]
			get;
		}
		
		/// <summary>
		/// Repeats the ISession3 method of id 100 unchanged so that slot keeps its position in this
		/// interface's vtable.
		/// </summary>
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IParameterDataAccessObject CreateParamDataAccess([In] [MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
		
		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Load([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
		
		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool SaveSessionDetails();
		
		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LockSessionDetails();
		
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UnlockSessionDetails();
		
		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool HaveSessionDetailsChanged();
		
		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddDataArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref System.Array adfData);
		
		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);
		
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);
		
		[DispId(109)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
		
		[DispId(110)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
		
		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LoadAll([In] [MarshalAs(UnmanagedType.BStr)] string strPath);
		
		[DispId(112)]
		double CoverageCursor
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(112)]
			get;
		}
		
		[DispId(113)]
		ISessionEvents Events
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(113)]
			get;
		}
		
		[DispId(114)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
		
		[DispId(115)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddDataTimeArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref System.Array adfTime, [In] ref System.Array adfData);
		
		/// <summary>
		/// The only member new to ISession4, placed last so its slot follows the 28 repeated
		/// ISession3 members. Inserting it earlier would shift every later slot and misroute
		/// early-bound calls.
		/// </summary>
		[DispId(116)]
		SessionConstants SessionConstants
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(116)]
			get;
		}
	}
}
