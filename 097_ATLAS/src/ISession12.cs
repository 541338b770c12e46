/*
 * Extends the ISession11 contract with operations for loading, saving and closing sessions,
 * writing and removing parameter data, and tying a session to a key and connection string. Each
 * member is an InternalCall stub that the runtime forwards to the native COM object, so managed
 * code supplies only marshaled arguments. Boolean results carry whatever outcome the native side
 * reports.
 */
namespace ATLAS
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The GUID identifies this interface when the runtime queries the COM object for it, so a wrong
  /// value makes the cast to ISession12 fail.
  /// </summary>
  [ComImport]
  [Guid("72A8EBDC-5040-4970-98E2-C95A4CB3D16E")]
  [TypeLibType(4304)]
  public interface ISession12 : ISession11
  {
    /// <summary>
    /// DispIds start at 100 and skip 112, 113, 116, 118 and 119, and each must equal the native
    /// number, so the gaps are not free to fill. The parameter argument is passed as a COM
    /// interface pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(100)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IParameterDataAccessObject CreateParamDataAccess([In] [MarshalAs(UnmanagedType.Interface)] IParameter pParameter);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(101)]
    bool Load([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(102)]
    bool SaveSessionDetails();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(103)]
    bool LockSessionDetails();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(104)]
    void UnlockSessionDetails();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(105)]
    bool HaveSessionDetailsChanged();

    /// <summary>
    /// A ref Array is marshaled as a SAFEARRAY passed by reference. AddDataArray pairs one such
    /// array with a single start time and interval, while AddDataTimeArray takes a sample count
    /// plus separate time and data arrays.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(106)]
    void AddDataArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(107)]
    void AddData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(108)]
    void RemoveData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);

    /// <summary>
    /// AddSharedData and RemoveSharedData identify samples by a shared-memory id and byte offset
    /// rather than passing values, so the managed caller supplies no sample buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(109)]
    void AddSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(110)]
    void RemoveSharedData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In] [MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(111)]
    bool LoadAll([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

    /// <summary>
    /// UnmanagedType.Struct on an object marshals it as a VARIANT, so a managed string array passed
    /// here reaches native code as a SAFEARRAY inside that VARIANT, and the same holds for both
    /// arrays of LoadMultipleSessionsFromSQLRace.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(114)]
    bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(115)]
    void AddDataTimeArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(117)]
    void SaveSessionAs([In] [MarshalAs(UnmanagedType.BStr)] string strPath);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(120)]
    bool LoadWithSSV([In] [MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(121)]
    bool LoadAllWithSSV([In] [MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(122)]
    int GetSessionHandle();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(123)]
    bool LoadFromSQLRace([In] [MarshalAs(UnmanagedType.BStr)] string strKey, [In] [MarshalAs(UnmanagedType.BStr)] string strConnectionString);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(124)]
    bool LoadMultipleSessionsFromSQLRace([In] [MarshalAs(UnmanagedType.Struct)] ref object astrKeys, [In] [MarshalAs(UnmanagedType.Struct)] ref object astrConnectionStrings);

    /// <summary>
    /// Close acts on the native session only, and the runtime callable wrapper stays alive until it
    /// is released or collected.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(125)]
    void Close();

    /// <summary>
    /// ComAliasName records the type-library name of the enum that is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(126)]
    [return: ComAliasName("ATLAS.EComSessionDestination")]
    EComSessionDestination GetSessionDestination();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(127)]
    void AssociateSqlRaceSession([In] [MarshalAs(UnmanagedType.BStr)] string strKey, [In] [MarshalAs(UnmanagedType.BStr)] string strConnectionString, [In] [MarshalAs(UnmanagedType.BStr)] string strTypeIdentifier);

    /// <summary>
    /// All three strings come back through out parameters as BSTRs converted to managed strings,
    /// and there is no return value to check.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(128)]
    void GetSessionConnectionDetails([MarshalAs(UnmanagedType.BStr)] out string strKey, [MarshalAs(UnmanagedType.BStr)] out string strConnectionString, [MarshalAs(UnmanagedType.BStr)] out string strSessionIdentifier);
  }
}
