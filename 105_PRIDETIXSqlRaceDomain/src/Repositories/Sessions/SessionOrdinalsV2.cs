using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Ordinals of the session columns, resolved once per result set. The reader must contain every
    /// column or construction throws.
    /// </summary>
    internal class SessionOrdinalsV2
    {
        /// <summary>
        /// Ordinals belong to the result set they were read from. Using them with a reader whose
        /// columns come in another order reads the wrong columns.
        /// </summary>
        private readonly int sessionId;
        private readonly int sessionKey;
        private readonly int sessionIdentifier;
        private readonly int sessionStartDateTime;
        private readonly int sessionStartTime;
        private readonly int sessionEndTime;
        private readonly int versionUsedToRecord;
        private readonly int minimumVersionToRead;
        private readonly int sessionType;
        private readonly int teamId;

        /// <summary>
        /// GetOrdinal throws when a column name is absent, so a partial result set fails here
        /// rather than on a later read.
        /// </summary>
        public SessionOrdinalsV2(IDataRecord reader)
        {
            sessionId = reader.GetOrdinal("SessionId");
            // The SessionKey ordinal is the one of the SessionGUID column.
            sessionKey = reader.GetOrdinal("SessionGUID");
            sessionIdentifier = reader.GetOrdinal("SessionIdentifier");
            sessionStartDateTime = reader.GetOrdinal("SessionStartDateTime");
            // The start and end times are the TS columns, separate from SessionStartDateTime.
            sessionStartTime = reader.GetOrdinal("SessionStartTS");
            sessionEndTime = reader.GetOrdinal("SessionEndTS");
            versionUsedToRecord = reader.GetOrdinal("VersionUsedToRecord");
            minimumVersionToRead = reader.GetOrdinal("MinimumVersionToRead");
            sessionType = reader.GetOrdinal("SessionType");
            teamId = reader.GetOrdinal("TeamId");
        }

        public int SessionId
        {
            get { return sessionId; }
        }

        public int SessionKey
        {
            get { return sessionKey; }
        }

        public int SessionIdentifier
        {
            get { return sessionIdentifier; }
        }

        public int SessionStartDateTime
        {
            get { return sessionStartDateTime; }
        }

        public int SessionStartTime
        {
            get { return sessionStartTime; }
        }

        public int SessionEndTime
        {
            get { return sessionEndTime; }
        }

        public int VersionUsedToRecord
        {
            get { return versionUsedToRecord; }
        }

        public int MinimumVersionToRead
        {
            get { return minimumVersionToRead; }
        }

        public int SessionType
        {
            get { return sessionType; }
        }

        public int TeamId
        {
            get { return teamId; }
        }
    }
}
