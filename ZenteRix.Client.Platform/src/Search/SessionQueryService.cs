using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Search;
using ZenteRix.Client.Platform.Sessions;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Search
{
    /// <summary>
    /// <see cref="ISessionQueryService"/>: reads the summaries of sessions stored at a SQL Race connection through its
    /// <see cref="SessionManager"/>; a key the database does not hold gives no summary.
    /// </summary>
    public sealed class SessionQueryService : ISessionQueryService
    {
        public IReadOnlyList<ISessionSummary> LoadSessionSummaries(string connectionString, IEnumerable<SessionKey> keys)
        {
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            return keys.Select(key => manager.FindSummaryBy(key, connectionString))
                .Where(summary => summary != null)
                .Select(summary => (ISessionSummary)new SqlRaceSessionSummary(summary, connectionString, null))
                .ToList();
        }
    }
}
