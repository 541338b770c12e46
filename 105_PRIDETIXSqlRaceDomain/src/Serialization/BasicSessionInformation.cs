using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// The identity and timing details of a session that are needed to create it again: key,
    /// identifier, time range, recording date, team, session type and the API versions that
    /// recorded it and are needed to read it.
    /// </summary>
    internal class BasicSessionInformation
    {
        public BasicSessionInformation(Guid key, string identifier, long startTime, long endTime, DateTime timeOfRecording,
            uint teamId, string sessionType, string versionUsedToRecord, string minimumVersionToRead)
        {
            Key = key;
            Identifier = identifier;
            StartTime = startTime;
            EndTime = endTime;
            TimeOfRecording = timeOfRecording;
            TeamId = teamId;
            SessionType = sessionType;
            VersionUsedToRecord = versionUsedToRecord;
            MinimumVersionToRead = minimumVersionToRead;
        }

        /// <summary>
        /// Takes the details from a live session.
        /// </summary>
        public BasicSessionInformation(Session session)
            : this((Guid)session.Key, session.Identifier, session.StartTime, session.EndTime, session.TimeOfRecording,
                session.TeamId, session.SessionType, session.VersionUsedToRecord, session.MinimumVersionToRead)
        {
        }

        public Guid Key { get; }

        public string Identifier { get; }

        public long StartTime { get; }

        public long EndTime { get; }

        public DateTime TimeOfRecording { get; }

        public uint TeamId { get; }

        public string SessionType { get; }

        public string VersionUsedToRecord { get; }

        public string MinimumVersionToRead { get; }
    }
}
