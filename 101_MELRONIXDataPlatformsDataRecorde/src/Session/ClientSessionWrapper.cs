using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    /// <summary>
    /// Wraps the client session that one recording writes into: data, laps, markers, details and
    /// configuration sets go to its SQL Race session.
    /// </summary>
    internal class ClientSessionWrapper : IClientSessionWrapper
    {
        private readonly IClientSession clientSession;
        private readonly PRIDETIX.SqlRace.Domain.Session session;

        /// <summary>
        /// This form leaves UtcOffset at 0, takes the session's own type, and marks the format
        /// Database with an empty file path.
        /// </summary>
        public ClientSessionWrapper(IClientSession clientSession)
        {
            this.clientSession = clientSession;
            session = clientSession.Session;
            SessionType = session.SessionType;
            SessionFormat = SessionFormat.Database;
            SessionFilePath = string.Empty;
        }

        public ClientSessionWrapper(IClientSession clientSession, long utcOffset, string sessionType, SessionFormat sessionFormat, string sessionFilePath)
        {
            this.clientSession = clientSession;
            session = clientSession.Session;
            UtcOffset = utcOffset;
            SessionType = sessionType;
            SessionFormat = sessionFormat;
            SessionFilePath = sessionFilePath;
        }

        public long StartTime => session.StartTime;
        public long EndTime => session.EndTime;
        public bool IsDisposed { get; private set; }
        public SessionKey SessionKey => session.Key;
        public string SessionIdentifier => session.Identifier;
        public string ConnectionString => session.ConnectionString;
        public string SessionType { get; }
        public SessionState SessionState => session.State;
        public long UtcOffset { get; }
        public SessionFormat SessionFormat { get; }
        public string SessionFilePath { get; }

        public string ResolveString(string unresolved)
        {
            return session.ResolveString(unresolved);
        }

        public void AddPeriodicData(uint channel, long timestamp, int sampleCount, byte[] data)
        {
            session.AddChannelData(channel, timestamp, sampleCount, data);
        }

        public void AddRowData(long timestamp, IList<uint> channelIds, byte[] data)
        {
            session.AddRowData(timestamp, channelIds, data);
        }

        public void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            session.AddSynchroChannelData(timestamp, channelId, sequenceNumber, deltaScale, data);
        }

        public void AddEventData(int eventId, string groupName, long timestamp, IList<double> data)
        {
            session.Events.AddEventData(eventId, groupName, timestamp, data);
        }

        public void AddLapData(Lap newLap)
        {
            session.LapCollection.Add(newLap);
        }

        /// <summary>
        /// Laps are matched by number only; start time and name play no part.
        /// </summary>
        public bool CheckIfLapExists(Lap lap)
        {
            return session.LapCollection.Any(x => x.Number == lap.Number);
        }

        public void UpdateLap(Lap lap)
        {
            // The collection updates only the lap it stores, found by its number.
            var stored = session.LapCollection.First(x => x.Number == lap.Number);
            stored.StartTime = lap.StartTime;
            session.LapCollection.Update(stored);
        }

        /// <summary>
        /// A marker counts as existing only when both its start timestamp and its label match.
        /// </summary>
        public bool CheckIfMarkerExists(Marker marker)
        {
            return session.Markers.Any(x => x.StartTimestamp == marker.StartTimestamp && x.Label == marker.Label);
        }

        public void AddMarkerData(Marker marker)
        {
            session.Markers.Add(marker);
        }

        public void AddRawCanData(long timestamp, byte canType, ushort canBus, uint canId, byte[] payload)
        {
            // CAN frames are grouped by bus: the bus is both the collection key and part of the
            // stored instance.
            session.CanData.Add(canBus, new CanInstance(timestamp, canType, canBus, canId, payload));
        }

        public void UpdateIdentifier(string identifier)
        {
            session.UpdateIdentifier(identifier);
        }

        public void FlushData()
        {
            session.Flush();
        }

        public void AssociateChildSession(SessionKey sessionKey, string identifier, string associateGroup, int version)
        {
            session.AssociateWithChild(sessionKey, identifier, associateGroup, version);
        }

        /// <summary>
        /// Removes the first item with that name before adding the new one, so a name set only
        /// through here is held once.
        /// </summary>
        public void UpdateSessionDetail(string key, string value)
        {
            var existing = session.Items.FirstOrDefault(x => x.Name == key);
            if (existing != null)
            {
                session.Items.Remove(existing);
            }

            session.Items.Add(new SessionDataItem(key, value));
        }

        public int LapCount()
        {
            return session.LapCollection.Count;
        }

        /// <summary>
        /// Returns the last lap in collection order starting at or before the timestamp, or null
        /// when none does; this is the lap holding the timestamp only if laps are stored by start
        /// time.
        /// </summary>
        public Lap FindLap(long timestamp)
        {
            return session.LapCollection.LastOrDefault(x => x.StartTime <= timestamp);
        }

        /// <summary>
        /// An index out of range gives null instead of throwing.
        /// </summary>
        public Lap GetLapData(int index)
        {
            return index >= 0 && index < session.LapCollection.Count ? session.LapCollection[index] : null;
        }

        public void EndData()
        {
            session.EndData();
        }

        public void SetCoverageCursor(long timestamp)
        {
            session.SetCoverageCursor(timestamp);
        }

        /// <summary>
        /// A set used this way always gets channel offset 0 and a true flag.
        /// </summary>
        public ConfigurationSetMetaData UseConfigurationSet(string configurationSetIdentifier)
        {
            session.UseLoggingConfigurationSet(configurationSetIdentifier);
            return new ConfigurationSetMetaData(configurationSetIdentifier, 0, true);
        }

        /// <summary>
        /// Every listed id is used; one missing from loggingConfigurationSetIds gets offset 0 and a
        /// false flag, while one mapped to 1000 gets offset 1000 and a true flag.
        /// </summary>
        public IDictionary<string, ConfigurationSetMetaData> UseConfigurationSets(IList<string> configurationSetIds,
            IDictionary<string, uint> loggingConfigurationSetIds)
        {
            var used = new Dictionary<string, ConfigurationSetMetaData>();
            foreach (var id in configurationSetIds)
            {
                // A set listed with a channel offset is used with that offset; the others as they are.
                var offset = loggingConfigurationSetIds.TryGetValue(id, out var channelOffset) ? channelOffset : 0u;
                session.UseLoggingConfigurationSet(id, offset);
                used[id] = new ConfigurationSetMetaData(id, offset, loggingConfigurationSetIds.ContainsKey(id));
            }

            return used;
        }

        public SessionDataItemsCollection<SessionDataItem> GetSessionDetails()
        {
            return session.Items;
        }

        public ParameterBase GetParameterOrDefault(string parameterIdentifier)
        {
            return session.GetParameterOrDefault(parameterIdentifier);
        }

        public EventDefinition GetEventDefinitionOrDefault(string eventKey)
        {
            return session.EventDefinitions.FirstOrDefault(x => x.Key == eventKey);
        }

        public IReadOnlyList<ParameterBase> GetAllParameters()
        {
            return session.Parameters;
        }

        public bool CheckAssociateSession(SessionKey associateSessionKey)
        {
            return session.Associates.Contains(associateSessionKey);
        }

        /// <summary>
        /// Repeated calls dispose the client session only once.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // Marked before disposing, so a throwing Dispose still leaves the wrapper flagged and
            // later calls return early.
            IsDisposed = true;
            clientSession.Dispose();
        }
    }
}
