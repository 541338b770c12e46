using System;
using System.Collections.Generic;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// What every recorder of the engine offers: its state and questions as callbacks, the SQL
    /// Race connection it records into, the details and identifier of the sessions it records,
    /// and manual and automatic recording.
    /// </summary>
    public interface IRecorderModule
    {
        event NewRecordStatusHandler OnStatusChanged;

        event MissingPGVHandler OnMissingPGV;

        event PGVLoadedHandler OnPGVLoaded;

        event MissingPULHandler OnMissingPUL;

        event MissingConfigHandler OnMissingConfig;

        event MissingConfigHandler OnMissingConfigFound;

        event RecorderFeedbackHandler OnRecorderFeedback;

        event UnitLoggingQuestionHandler OnUnitLoggingQuestion;

        event OffloadProgressHandler OnOffloadProgress;

        bool AutoRecordAvailable { get; }

        /// <summary>
        /// The key of the session being recorded, null when none is.
        /// </summary>
        object SessionKey { get; }

        DetailsFrom SessionDetailsFrom { get; set; }

        RecorderState Status { get; }

        void SetSessionDetail(string detailName, string detailValue);

        void RemoveSessionDetail(string detailName);

        IList<SessionDetail> GetSessionDetails();

        void SetSessionIdentifier(string sessionIdentifier);

        bool SetSQLRaceConnection(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose);

        string GetSQLRaceConnection();

        bool SetAutoRecordEnabled(bool enabled);

        void StartRecording();

        void StopRecording();

        bool IsRecordStopInProgress();

        void DestroyDataRecorder();

        void SetDefaultMissingConfigResponse(MissingConfigResponse response);

        void SetMissingConfigResponse(uint configId, MissingConfigResponse response);

        void SetDefaultUnitLoggingResponse(UnitLoggingResponse response);

        void SetUnitLoggingResponse(UnitLoggingResponse response);
    }
}
