/*
 * Creates and caches client and server message channels and records their traffic in performance
 * counters. Client channels are cached under a context key string. The first request for a key
 * starts a client through the MessageChannelController for the context's port and subscribes the
 * counter handlers; later requests with the same key get the same channel. Both dictionaries are
 * guarded by a single lock. Closing a client channel removes it from the cache and unhooks its
 * handlers. A normal close first flushes and exchanges a ChannelClosingMessage, while an error
 * close skips that. The connection-repository members throw NotSupportedException or return fixed
 * empty values.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using Common;
    using Common.Extensions;
    using Domain.Exceptions;
    using Domain.Infrastructure.DataProviders;
    using Domain.Infrastructure.InversionOfControl;
    using Domain.Infrastructure.Performance;
    using Domain.Remoting.Messages;
    using Microsoft.IO;
    using Domain.Repositories.Errors;
    using Domain.Repositories.Events;
    using Domain.Repositories.Interfaces;
    using Messaging;
    using Messaging.Interface;

    /// <summary>
    /// An IRemoteConnectionManager that is compatible with the connection manager used by R_Display
    /// </summary>
    internal class RemoteConnectionManager : IRemoteConnectionManager, IConnectionManager
    {
        /// <summary>
        /// 10 * 1024 = 10240 bytes, used for both the message and the socket buffer when a caller
        /// gives no size.
        /// </summary>
        private const int DefaultBufferSize = (10 * 1024);

        private readonly IServerMessagingCounters serverMessagingCounters;
        private readonly IClientMessagingCounters clientMessagingCounters;
        /// <summary>
        /// Random per instance and used only by ToString to tell managers apart.
        /// </summary>
        private readonly Guid id;
        /// <summary>
        /// One lock covers both dictionaries. GetMessageChannelController relies on its callers
        /// already holding it.
        /// </summary>
        private readonly object locker = new object();
        private readonly Dictionary<int, IMessageChannelController> messageChannelControllers = new Dictionary<int, IMessageChannelController>();
        /// <summary>
        /// Keys carry a prefix such as "Session:" or "Client:", so different uses of the same
        /// connection get separate channels.
        /// </summary>
        private readonly Dictionary<string, IClientControlChannel> clientChannels = new Dictionary<string, IClientControlChannel>();

        public RemoteConnectionManager(IServerMessagingCounters serverMessagingCounters,
            IClientMessagingCounters clientMessagingCounters)
        {
            id = Guid.NewGuid();
            this.serverMessagingCounters = serverMessagingCounters;
            this.clientMessagingCounters = clientMessagingCounters;
        }

        #region IConnectionManager context related methods

        /// <summary>
        /// Opens (or reuses) a channel under an "IsAvailable:" key, reads Available, then closes it
        /// with the normal flush-and-handshake path. Only an exception from the close turns the
        /// result to false; the close's own bool result is not used.
        /// </summary>
        public bool IsAvailable(ConnectionContextBase connectionContext)
        {
            var channel = GetClientChannelInternal(connectionContext, $"IsAvailable:{connectionContext}", null, DefaultBufferSize, DefaultBufferSize);
            if (channel == null)
                return false;

            // A channel that could not connect is unavailable.
            var available = channel.Available;
            try
            {
                CloseClientChannel(channel);
            }
            catch (Exception)
            {
                // suppress it, SocketInError will be set on channel is there was a problem.
                return false;
            }

            return available;
        }

        public IClientChannel GetClientChannel(ConnectionContextBase connectionContext, int messageBufferSize,
            int socketBufferSize)
        {
            return GetClientChannelInternal(connectionContext, "Connection:" + connectionContext.GetContextKey(), null, messageBufferSize, socketBufferSize);
        }

        public IClientChannel GetClientChannel(ISessionContext sessionContext, int messageBufferSize, int socketBufferSize)
        {
            return GetClientChannelInternal(sessionContext.ConnectionContext, "Session:" + sessionContext.GetContextKey(), null, messageBufferSize, socketBufferSize);
        }

        /// <summary>
        /// Calls with the same client Guid share one channel until it is closed.
        /// </summary>
        public IClientChannel GetClientChannel(ConnectionContextBase connectionContext, Guid clientContext)
        {
            return GetClientChannelInternal(connectionContext, "Client:" + clientContext, null, DefaultBufferSize, DefaultBufferSize);
        }

        public IClientChannel GetClientChannel(ConnectionContextBase connectionContext, Action<MessageBase> processOneWayMessage, int messageBufferSize, int socketBufferSize)
        {
            // A new Guid is used each time, so every subscription gets its own channel, which
            // stays cached until closed through CloseClientChannel.
            return GetClientChannelInternal(connectionContext, "Subscription:" + Guid.NewGuid(), processOneWayMessage, messageBufferSize, socketBufferSize);
        }

        public IClientChannel GetClientChannel(ConnectionContextBase connectionContext, string pdaContext, int messageBufferSize, int socketBufferSize)
        {
            // The caller's key is used exactly as given, without a prefix.
            return GetClientChannelInternal(connectionContext, pdaContext, null, messageBufferSize, socketBufferSize);
        }

        /// <summary>
        /// The callback and buffer sizes only take effect when the key is new. An existing channel
        /// is returned as it is, with the settings it was created with.
        /// </summary>
        private IClientChannel GetClientChannelInternal(ConnectionContextBase connectionContext, string clientContextKey, Action<MessageBase> processOneWayMessage, int messageBufferSize, int socketBufferSize)
        {
            lock (locker)
            {
                if (!clientChannels.TryGetValue(clientContextKey, out var channel))
                {
                    Log.Debug("RemoteConnectionManager: new client channel " + clientContextKey);
                    var controller = GetMessageChannelController(connectionContext.PortNumber);
                    channel = controller.StartClient(connectionContext.RemoteIpAddress, processOneWayMessage,
                        messageBufferSize, socketBufferSize);
                    channel.MessageSent += ClientMessageSent;
                    channel.MessageReceived += ClientMessageReceived;
                    clientChannels[clientContextKey] = channel;
                    messageChannelControllers[connectionContext.PortNumber] = controller;
                }

                return channel;
            }
        }

        /// <summary>
        /// At most one server channel per port. A second call throws ArgumentException and leaves
        /// the first server running. The port's controller is shared with any client channels on
        /// the same port.
        /// </summary>
        public IServerChannel GetServerChannel(int portNumber, IMessageProcessor processor, int clientMessageBufferSize)
        {
            lock (locker)
            {
                var controller = GetMessageChannelController(portNumber);

                if (controller.ServerChannel != null)
                    throw new ArgumentException("RemoteConnectionManager:GetServerChannel - channel already exists on port " + portNumber);

                var serverChannel = controller.StartServer(processor, clientMessageBufferSize);
                serverChannel.MessageSent += ServerMessageSent;
                serverChannel.MessageReceived += ServerMessageReceived;

                return serverChannel;
            }
        }

        /// <summary>
        /// Must be called with locker held. The serializer version is fixed to the latest one when
        /// the controller is created.
        /// </summary>
        private IMessageChannelController GetMessageChannelController(int portNumber)
        {
            if (!messageChannelControllers.TryGetValue(portNumber, out var controller))
            {
                controller = new MessageChannelController(portNumber, GetSerializer, GetSerializerVersion());
                messageChannelControllers[portNumber] = controller;
            }

            return controller;
        }

        /// <summary>
        /// TotalSize accumulates while Size holds only the last message. For example, messages of
        /// 100 and then 40 bytes leave total 140, size 40 and count 2; the other three handlers
        /// follow the same pattern.
        /// </summary>
        private void ClientMessageSent(object sender, MessageEventArgs e)
        {
            clientMessagingCounters.ClientMessageSentTotalSize.IncrementBy(e.SizeInBytes);
            clientMessagingCounters.ClientMessageSentSize.SetValue(e.SizeInBytes);
            clientMessagingCounters.ClientMessagesSent.Increment();
        }

        private void ServerMessageSent(object sender, MessageEventArgs e)
        {
            serverMessagingCounters.ServerMessageSentTotalSize.IncrementBy(e.SizeInBytes);
            serverMessagingCounters.ServerMessageSentSize.SetValue(e.SizeInBytes);
            serverMessagingCounters.ServerMessagesSent.Increment();
        }

        private void ClientMessageReceived(object sender, MessageEventArgs e)
        {
            clientMessagingCounters.ClientMessageReceivedTotalSize.IncrementBy(e.SizeInBytes);
            clientMessagingCounters.ClientMessageReceivedSize.SetValue(e.SizeInBytes);
            clientMessagingCounters.ClientMessagesReceived.Increment();
        }

        private void ServerMessageReceived(object sender, MessageEventArgs e)
        {
            serverMessagingCounters.ServerMessageReceivedTotalSize.IncrementBy(e.SizeInBytes);
            serverMessagingCounters.ServerMessageReceivedSize.SetValue(e.SizeInBytes);
            serverMessagingCounters.ServerMessagesReceived.Increment();
        }

        /// <summary>
        /// Returns null when the factory has no serializer for the given type and version pair.
        /// </summary>
        private IMessageSerializer GetSerializer(MessageEntityType messageType, MessageVersion messageVersion)
        {
            var selector = new SerializerSelector(messageType, messageVersion);
            return MessageSerializerFactory.TryGetInstance<IMessageSerializer>(selector, out var messageSerializer) ? messageSerializer : null;
        }

        private MessageVersion GetSerializerVersion()
        {
            return MessageSerializerFactory.GetLatestSerializationVersion();
        }

        /// <summary>
        /// Builds a new context on every call from the IP address, port and connection string.
        /// </summary>
        public ConnectionContextBase GetConnectionContext(ConnectionInformationBase connectionInformation)
        {
            return new RemoteConnectionContext(connectionInformation.RemoteIpAddress, connectionInformation.PortNumber,
                connectionInformation.ConnectionString);
        }

        #endregion

        #region IConnectionManager connection repository related methods

        public IEnumerable<DatabaseConnection> GetDatabaseConnections(bool forceReloadFromFile)
        {
            throw new NotSupportedException();
        }

        public DatabaseConnection GetSqliteSessionIndexingCacheConnection()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<ConnectionBase> LoadSqlRaceConnections()
        {
            throw new NotSupportedException();
        }

        public void SaveConnections()
        {
            throw new NotSupportedException();
        }

        public void UpdateConnectionsList(IList<DatabaseConnection> loadedConnections)
        {
            throw new NotSupportedException();
        }

        public string GetRootPathForConnectionString(string connectionString)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns fixed values instead of throwing, unlike the other repository members above.
        /// </summary>
        public DbEngine GetDbEngine(string connectionString)
        {
            return DbEngine.None;
        }

        public string GetDataSource(string connectionString)
        {
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Drops the channel from the cache without flushing it or sending a ChannelClosingMessage.
        /// </summary>
        public void CloseClientChannelOnSocketError(IClientChannel clientChannel)
        {
            CloseClientChannel(clientChannel, true);
        }

        public bool CloseClientChannel(IClientChannel clientChannel) 
            => CloseClientChannel(clientChannel, false);

        /// <summary>
        /// The search is by value, so it scans every cached entry. When nothing matches,
        /// FirstOrDefault yields a default pair with a null key, which the IsNullOrEmpty check
        /// catches; an unknown channel therefore returns true. The result is false only when a
        /// normal close gets no reply to its closing message.
        /// </summary>
        private bool CloseClientChannel(IClientChannel clientChannel, bool onError) 
        {
            var success = true;
            lock (locker)
            {
                var foundChannel = clientChannels.FirstOrDefault(ch => ch.Value == clientChannel);
                if (!string.IsNullOrEmpty(foundChannel.Key))
                {
                    Log.Debug("RemoteConnectionManager:CloseClientChannel closing Client channel {0}", foundChannel.Key);
                    if (!onError)
                        success = FlushChannel(foundChannel.Value);

                    foundChannel.Value.MessageSent -= ClientMessageSent;
                    foundChannel.Value.MessageReceived -= ClientMessageReceived;
                    clientChannels.Remove(foundChannel.Key);
                }
            }

            return success;
        }

        /// <summary>
        /// If the closing message gets a null reply, FlushAndClose is skipped and false is
        /// returned, but the caller still removes the channel from the cache.
        /// </summary>
        private static bool FlushChannel(IClientControlChannel channel)
        {
            channel.Flush();
            var response = channel.SendAndReceiveMessage(new ChannelClosingMessage());
            if (response == null)
                return false;
            channel.FlushAndClose();
            return true;
        }

        /// <summary>
        /// Returns true when the key is not cached. A normal close returns the close result, and an
        /// error close always returns false. The lookup and the close take the lock separately.
        /// </summary>
        public bool CloseClientChannel(string contextKey, bool normalClose)
        {
            bool found;
            IClientControlChannel channel;
            lock (locker) found = clientChannels.TryGetValue(contextKey, out channel);
            if (found)
            {
                if (normalClose)
                {
                    return CloseClientChannel(channel);
                }

                CloseClientChannelOnSocketError(channel);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The controller is disposed only if it has a server channel, but it is removed from the
        /// cache either way. A later client request on that port for a new key then creates a fresh
        /// controller.
        /// </summary>
        public void CloseServerChannel(int portNumber)
        {
            lock (locker)
            {
                if (messageChannelControllers.TryGetValue(portNumber, out var controller))
                {
                    if (controller.ServerChannel != null)
                    {
                        controller.ServerChannel.MessageSent -= ServerMessageSent;
                        controller.ServerChannel.MessageReceived -= ServerMessageReceived;
                        controller.SafeDispose();
                        Log.Debug("RemoteConnectionManager:CloseServerChannel: channel stopped on port: " + portNumber);
                    }

                    messageChannelControllers.Remove(portNumber);
                }
                else
                {
                    Log.Debug("RemoteConnectionManager:CloseServerChannel: no controller for port: {0}", portNumber);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("RemoteConnectionManager: " + id);
        }
    }
}
