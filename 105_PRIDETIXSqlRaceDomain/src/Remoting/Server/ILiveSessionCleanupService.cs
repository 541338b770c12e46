/*
 * Declares cleanup work over an ISessionManager. One call scans the given connections and returns
 * an int, and the other marks expired metrics sessions as historic for one connection.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    internal interface ILiveSessionCleanupService
    {
        int CleanupZombieLiveSessions(ISessionManager sessionManager, IEnumerable<ConnectionInformationBase> connectionsToCheck);

        void MarkExpiredMetricsSessionsAsHistoric(ISessionManager sessionManager, ConnectionInformationBase connectionInformationBase, ConnectionContextBase connectionContext);
    }
}
