/*
 * Managed side of a native bridge: a class holding a native host pointer and an IDataSource, plus
 * two small helper types. Every forwarding method calls the data source only when the datasource
 * field is non-null, and otherwise does nothing or returns an empty string or false. Three private
 * handlers with event-handler signatures pass notifications back to the native host through
 * Module1 functions. NativeSlot's Assign and Release hand their raw pointers straight to Module1,
 * and _detail_class keeps two static strings.
 */
namespace msclr
{
    internal struct _detail_class
    {
        public static string _safe_true = _detail_class.dummy_struct.dummy_string;
        public static string _safe_false = null;

        public struct dummy_struct
        {
            public static readonly string dummy_string = "";
        }
    }
}

namespace ActiveTemplate
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    /// <summary>
    /// Sequential layout with Size=4 fixes the struct at four bytes, so pointer arithmetic over
    /// NativeSlot steps four bytes at a time.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=4), MiscellaneousBits(0x40), DebugInfoInPDB]
    internal struct NativeSlot
    {
        [SpecialName]
        public static unsafe void Assign(NativeSlot* target, NativeSlot* source)
        {
            Module1.jq(target, source);
        }

        [SpecialName]
        public static unsafe void Release(NativeSlot* target)
        {
            Module1.jr(target);
        }
    }
}

namespace PRIDETIX_OCS_SQLRACE_DATASOURCEINTERFACE_INTEROP
{
    using System;
    using System.Runtime.InteropServices;
    using PRIDETIX.OCS.SqlRace.DataSourceInterface;

    internal class CTManagedDataSourceInterface
    {
        /// <summary>
        /// Raw pointer stored by the constructor and passed unchanged to each handler; this class
        /// never frees it.
        /// </summary>
        private unsafe CTManagedDataSourceInterfaceHost* m_pManagedDataSourceInterfaceHost;
        private IDataSource m_DataSourceInterface = null;
        private IDataSource datasource = null;

        public unsafe CTManagedDataSourceInterface(CTManagedDataSourceInterfaceHost* pManagedDataSourceInterfaceHost)
        {
            // While datasource is null, every forwarding method below is a no-op or returns its
            // default.
            this.datasource = null;
            this.m_pManagedDataSourceInterfaceHost = pManagedDataSourceInterfaceHost;
        }

        public String GetTitle()
        {
            if (datasource != null)
                return datasource.Title;
            return "";
        }

        public void InitializeMonitor()
        {
            if (datasource != null)
                datasource.InitializeMonitor();
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        public void SetAutoRecord([MarshalAs(UnmanagedType.U1)] bool bValue)
        {
            if (datasource != null)
                datasource.AutoRecord = bValue;
        }

        public void StartManualRecording(String csConnectionString)
        {
            if (datasource != null)
                datasource.StartManualRecording(csConnectionString);
        }

        public void StopRecording()
        {
            if (datasource != null)
                datasource.StopRecording();
        }

        /// <summary>
        /// The bool return is marshalled as one byte, matching the parameter in SetAutoRecord.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool InitializeAutoRecordMode()
        {
            if (datasource != null)
                return datasource.InitializeAutoRecordMode();
            // With no data source the result is false, which callers cannot tell apart from a real
            // false from the data source.
            return false;
        }

        public void StartAutoRecord(String csConnectionString)
        {
            if (datasource != null)
                datasource.StartAutoRecord(csConnectionString);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AutoRecordReady()
        {
            if (datasource != null)
                return datasource.AutoRecordReady();
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TelemetryTimeout()
        {
            if (datasource != null)
                return datasource.TelemetryTimeout();
            return false;
        }

        public void DisplayConfiguration()
        {
            if (datasource != null)
                datasource.DisplayConfiguration();
        }

        /// <summary>
        /// Ignores sender and e and forwards only the stored host pointer.
        /// </summary>
        private unsafe void OnConfigComplete(Object sender, EventArgs e)
        {
            Module1.hf(m_pManagedDataSourceInterfaceHost);
        }

        private unsafe void OnRecordingComplete(Object sender, EventArgs e)
        {
            Module1.hg(m_pManagedDataSourceInterfaceHost);
        }

        private unsafe void OnSessionGuid(Object sender, GuidEventArgs e)
        {
            // The Guid is copied from the event args into a local and passed with the host
            // pointer.
            Guid guid = e.Guid;
            Module1.hh(m_pManagedDataSourceInterfaceHost, guid);
        }
    }
}
