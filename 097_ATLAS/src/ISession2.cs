/*
 * Declares a second session interface that derives from ISession and restates its twelve
 * properties with the same DispIds. It then adds load, save, lock and data-writing operations
 * numbered from 100, a coverage cursor, an events object and multi-session loading. For a
 * ComImport interface the runtime maps native slots from the members declared on the interface
 * itself, in declaration order. The inherited members are therefore repeated first, keeping the
 * later slots aligned with the native layout.
 */
namespace ATLAS
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// This GUID differs from the one on ISession, so the object must answer a query for this
  /// interface separately.
  /// </summary>
  [ComImport]
  [Guid("D0E9543F-5B4B-4215-9658-5BBF8CDFCB5F")]
  [TypeLibType(4304)]
  public interface ISession2 : ISession
  {
    /// <summary>
    /// These redeclarations hide the ISession members of the same name, so a call through an
    /// ISession2 reference binds here, and reordering them would shift every later slot.
    /// </summary>
    [DispId(1)]
    string Path { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(2)]
    IParameters Parameters { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(3)]
    Laps Laps { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(4)]
    Markers Markers { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(5)]
    SessionDetails SessionDetails { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(5)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(6)]
    double StartTime { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(6)] get; }

    [DispId(7)]
    double EndTime { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(7)] get; }

    [DispId(8)]
    DateTime TimeOfRecording { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(8)] get; }

    [DispId(9)]
    string Version { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(10)]
    int SessionMajorVersion { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(10)] get; }

    [DispId(11)]
    int SessionMinorVersion { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(11)] get; }

    [DispId(12)]
    int SessionBuildNumber { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12)] get; }

    /// <summary>
    /// The members numbered 100 to 111, and 114, match those on ISession12 in name, signature and
    /// DispId.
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

    /// <summary>
    /// LockSessionDetails reports its outcome as a bool while UnlockSessionDetails returns nothing,
    /// so a failed lock is visible only through that result.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(103)]
    bool LockSessionDetails();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(104)]
    void UnlockSessionDetails();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(105)]
    bool HaveSessionDetailsChanged();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(106)]
    void AddDataArray([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(107)]
    void AddData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(108)]
    void RemoveData([In] [MarshalAs(UnmanagedType.BStr)] string strParamID);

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
    /// CoverageCursor and Events use DispIds 112 and 113, which ISession12 does not declare itself.
    /// </summary>
    [DispId(112)]
    double CoverageCursor { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(112)] get; }

    /// <summary>
    /// The getter returns the ISessionEvents interface pointer wrapped by the runtime, marshaled
    /// the same way as the other interface-valued properties.
    /// </summary>
    [DispId(113)]
    ISessionEvents Events
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(113)]
      [return: MarshalAs(UnmanagedType.Interface)]
      get;
    }

    /// <summary>
    /// LoadMultipleSessions is declared last, so any member appended after it leaves all earlier
    /// slots unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(114)]
    bool LoadMultipleSessions([In] [MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
  }
}
