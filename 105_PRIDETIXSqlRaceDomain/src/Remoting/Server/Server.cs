using System.Net;
using PRIDETIX.OCS.Metrics.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// The server used for exposing a single SQLRace database over a network.
    /// </summary>
    internal class Server : IServer
    {
        private IServerChannel channel;
        private ServerMessageProcessor processor;

        private DatabaseConnectionInformation localConnectionInformation;

        private SessionSubscriptionManager sessionSubscriptionManager;
        private IServerMessagingCounters serverMessagingCounters;

        private IRemoteConnectionManager remoteConnectionManager;

        #region Public Properties

        /// <summary>
        /// Returns a value indicating whether or not the server is running.
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion Public Properties

        /// <summary>
        /// Starts a <see cref="Server" /> running on the provided <paramref name="serverEndPoint"/>.
        /// </summary>
        /// <param name="serverEndPoint">The IP address and Port of the network interface card to bind the server to.</param>
        /// <param name="connectionString">The connection string of the local database</param>
        /// <param name="sessionManager">The session manager.</param>
        public void Start(IPEndPoint serverEndPoint, string connectionString, SessionManager sessionManager)
        {
            // Each call replaces every collaborator, so calling Start again builds a fresh
            // processor and subscription manager and drops the references to the old ones.
            localConnectionInformation = new DatabaseConnectionInformation(connectionString);

            serverMessagingCounters = ServiceLocator.GetInstance<IServerMessagingCounters>();

            sessionSubscriptionManager = new SessionSubscriptionManager(sessionManager, localConnectionInformation, serverMessagingCounters);

            // The processor shares the same subscription manager and counters as the sender built
            // below, so subscriptions it records are the ones the sender reads.
            processor = new ServerMessageProcessor(sessionManager, localConnectionInformation, sessionSubscriptionManager, serverMessagingCounters);

            remoteConnectionManager = ServiceLocator.GetInstance<IRemoteConnectionManager>();

            // Only the port of the end point is passed on; the address is used for the log line
            // alone.
            channel = remoteConnectionManager.GetServerChannel(serverEndPoint.Port, processor.ProcessMessage,
                processor.ProcessOneWayMessage);

            // Hooked up before the sender is attached and IsRunning is set, so an early channel
            // error still removes that client's subscription.
            channel.ErrorOccurred += ServerErrorOccured;

            var eventAggregator = ServiceLocator.GetInstance<IEventAggregator>();
            // The sender needs the channel, so it can only be attached after the channel exists;
            // the processor is already registered with the channel at this point and has no sender
            // until this line runs.
            processor.ServerMessageSender = new ServerMessageSender(channel, sessionSubscriptionManager, eventAggregator);

            // Set only after every step above has succeeded; if any step throws, IsRunning stays
            // false.
            IsRunning = true;

            Log.Write(LoggerEventType.Information, string.Format("SQLRace hosting SQLRace Server: Listener started successfully. IP Address: {0}, Port: {1}",
                serverEndPoint.Address, serverEndPoint.Port));
        }

        #region Private Methods

        private static IMessageSerializer GetSerializerFunction(ushort messageType, ushort messageVersion)
        {
            return MessageSerializerFactory.GetInstance<IMessageSerializer>(new SerializerSelector(messageType, messageVersion));
        }

        /// <summary>
        /// A messaging error for a client drops that client's session subscription, so later
        /// updates are not sent to it.
        /// </summary>
        private void ServerErrorOccured(object sender, MessagingErrorEventArgs e)
        {
            sessionSubscriptionManager.RemoveSubscription(e.ClientId);

            Log.Write(LoggerEventType.Error, string.Format("SQLRace hosting SQLRace Server: Error from server: {0}", e));
        }

        #endregion Private Methods
    }
}
