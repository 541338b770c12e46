/*
 * Holds a read-only record of a session's key, connection string, coverage cursor, start time and
 * end time. It is built either from a Session or from separate values.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionInformationChangedArgs
    {
        /// <summary>
        /// Each value is read from the session once, here, so later changes to the session don't
        /// appear in these args.
        /// </summary>
        public SessionInformationChangedArgs(Session session)
        {
            SessionKey = session.Key;
            CoverageCursor = session.CoverageCursor;
            StartTime = session.StartTime;
            EndTime = session.EndTime;
            ConnectionString = session.ConnectionString;
        }

        /// <summary>
        /// The parameters come in a different order from the properties: the connection string is
        /// second and the coverage cursor third.
        /// </summary>
        public SessionInformationChangedArgs(SessionKey sessionKey, string connectionString, long coverageCursor, long startTime, long endTime)
        {
            SessionKey = sessionKey;
            CoverageCursor = coverageCursor;
            StartTime = startTime;
            EndTime = endTime;
            ConnectionString = connectionString;
        }

        public long CoverageCursor { get; }
        public long EndTime { get; }
        public SessionKey SessionKey { get; }
        public long StartTime { get; }
        public string ConnectionString { get; }
    }
}
