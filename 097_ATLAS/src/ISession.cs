/*
 * Declares the managed view of a native COM session object, exposing its path, parameter, lap and
 * marker collections, details, time range, recording time and version numbers as read-only
 * properties that the runtime forwards to that object.
 */
namespace ATLAS
{
  using System;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// DefaultMember marks Path as the member that reflection-based and late-bound .NET callers use
  /// when no member name is given.
  /// </summary>
  [ComImport]
  [Guid("8F506562-644E-4571-B386-9CADB09F1A5E")]
  [TypeLibType(4304)]
  [DefaultMember("Path")]
  public interface ISession
  {
    /// <summary>
    /// Strings come back as COM BSTRs that interop turns into managed strings, and each DispId must
    /// equal the number the native object assigns, since dispatch-based calls are routed by that
    /// number.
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

    /// <summary>
    /// StartTime and EndTime are plain doubles whose unit and origin are set by the native object,
    /// not by this declaration.
    /// </summary>
    [DispId(6)]
    double StartTime { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(6)] get; }

    [DispId(7)]
    double EndTime { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(7)] get; }

    /// <summary>
    /// TimeOfRecording is marshaled from a COM DATE value into a DateTime.
    /// </summary>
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
  }
}
