using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Reaches SQL Race: a session file is a SQLite database of its own; the sessions stored at a connection.
    /// </summary>
    public static class SqlRaceConnections
    {
        /// <summary>
        /// The SQL Race connection string of a session file.
        /// </summary>
        public static string ForFile(string filePath)
        {
            return $"DbEngine=SQLite;Data Source={filePath};Pooling=False";
        }

        /// <summary>
        /// The summaries of the sessions stored at the connection (SQL Race is initialised first).
        /// </summary>
        public static IList<PRIDETIX.SqlRace.Domain.SessionSummary> FindSessions(string connectionString)
        {
            Core.Initialize();
            return SessionManager.CreateSessionManager().Find(connectionString, null, null, null).ToList();
        }
    }
}
