using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// A client subscription to a session, as a server listener reports it.
    /// </summary>
    public class ClientSubscription
    {
        public ClientSubscription(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString)
        {
            ClientSubscriptionId = clientSubscriptionId;
            SessionKey = sessionKey;
            ConnectionString = connectionString;
        }

        public Guid ClientSubscriptionId { get; }

        public SessionKey SessionKey { get; }

        public string ConnectionString { get; }
    }
}
