using System;
using System.IO;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionSourceTypeProvider"/> from a session's summary: a session type that names a kind (trend,
    /// multi-core SQL) gives that kind; a session file gives ATLAS (.ssn) or SQL Race file (.ssn2 and other SQLite
    /// files); a database gives SQL Race's SQLite store or SQL Server by its engine.
    /// </summary>
    public sealed class SessionSourceTypeProvider : ISessionSourceTypeProvider
    {
        public SessionSourceType Provide(ISessionSummary sessionSummary)
        {
            if (sessionSummary == null)
            {
                return SessionSourceType.Unknown;
            }

            if (Enum.TryParse(sessionSummary.SessionType, true, out SessionSourceType named)
                && (named == SessionSourceType.TrendSession || named == SessionSourceType.MultiCoreSql))
            {
                return named;
            }

            if (!string.IsNullOrEmpty(sessionSummary.FileSessionPath))
            {
                return string.Equals(Path.GetExtension(sessionSummary.FileSessionPath), ".ssn", StringComparison.OrdinalIgnoreCase)
                    ? SessionSourceType.Atlas
                    : SessionSourceType.Ssn2;
            }

            var connectionString = sessionSummary.ConnectionString;
            if (string.IsNullOrEmpty(connectionString))
            {
                return SessionSourceType.Unknown;
            }

            return connectionString.IndexOf("DbEngine=SQLite", StringComparison.OrdinalIgnoreCase) >= 0
                ? SessionSourceType.Ssn2
                : SessionSourceType.SqlServer;
        }
    }
}
