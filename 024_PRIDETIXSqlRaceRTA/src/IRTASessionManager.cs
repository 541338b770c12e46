/*
 * Declares a public session manager that joins the RTA session and OAuth client interfaces with
 * disposal. It adds opening a session, with or without child sessions, and fetching service info.
 * An internal interface exposes an RTA client, a stream client and a fast config cache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.API;
using SELNEVO.Core;
using SELNEVO.Configuration;
using SELNEVO.FFC.Cache;

namespace PRIDETIX.SqlRace.RTA
{
    public interface IRTASessionManager : IRTASessionClient, IRTAOAuthClient, IDisposable
    {
        Task<IRTAClientSession> OpenSessionAsync(SessionKey sessionKey, string sessionIdentity, CancellationToken cancellationToken);
        Task<IRTAClientSession> OpenSessionsAsync(SessionKey sessionKey, string sessionIdentity, IEnumerable<string> childSessionIdentities, CancellationToken cancellationToken);
        Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken);
    }

    internal interface IRTASessionManagerServices
    {
        IRTAClient RTAClient { get; }

        /// <summary>
        /// The compiler warns wherever this property is used.
        /// </summary>
        [Obsolete]
        IRTAStreamClient RTAStreamClient { get; }
        IFastConfigCache FastConfigCache { get; }
    }
}
