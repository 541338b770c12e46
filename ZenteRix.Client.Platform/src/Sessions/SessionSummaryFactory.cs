using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionSummaryFactory"/>: the summary of the database session a dashboard live session names,
    /// found through SQL Race at its connection string; null when the database holds no session of the key.
    /// </summary>
    public sealed class SessionSummaryFactory : ISessionSummaryFactory
    {
        public ISessionSummary Create(IDashboardLiveSession session)
        {
            Core.Initialize();
            var summary = SessionManager.CreateSessionManager().FindSummaryBy(SessionKey.Parse(session.Key), session.ConnectionString);
            return summary == null ? null : new SqlRaceSessionSummary(summary, session.ConnectionString, null);
        }
    }
}
