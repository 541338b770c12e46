/*
 * Declares the COM session interface through which managed code reads a session's path,
 * parameters, laps, markers, details, time range and version, and loads, edits and saves its data.
 * Each member is an InternalCall stub, so the runtime forwards the call to the COM object behind
 * the wrapper. Strings cross as BSTRs, arrays as SAFEARRAYs and child objects as interface
 * pointers. Callers take child collections such as Parameters, Events and SessionConstants from
 * properties here and then work through those interfaces.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.CompilerServices;
namespace ATLAS
{
    /// <summary>
    /// The Guid must match the COM interface identifier, because casting a runtime callable wrapper
    /// to this type calls QueryInterface with it; TypeLibType(0x1110) sets the Hidden,
    /// OleAutomation and Dispatchable flags. Members bind to COM slots in declaration order, so
    /// reordering, inserting or removing one shifts every later slot and sends calls to the wrong
    /// method.
    /// </summary>
    [ComImport, Guid("C53B1CF3-04CA-40F0-AA1C-6CAC151B58E6"), TypeLibType(0x1110)]
    public interface ISession9 : ISession8
    {
        [DispId(1)]
        string Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
        }
        [DispId(2)]
        IParameters Parameters
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2)]
            get;
        }
        [DispId(3)]
        Laps Laps
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(3)]
            get;
        }
        [DispId(4)]
        Markers Markers
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }
        [DispId(5)]
        SessionDetails SessionDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            get;
        }
        /// <summary>
        /// StartTime and EndTime come back as plain doubles, while TimeOfRecording below is a
        /// DateTime, which interop carries as an OLE Automation DATE.
        /// </summary>
        [DispId(6)]
        double StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            get;
        }
        [DispId(7)]
        double EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
            get;
        }
        [DispId(8)]
        DateTime TimeOfRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
            get;
        }
        [DispId(9)]
        string Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(9)]
            get;
        }
        [DispId(10)]
        int SessionMajorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
            get;
        }
        [DispId(11)]
        int SessionMinorVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            get;
        }
        [DispId(12)]
        int SessionBuildNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
            get;
        }

        /// <summary>
        /// DispIds from here run 100 to 122 with no gaps, partly written in hex: 0x65 is 101 and
        /// 0x7a is 122. Late-bound callers pick members by these numbers, so each must stay unique
        /// and match the COM type.
        /// </summary>
        [DispId(100), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        IParameterDataAccessObject CreateParamDataAccess([In, MarshalAs(UnmanagedType.Interface)] IParameter pParameter);
        /// <summary>
        /// The bool results of Load and the other bool-returning methods cross as VARIANT_BOOL, the
        /// interop default for bool on COM interface methods.
        /// </summary>
        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
        bool Load([In, MarshalAs(UnmanagedType.BStr)] string strPath);
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        bool SaveSessionDetails();
        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)]
        bool LockSessionDetails();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68)]
        void UnlockSessionDetails();
        [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall)]
        bool HaveSessionDetailsChanged();
        /// <summary>
        /// The samples go as a SAFEARRAY by reference together with one start time and one
        /// interval, so this call carries no per-sample times, unlike AddDataTimeArray, which takes
        /// a time array and a sample count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6a)]
        void AddDataArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] double dfInterval, [In] ref Array adfData);
        [DispId(0x6b), MethodImpl(MethodImplOptions.InternalCall)]
        void AddData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfTime, [In] double dfData);
        [DispId(0x6c), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveData([In, MarshalAs(UnmanagedType.BStr)] string strParamID);
        /// <summary>
        /// The data is located by a shared memory ID plus a byte offset instead of being passed as
        /// an array; RemoveSharedData takes the same ID, sample count and offset arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6d)]
        void AddSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] double dfStartTime, [In] int nSamples, [In] double dfSampleTime, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
        [DispId(110), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveSharedData([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int nSamples, [In, MarshalAs(UnmanagedType.BStr)] string strSharedMemID, [In] int nByteOffset);
        [DispId(0x6f), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadAll([In, MarshalAs(UnmanagedType.BStr)] string strPath);
        [DispId(0x70)]
        double CoverageCursor
        {
            [DispId(0x70), MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        [DispId(0x71)]
        ISessionEvents Events
        {
            [DispId(0x71)] [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// The file list travels as a VARIANT by reference (MarshalAs Struct on object), so a
        /// string array passed here reaches COM as a VARIANT wrapping a SAFEARRAY.
        /// </summary>
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadMultipleSessions([In, MarshalAs(UnmanagedType.Struct)] ref object astrSessionFiles);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x73)]
        void AddDataTimeArray([In, MarshalAs(UnmanagedType.BStr)] string strParamID, [In] int dwSamples, [In] ref Array adfTime, [In] ref Array adfData);
        [DispId(0x74)]
        SessionConstants SessionConstants
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x74)] [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(0x75), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveSessionAs([In, MarshalAs(UnmanagedType.BStr)] string strPath);
        [DispId(0x76)]
        double LastPacketTime
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x76)]
            get;
        }
        [DispId(0x77)]
        IVTSStatus VTSStatus
        {
            [DispId(0x77), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// LoadWithSSV and LoadAllWithSSV take the same path as Load and LoadAll plus an extra int
        /// lVersion argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(120)]
        bool LoadWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x79)]
        bool LoadAllWithSSV([In, MarshalAs(UnmanagedType.BStr)] string strPath, [In] int lVersion);
        [DispId(0x7a), MethodImpl(MethodImplOptions.InternalCall)]
        int GetSessionHandle();
    }
}
