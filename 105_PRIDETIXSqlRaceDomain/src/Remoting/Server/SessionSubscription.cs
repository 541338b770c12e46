using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// One client's subscription to a session: who subscribed, under which user name, to which
    /// session in which database.
    /// </summary>
    internal class SessionSubscription
    {
        public SessionSubscription(Guid clientId, SessionKey sessionKey, string connectionString, string userName)
        {
            ClientId = clientId;
            SessionKey = sessionKey;
            ConnectionString = connectionString;
            UserName = userName;
        }

        public Guid ClientId { get; }

        public SessionKey SessionKey { get; }

        public string ConnectionString { get; }

        public string UserName { get; }
    }
}
