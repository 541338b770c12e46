/*
 * Contracts for the recorder layer, in four parts. First, a disposable adapter over the recording
 * library exposes recording control, SQL Race connection setup and session details, and signals
 * missing configuration, PGV files and unit logging questions through events. Second, recorder
 * interfaces for DST, Ethernet, multi-session offload and file telemetry each combine the host
 * IRecorder with IA9Recorder. Third, a store holds decode DLL paths per stream. Fourth, a unit
 * definition view model contract.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.DSTRecorder;
using SELNEVO.ATLAS.Recording;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Recorders.Interfaces
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Any further breakdown of the class will not be useful.")]
    interface IA9RecorderAdapter : IDisposable
    {
        /// <summary>
        /// The uint carried by these two events has the same type as the id that
        /// SetMissingConfigResponse takes.
        /// </summary>
        event EventHandler<uint> OnConfigMissing;
        event EventHandler<uint> OnMissingConfigFound;
        event EventHandler<string> OnRecorderFeedback;
        event EventHandler<string> OnMissingPUL;
        event EventHandler<string> OnUnitLoggingQuestion;
        event EventHandler<string> OnPGVLoaded;
        event EventHandler<MissingPgvEventArgs> OnPGVMissing;
        event EventHandler<RecordStateChangeEventArgs> OnStatusChanged;
        event EventHandler<OffloadProgressEventArgs> OnOffloadProgressChanged;

        bool AutoRecordAvailable { get; }
        SessionKey SessionKey { get; }

        void DeleteSessionDetail(string sessionDetailName);
        void DestroyDataRecorder();
        SessionDetailsSource GetCurrentSessionDetailsSource();
        /// <summary>
        /// Returns the recording library's SessionDetail, named in full because this file also
        /// imports Common.SessionDetails, whose SessionDetail is what IA9Recorder.GetSessionDetails
        /// returns.
        /// </summary>
        IList<SELNEVO.ATLAS.Recording.SessionDetail> GetSessionDetails();
        string GetSQLRaceConnection();
        bool IsRecordStopInProgress();
        bool SetAutoRecordEnabled(bool value);
        void SetDefaultMissingConfigResponse(bool wait);
        void SetMissingConfigResponse(uint id, bool retry);
        void SetDefaultUnitLoggingResponse();
        bool SetExportFolder(string exportFolder);
        void SetUnitLoggingResponse(bool interuptResponse);
        void SetSessionDetail(string sessionDetailName, string sessionDetailValue);
        void SetSessionIdentifier(string sessionIdentifier);
        bool SetSQLRaceConnection(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose);
        void StartRecording();
        void StopRecording();
        void UpdateSessionDetailsSource(SessionDetailsSource sessionDetailsSource);
    }

    /// <summary>
    /// Keeps server names as plain strings in ServerList, while the default and selected servers
    /// are IDSTServer objects; the onInitialise argument of RefreshServerList defaults to false.
    /// </summary>
    interface IDSTRecorder : Api.Recorders.IRecorder, IA9Recorder
    {
        event EventHandler RefreshingServers;
        event EventHandler ServersRefreshed;

        bool AcquireIdentifierFromServer { get; set; }
        IDSTServer DefaultDataServer { get; set; }
        IDSTServer SelectedDataServer { get; set; }
        IReadOnlyList<string> ServerList { get; }
        bool ServersRefreshing { get; }

        void RefreshServerList(bool onInitialise = false);
    }

    /// <summary>
    /// The only public interface here; GetPath hands back both a stream code and a DLL path through
    /// out parameters, while SavePath stores only the path for a stream number.
    /// </summary>
    public interface IDecodeDllPathsConfigurationService
    {
        bool GetPath(int streamNumber, out string streamCode, out string decodeDllPath);
        void SavePath(int streamNumber, string decodeDllPath);
        bool GetDebugDecodeDll();
        void SaveDebugDecodeDll(bool debugDecodeDll);
        void SetDefaultValues();
    }

    /// <summary>
    /// Inherits all of IEthernetRecorder; GetProgressInfo takes units before type, while
    /// UpdateOffloadSessionSelectedState takes type before unit, so argument order needs care when
    /// calling the two.
    /// </summary>
    interface IEthernetMultiSessionOffloadRecorder : IEthernetRecorder, Api.Recorders.IRecorder, IA9Recorder
    {
        IList<ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.OffloadSession> Sessions { get; }

        int GetProgressInfo(String units, string type, UInt16 sessionId);
        void GetSessionsToOffload(string recorderName);
        void UpdateOffloadSessionSelectedState(string type, string unit, UInt16 sessionId, bool isSelected);
    }

    /// <summary>
    /// Recording options come in pairs of a read-only Available flag and a settable Enabled flag,
    /// for data versions, events, config text export, M-file export and row data. Cars are chosen
    /// by name, but definitions are changed by index.
    /// </summary>
    interface IEthernetRecorder : Api.Recorders.IRecorder, IA9Recorder
    {
        event EventHandler CarDefinitionsChanged;

        IReadOnlyList<string> CarList { get; }
        bool DataVersionsAvailable { get; }
        bool DataVersionsEnabled { get; set; }
        bool EventsAvailable { get; }
        bool EventsEnabled { get; set; }
        bool ExportConfigAsTextAvailable { get; }
        bool ExportConfigAsTextEnabled { get; set; }
        bool ExportMFilesAvailable { get; }
        bool ExportMFilesEnabled { get; set; }
        bool RowDataAvailable { get; }
        bool RowDataEnabled { get; set; }
        string SelectedCar { get; set; }
        string SelectedUnit { get; set; }
        IReadOnlyList<string> UnitList { get; }

        void AddCarDefinition(ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition carDefn);
        IReadOnlyList<string> AvailableSystemTypes();
        IReadOnlyList<ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition> CarDefinitions();
        void RemoveCarDefinition(int carIndex);
        void SaveCarDefinitions();
        void UpdateCarDefinition(int carIndex, ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition carDefn);
    }

    /// <summary>
    /// Adapter side of IEthernetRecorder: each option has both an Available property and a matching
    /// Get method, and is switched by a Set...Enabled method returning bool rather than by a
    /// property.
    /// </summary>
    interface IEthernetRecorderAdapter : IA9RecorderAdapter, IDisposable
    {
        bool DataVersionsAvailable { get; }
        bool EventsAvailable { get; }
        bool ExportConfigAsTextAvailable { get; }
        bool ExportMFilesAvailable { get; }
        bool RowDataAvailable { get; }

        void AddCarDefinition(ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition carDefn);
        IReadOnlyList<string> GetAvailableSystemTypes();
        IReadOnlyList<ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition> GetCarDefinitions();
        IReadOnlyList<string> GetCarList();
        bool GetDataVersionsAvailable();
        bool GetEventsAvailable();
        bool GetExportConfigAsTextAvailable();
        bool GetExportMFilesAvailable();
        bool GetRowDataAvailable();
        IReadOnlyList<string> GetUnitList();
        void RemoveCarDefinition(int carIndex);
        void SaveCarDefinitions();
        void SetCar(string car);
        bool SetDataVersionsEnabled(bool value);
        bool SetEventsEnabled(bool value);
        bool SetExportConfigAsTextEnabled(bool value);
        bool SetExportMFilesEnabled(bool value);
        bool SetRowDataEnabled(bool value);
        void SetUnit(string unit);
        void UpdateCarDefinition(int carIndex, ZenteRix.Plugins.Recorders.EthernetTelemetry.Models.CarDefinition carDefn);
    }

    /// <summary>
    /// Adds only a settable telemetry file path to the shared recorder contracts.
    /// </summary>
    interface IFileTelemetryRecorder : Api.Recorders.IRecorder, IA9Recorder
    {
        string TelemetryFilePath { get; set; }
    }

    /// <summary>
    /// Joins disposal, property change notification and window layout; CarUpdated, with no
    /// arguments or result, is its one member of its own.
    /// </summary>
    interface IUnitDefinitionConfigurationViewModel : IDisposable, System.ComponentModel.INotifyPropertyChanged, Api.Presentation.Windows.IWindowLayout
    {
        void CarUpdated();
    }
}
