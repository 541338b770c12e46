/*
 * Declares tracking of session subscriptions keyed by session key and connection string. It
 * returns active sessions, optionally scoped by sender and subscriber Guids. It records local,
 * remote and sender subscriptions and processes close requests. It also lists subscriptions and
 * subscribers, and closes all sessions for a subscriber.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Remoting;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    internal interface ISessionSubscriptionManager
    {
        /// <summary>
        /// The overloads take the same key and connection string, adding a sender Guid and then a
        /// subscriber Guid.
        /// </summary>
        Session GetActiveSession(SessionKey sessionKey, string connectionString);

        Session GetActiveSession(SessionKey sessionKey, string connectionString, Guid senderId);

        /// <summary>
        /// Get an active session for a given subscriber
        /// </summary>
        Session GetActiveSession(SessionKey sessionKey, string connectionString, Guid senderId, Guid subscriberId);

        void ProcessCloseSessionRequest(Guid subscriberId, SessionKey sessionKey, string connectionString);

        void ProcessCloseSessionRequest(Guid subscriberId, SessionKey sessionKey, string connectionString, Guid senderId);

        void CloseSessionsForSubscriber(Guid subscriberId);

        /// <summary>
        /// ignoreDuplicateSessions is supplied by the caller, and the connection string argument is
        /// named as the recorder configuration default.
        /// </summary>
        void SubscribeSessionForASender(Guid senderId, Guid clientId, SessionKey sessionKey, string recordersConfigurationDefaultConnectionString, bool ignoreDuplicateSessions);

        void SubscribeRemoteClient(Guid subscriberId, SessionKey sessionKey, string connectionString, string userName);

        void SubscribeRemoteClient(Guid subscriberId, SessionKey sessionKey, string connectionString, string userName, Guid senderId);

        IEnumerable<SessionSubscription> GetRemoteSubscriptionsForSession(SessionKey sessionKey, string connectionString);

        IEnumerable<Guid> GetRemoteSubscribersForSession(SessionKey sessionKey, string connectionString);

        IEnumerable<SessionSubscription> GetAllRemoteSubscriptions();

        IEnumerable<ClientSessionSubscriptions> GetAllSubscriptions();

        void SubscribeLocalClient(Guid subscriberId, SessionKey sessionKey, string connectionString, string userName);

        void SubscribeLocalClient(Guid subscriberId, SessionKey sessionKey, string connectionString, string userName, Guid senderId);

        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a using statement
        /// cannot take this interface.
        /// </summary>
        void Dispose();
    }

}
