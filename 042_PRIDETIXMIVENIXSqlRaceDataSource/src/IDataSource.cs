/*
 * Contract for a data source that records either manually or in auto-record mode, and reports
 * through log, session Guid, configuration-complete and recording-complete events.
 */
using System;

namespace PRIDETIX.MIVENIX.SqlRace.DataSourceInterface
{
    public interface IDataSource
    {
        event EventHandler<LogEventArgs> Log;
        event EventHandler<GuidEventArgs> SessionGuid;
        event EventHandler<EventArgs> ConfigComplete;
        event EventHandler<EventArgs> RecordingComplete;

        string Title { get; }

        bool AutoRecord { get; set; }

        void InitializeMonitor();

        /// <summary>
        /// Each start call takes its own connection string, as StartAutoRecord does, while
        /// StopRecording takes none.
        /// </summary>
        void StartManualRecording(string connectionString);

        void StopRecording();

        bool InitializeAutoRecordMode();

        void StartAutoRecord(string connectionString);

        bool AutoRecordReady();

        bool TelemetryTimeout();

        void DisplayConfiguration();
   }
}
