using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionSummaryService"/> through SQL Race: an associate is looked up by its key at the connection of
    /// the session it is associated with.
    /// </summary>
    public sealed class SessionSummaryService : ISessionSummaryService
    {
        public Task<ISessionSummary> GetAssociatedSessionSummaryAsync(ISessionSummary sessionSummary, IExtendedAssociateDetail associateDetail,
            SessionKey associateSessionKey)
        {
            var connectionString = sessionSummary.ConnectionString;
            return Task.Run<ISessionSummary>(() =>
            {
                Core.Initialize();
                var summary = SessionManager.CreateSessionManager().FindSummaryBy(associateSessionKey, connectionString);
                return summary == null ? null : new SqlRaceSessionSummary(summary, connectionString, sessionSummary.FileSessionPath);
            });
        }
    }
}
