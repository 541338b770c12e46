using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// Server end of the asynchronous socket link used by ClientChannel2. Each accepted client first
    /// swaps 2-byte versions with the server, then sends frames of one flag byte (0 = one-way,
    /// 1 = request), a 4-byte length and a DataMessage. Requests go to the processor and its answer is
    /// sent back as a reply frame; one-way messages and batches go to the one-way handlers.
    /// </summary>
    internal class ServerChannel2 : ChannelBase, IServerChannel
    {
        /// <summary>
        /// Receive timeout set on a new client before the handshake read.
        /// </summary>
        private const int ConnectionTimeout = 6000;
        private const int PendingConnectionsQueueLength = 100;
        private const int SocketBufferSize = 64 * 1024;

        /// <summary>
        /// Holds only clients whose handshake succeeded, keyed by their wrapper's Id.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, SocketWrapper2> clients = new ConcurrentDictionary<Guid, SocketWrapper2>();
        private readonly ServerInformation serverInformation;
        private bool disposed;
        private SocketWrapper2 listener;

        public ServerChannel2(ServerInformation serverInformation, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc, int clientMessageBufferSize)
            : base(getSerializerfunc)
        {
            this.serverInformation = serverInformation;
            listener = SocketWrapper2.CreateServerSocket(serverInformation.PortNumber, SocketBufferSize, clientMessageBufferSize, PendingConnectionsQueueLength);
            listener.SocketExceptionOccurred += OnSocketExceptionOccurred;
            Log.Info("ServerChannel2: listening on port {0}, version {1}", serverInformation.PortNumber, serverInformation.Version);
            listener.AcceptAsync(OnClientAccepted);
        }

        public event EventHandler<MessagingClientEventArgs> ConnectionClosed;

        public Dictionary<Guid, IPAddress> GetConnectedClients()
        {
            return clients.ToDictionary(c => c.Key, c => c.Value.RemoteIpAddress);
        }

        /// <summary>
        /// Sends a one-way message to every connected client.
        /// </summary>
        public void SendMessage(MessageBase message)
        {
            // A client that leaves during the loop is logged and skipped by the single-client
            // overload.
            SendMessage(clients.Keys, message);
        }

        public void SendMessage(IEnumerable<Guid> clientIds, MessageBase message)
        {
            // Taken as a list, so the caller's sequence is enumerated once.
            foreach (var clientId in clientIds.ToList())
            {
                SendMessage(clientId, message);
            }
        }

        public void SendMessage(Guid clientId, MessageBase message)
        {
            if (!clients.TryGetValue(clientId, out var client))
            {
                Log.Warn("ServerChannel2:SendMessage, client {0} is not connected", clientId);
                return;
            }

            // Each client gets the message in the version agreed with it at connect time.
            var serializer = GetSerializer(message.MessageType, client.TargetVersion);
            // A message type with no serializer for the client's version is not sent, and nothing
            // is logged.
            if (serializer == null)
            {
                return;
            }

            SendMessage(client, serializer.Serialize(message).ToBytes(), true, message.MessageType);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return $"ServerChannel2: port {serverInformation.PortNumber}, {clients.Count} client(s)";
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                listener.SocketExceptionOccurred -= OnSocketExceptionOccurred;
                listener.Close();
                listener = null;

                // Iterates a copy of the keys because entries are removed inside the loop.
                foreach (var clientId in clients.Keys.ToList())
                {
                    if (clients.TryRemove(clientId, out var client))
                    {
                        client.SocketExceptionOccurred -= OnClientSocketExceptionOccurred;
                        client.Close();
                    }
                }

                // Clients closed here do not raise ConnectionClosed, unlike those removed through
                // RemoveClient.
                ServerChannel2Metrics.UpdateConnectedClientCount(clients.Count);
                Close();
            }

            disposed = true;
        }

        private void OnClientAccepted(SocketWrapper2 client)
        {
            if (client == null)
            {
                Log.Warn("ServerChannel2:OnClientAccepted, accept failed");
                return;
            }

            try
            {
                // Handshake: the client sends its version first, the server answers with the
                // version both sides use from now on (the lower of the two).
                var versionBytes = new byte[2];
                client.ReceiveTimeout = ConnectionTimeout;
                // A client that sends fewer than two bytes in time is closed without being added.
                if (client.Receive(versionBytes) != versionBytes.Length)
                {
                    Log.Warn("ServerChannel2:OnClientAccepted, no version received from client {0}", client.Id);
                    client.Close();
                    return;
                }

                // BitConverter uses the machine's byte order, so both ends must share it. For
                // example, client version 5 and server version 3 agree on 3.
                var clientVersion = (MessageVersion)BitConverter.ToUInt16(versionBytes, 0);
                var agreedVersion = (MessageVersion)Math.Min((ushort)clientVersion, (ushort)serverInformation.Version);
                client.Send(BitConverter.GetBytes((ushort)agreedVersion));

                // Set before the client is added, so SendMessage never finds a client without an
                // agreed version.
                client.TargetVersion = agreedVersion;
                client.ServerVersion = serverInformation.Version;
                client.SocketExceptionOccurred += OnClientSocketExceptionOccurred;
                clients[client.Id] = client;
                ServerChannel2Metrics.UpdateConnectedClientCount(clients.Count);
                Log.Info("ServerChannel2:OnClientAccepted {0} from {1}, client version: {2}", client.Id, client.RemoteIpAddress, clientVersion);

                // Receiving starts only after the client is added, so OnDataReceived finds it.
                client.ReceiveAsync(OnDataReceived, OnReceiverError);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "ServerChannel2:OnClientAccepted exception: {0}", ex.Message);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs("ServerChannel2:OnClientAccepted exception", client.Id, MessagingErrorEventType.ServerConnectionError, ex));
                RemoveClient(client.Id);
            }
        }

        private void OnDataReceived(Guid clientId, byte[] message, bool isOneWay)
        {
            // Data from a client already removed is dropped.
            if (!clients.TryGetValue(clientId, out var client))
            {
                return;
            }

            var stopwatch = Stopwatch.StartNew();
            try
            {
                var dataMessage = DataMessage.FromBytes(message);
                // The size reported is the body alone, without the 5-byte frame header.
                RaiseMessageReceivedEvent(this, new MessageEventArgs((ushort)dataMessage.MessageType, message.Length));

                if (isOneWay)
                {
                    ProcessOneWay(clientId, dataMessage);
                    ServerChannel2Metrics.LogReceivedMessageProcessed(client, dataMessage, true, null, 0, stopwatch.ElapsedMilliseconds);
                    return;
                }

                // A request is read with the version written in the message itself, not with the
                // agreed one.
                var serializer = GetSerializer(dataMessage.MessageType, dataMessage.MessageVersion);
                if (serializer == null)
                {
                    // With no serializer the request gets no reply.
                    return;
                }

                var response = serverInformation.ProcessMessage(clientId, serializer.Deserialize(dataMessage));
                var bytesSent = 0;
                if (response == null)
                {
                    Log.Warn("ServerChannel2:OnDataReceived, no response for {0} from client {1}", dataMessage, clientId);
                }
                else
                {
                    // The reply goes out in the version agreed at connect time.
                    var responseSerializer = GetSerializer(response.MessageType, client.TargetVersion);
                    if (responseSerializer != null)
                    {
                        bytesSent = SendMessage(client, responseSerializer.Serialize(response).ToBytes(), false, response.MessageType);
                    }
                }

                ServerChannel2Metrics.LogReceivedMessageProcessed(client, dataMessage, false, response, bytesSent, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                var errorMessage = $"ServerChannel2:OnDataReceived exception processing message from client {clientId}";
                Log.Error(ex, errorMessage);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, clientId, MessagingErrorEventType.ServerMessageReceiveError, ex));
            }
        }

        private void ProcessOneWay(Guid clientId, DataMessage dataMessage)
        {
            // Clients send their batched one-way messages as one MessageBatch envelope.
            if (dataMessage.MessageType == MessageEntityType.MessageBatch)
            {
                // Each inner message's serializer is looked up through GetSerializer, by its own
                // type and version.
                var messages = MessageBatchSerializer.Deserialize(dataMessage, GetSerializer);
                serverInformation.ProcessOneWayMessages(clientId, messages);
                return;
            }

            var serializer = GetSerializer(dataMessage.MessageType, dataMessage.MessageVersion);
            if (serializer == null)
            {
                return;
            }

            serverInformation.ProcessOneWayMessage(clientId, serializer.Deserialize(dataMessage));
        }

        private void OnReceiverError(Guid clientId, SocketError socketError, Exception exception)
        {
            // The client may already be gone, in which case null is passed to the metrics.
            clients.TryGetValue(clientId, out var client);

            // A client that closes its end arrives here with SocketError.Success and no exception.
            if (socketError != SocketError.Success || exception != null)
            {
                ServerChannel2Metrics.LogReceiveError(client, socketError, exception);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs($"ServerChannel2:OnReceiverError. Client: {clientId}, Error: {socketError}", clientId, MessagingErrorEventType.ServerSocketException, exception));
            }

            // A client is removed on a clean close as well as on an error.
            RemoveClient(clientId);
        }

        private void OnClientSocketExceptionOccurred(object sender, MessagingErrorEventArgs e)
        {
            RaiseErrorOccurredEvent(this, e);
            RemoveClient(((SocketWrapper2)sender).Id);
        }

        private void OnSocketExceptionOccurred(object sender, MessagingErrorEventArgs e)
        {
            RaiseErrorOccurredEvent(this, e);
        }

        private void RemoveClient(Guid clientId)
        {
            // TryRemove ensures that when several error paths fire for one client, only the first
            // closes it and raises ConnectionClosed.
            if (!clients.TryRemove(clientId, out var client))
            {
                return;
            }

            // Unsubscribed before Close, so an exception event raised during the close no longer
            // reaches this channel.
            client.SocketExceptionOccurred -= OnClientSocketExceptionOccurred;
            client.Close();
            ServerChannel2Metrics.UpdateConnectedClientCount(clients.Count);
            Log.Info("ServerChannel2: client {0} disconnected", clientId);

            ConnectionClosed?.Invoke(this, new MessagingClientEventArgs(clientId));
        }

        /// <summary>
        /// Frames the message as ClientChannel2 reads it: flag byte (0 = one-way, 1 = reply), 4-byte
        /// length, then the body. Returns the framed size.
        /// </summary>
        private int SendMessage(SocketWrapper2 client, byte[] message, bool isOneWay, MessageEntityType messageType)
        {
            try
            {
                // The frame is 5 bytes longer than the body; a 100-byte body gives 105 bytes. Byte
                // 0 is the flag, bytes 1 to 4 are the length in machine byte order, then the body.
                var sendData = new byte[message.Length + 4 + 1];
                sendData[0] = (byte)(isOneWay ? 0 : 1);
                Buffer.BlockCopy(BitConverter.GetBytes(message.Length), 0, sendData, 1, 4);
                Buffer.BlockCopy(message, 0, sendData, 5, message.Length);

                RaiseMessageSentEvent(this, new MessageEventArgs((ushort)messageType, sendData.Length));

                // Replies and one-way messages to one client may come from different threads; the
                // lock keeps their frames from interleaving on the socket.
                lock (client)
                {
                    client.Send(sendData);
                }

                // The framed size, header included.
                return sendData.Length;
            }
            catch (Exception ex)
            {
                var errorMessage = $"ServerChannel2:SendMessage exception sending message {messageType} to client {client.Id}";
                Log.Error(ex, errorMessage);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, client.Id, MessagingErrorEventType.ServerMessageSendError, ex));
            }

            // 0 when the send failed.
            return 0;
        }
    }
}
