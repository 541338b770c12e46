using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// Sessions still marked live that no one in this process has open were left by a recorder
    /// that ended without closing them: zombie sessions are deleted (they can be undeleted), so
    /// they are not loaded as if still recording; metrics sessions are kept as historic.
    /// </summary>
    internal class LiveSessionCleanupService : ILiveSessionCleanupService
    {
        private readonly IActiveSessionManager activeSessions;

        public LiveSessionCleanupService(IActiveSessionManager activeSessions)
        {
            this.activeSessions = activeSessions;
        }

        public int CleanupZombieLiveSessions(ISessionManager sessionManager, IEnumerable<ConnectionInformationBase> connectionsToCheck)
        {
            var count = 0;
            foreach (var connectionInformation in connectionsToCheck)
            {
                try
                {
                    foreach (var summary in LeftLive(sessionManager, connectionInformation))
                    {
                        sessionManager.Delete(summary.Key, connectionInformation);
                        count++;
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("Live sessions of {0} not checked: {1}", connectionInformation, ex.Message);
                }
            }

            return count;
        }

        public void MarkExpiredMetricsSessionsAsHistoric(ISessionManager sessionManager, ConnectionInformationBase connectionInformationBase, ConnectionContextBase connectionContext)
        {
            var sessionDal = DataAccessFactory.GetInstance<ISessionDal>(connectionContext);
            foreach (var summary in LeftLive(sessionManager, connectionInformationBase))
            {
                sessionDal.UpdateState(summary.Key, SessionState.Historical);
            }
        }

        private IEnumerable<SessionSummary> LeftLive(ISessionManager sessionManager, ConnectionInformationBase connectionInformation)
        {
            return sessionManager.FindBySessionState(SessionState.Live, connectionInformation, false).Where(x => activeSessions.GetSession(x.Key) == null).ToList();
        }
    }
}
