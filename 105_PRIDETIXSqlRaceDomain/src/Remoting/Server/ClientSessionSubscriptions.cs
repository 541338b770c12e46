using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// The session subscriptions held by one client.
    /// </summary>
    internal class ClientSessionSubscriptions
    {
        /// <summary>
        /// The caller's list is held as it is, so later changes the caller makes to it show here.
        /// </summary>
        public ClientSessionSubscriptions(Guid clientId, IList<SessionSubscription> subscriptions)
        {
            ClientId = clientId;
            Subscriptions = subscriptions;
        }

        public Guid ClientId { get; }

        public IList<SessionSubscription> Subscriptions { get; }
    }
}
