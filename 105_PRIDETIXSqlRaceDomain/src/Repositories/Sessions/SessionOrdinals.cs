using System;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Ordinals of the session columns for every session result set layout, from the first (team
    /// id, numeric session type) to the latest (type string, time zone, server end point, state,
    /// file path). A column the result set lacks gets -1, so reading it throws.
    /// </summary>
    internal class SessionOrdinals
    {
        public SessionOrdinals(IDataRecord reader)
        {
            SessionId = Find(reader, "SessionId");
            SessionKey = Find(reader, "SessionGUID");
            SessionIdentifier = Find(reader, "SessionIdentifier");
            SessionStartDateTime = Find(reader, "SessionStartDateTime");
            SessionStartTime = Find(reader, "SessionStartTS");
            SessionEndTime = Find(reader, "SessionEndTS");
            VersionUsedToRecord = Find(reader, "VersionUsedToRecord");
            MinimumVersionToRead = Find(reader, "MinimumVersionToRead");
            SessionType = Find(reader, "SessionType");
            SessionTypeString = Find(reader, "SessionTypeString");
            TeamId = Find(reader, "TeamId");
            ServerIPAddress = Find(reader, "ServerIPAddress");
            ServerPort = Find(reader, "ServerPort");
            State = Find(reader, "State");
            TimeZoneId = Find(reader, "TimeZoneId");
            FileSessionPath = Find(reader, "FileSessionPath");
        }

        public int SessionId { get; }

        public int SessionKey { get; }

        public int SessionIdentifier { get; }

        public int SessionStartDateTime { get; }

        public int SessionStartTime { get; }

        public int SessionEndTime { get; }

        public int VersionUsedToRecord { get; }

        public int MinimumVersionToRead { get; }

        public int SessionType { get; }

        public int SessionTypeString { get; }

        public int TeamId { get; }

        public int ServerIPAddress { get; }

        public int ServerPort { get; }

        public int State { get; }

        public int TimeZoneId { get; }

        public int FileSessionPath { get; }

        private static int Find(IDataRecord reader, string columnName)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
