/*
 * Wraps one SQL Race client session. It exposes the session's identity, timing, state and format.
 * It takes each kind of sample data as well as laps, markers and CAN frames, and it manages
 * configuration sets, session details, child associations and parameter lookups. The wrapper is
 * disposable.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session
{
    internal interface IClientSessionWrapper : IDisposable
    {
        /// <summary>
        /// StartTime and EndTime are longs, the same type that ITimestampMapper produces for SQL
        /// Race time.
        /// </summary>
        long StartTime { get; }
        long EndTime { get; }
        bool IsDisposed { get; }
        SessionKey SessionKey { get; }
        string SessionIdentifier { get; }
        string ConnectionString { get; }
        string SessionType { get; }
        SessionState SessionState { get; }

        /// <summary>
        /// Offset of the session's local time from UTC, in nanoseconds.
        /// </summary>
        long UtcOffset { get; }

        SessionFormat SessionFormat { get; }

        /// <summary>
        /// The session file being written; empty when the session is written to a database.
        /// </summary>
        string SessionFilePath { get; }

        /// <summary>
        /// Replaces the session's placeholders in the text, such as "%y%m%d" or detail values.
        /// </summary>
        string ResolveString(string unresolved);

        /// <summary>
        /// Periodic data goes to one channel, with a sample count for its bytes. Row data instead
        /// carries several channel ids in one timestamped block.
        /// </summary>
        void AddPeriodicData(uint channel, long timestamp, int sampleCount, byte[] data);

        void AddRowData(long timestamp, IList<uint> channelIds, byte[] data);

        /// <summary>
        /// Synchro data adds a sequence number and a delta scale for a single channel.
        /// </summary>
        void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data);

        void AddEventData(int eventId, string groupName, long timestamp, IList<double> data);

        void AddLapData(Lap newLap);

        /// <summary>
        /// The lap existence check pairs with AddLapData and UpdateLap, so callers can choose
        /// between adding and updating a lap.
        /// </summary>
        bool CheckIfLapExists(Lap lap);

        void UpdateLap(Lap lap);

        bool CheckIfMarkerExists(Marker marker);

        void AddMarkerData(Marker marker);

        void AddRawCanData(long timestamp, byte canType, ushort canBus, uint canId, byte[] payload);

        void UpdateIdentifier(string identifier);

        void FlushData();

        void AssociateChildSession(SessionKey sessionKey, string identifier, string associateGroup, int version);

        void UpdateSessionDetail(string key, string value);

        int LapCount();

        Lap FindLap(long timestamp);

        Lap GetLapData(int index);

        void EndData();

        void SetCoverageCursor(long timestamp);

        ConfigurationSetMetaData UseConfigurationSet(string configurationSetIdentifier);

        /// <summary>
        /// Uses several configuration sets at once, takes logging set ids mapped to uints, and
        /// returns the metadata keyed by string.
        /// </summary>
        IDictionary<string, ConfigurationSetMetaData> UseConfigurationSets(
            IList<string> configurationSetIds,
            IDictionary<string, uint> loggingConfigurationSetIds);

        SessionDataItemsCollection<SessionDataItem> GetSessionDetails();

        ParameterBase GetParameterOrDefault(string parameterIdentifier);

        EventDefinition GetEventDefinitionOrDefault(string eventKey);

        IReadOnlyList<ParameterBase> GetAllParameters();

        bool CheckAssociateSession(SessionKey associateSessionKey);
    }
}
