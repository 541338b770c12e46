using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Remoting;
using SELNEVO.Core;
using System.Net;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// Listens for remote clients and tracks their session subscriptions.
    /// </summary>
    public interface IServerListener
    {
        bool IsRunning { get; }

        IPEndPoint ServerEndPoint { get; }

        /// <summary>
        /// Retrieves a list of all active client subscriptions
        /// </summary>
        List<ClientSubscription> GetAllSessionSubscriptions(); 

        /// <summary>
        /// Retrieves a list of all active client subscriptions excluding those of native recorders
        /// </summary>
        List<ClientSubscription> GetClientSessionSubscriptions();

        /// <summary>
        /// Initialize prepares the listener before Start is called.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Tells whether this listener serves the given connection context.
        /// </summary>
        bool IsRunningOn(ConnectionContextBase connectionContext);

        void ProcessCloseSessionRequest(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString);

        void Start();

        void Stop();

        void SubscribeClient(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString);

        /// <summary>
        /// The sender id ties the subscription to the recorder sending the data.
        /// </summary>
        void SubscribeClient(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString, Guid senderId);
    }
}
