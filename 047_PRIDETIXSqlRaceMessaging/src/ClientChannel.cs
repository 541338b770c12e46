/*
 * Client side of a TCP messaging channel that frames serialized messages, sends them to a server,
 * and receives replies and server-initiated messages. ConnectToServer starts an asynchronous
 * connect and waits for ConnectCallBack, which exchanges 2-byte versions with the server and
 * starts the receive loop; the server version then selects serializers for outgoing messages.
 * SendAndReceiveMessage sends one request under a lock and blocks until ReceiveCallBack stores the
 * reply and signals. SendMessage either sends one-way at once or queues bytes that a 100 ms timer
 * ships as a single batch message. Each frame is a flag byte, a 4-byte length and the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Threading;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class ClientChannel : ChannelBase, IClientControlChannel
    {
        private const int BatchTimerPeriod = 100; // ms


        private readonly System.Timers.Timer batchingTimer ;
        private readonly AutoBlockingResetEvent connectionMadeEvent = new AutoBlockingResetEvent();
        private readonly SocketWrapper clientSocket;
        private readonly int connectionTimeout;
        /// <summary>
        /// Serialized one-way messages waiting for the next batch send. It is guarded by
        /// messageBatchLocker because the timer thread and callers both touch it.
        /// </summary>
        private readonly List<byte[]> messageBatch = new List<byte[]>();
        private readonly object messageBatchLocker = new object();
        private readonly int messageBufferSize;
        /// <summary>
        /// Serializes SendAndReceiveMessage calls so that only one request awaits a reply at a
        /// time; the shared reply fields depend on this.
        /// </summary>
        private readonly object sendAndReceiveLocker = new object();
        private readonly int responseTimeout;
        private readonly AutoBlockingResetEvent responseReceivedBlocker = new AutoBlockingResetEvent();

        private bool disposed;
        /// <summary>
        /// Receive buffer, allocated by ConnectToServer before any receive starts.
        /// </summary>
        private byte[] messageBuffer;
        private DataMessage messageFromServer;
        /// <summary>
        /// Unparsed tail of an earlier receive (a partial header or body), which is prepended to
        /// the next chunk.
        /// </summary>
        private byte[] pendingMessage;
        /// <summary>
        /// Written by the receive callback thread and read by the thread waiting in
        /// SendAndReceiveMessage.
        /// </summary>
        private volatile bool responseReceived;
        /// <summary>
        /// Set by the handshake in ConnectCallBack. Until then it holds the enum's default value,
        /// and serializer lookups use that value.
        /// </summary>
        private MessageVersion serverVersion;

        public ClientChannel(
            ClientInformation clientInformation,
            Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc,
            int connectionTimeout,
            int responseTimeout,
            int messageBufferSize,
            int socketBufferSize)
            : base(getSerializerfunc)
        {
            ClientInformation = clientInformation;
            this.connectionTimeout = connectionTimeout;
            this.responseTimeout = responseTimeout;
            this.messageBufferSize = messageBufferSize;
            clientSocket = SocketWrapper.CreateClientSocket(socketBufferSize, connectionTimeout);
            clientSocket.SocketExceptionOccurred += OnSocketExceptionOccurred;

            // Batching is on by default, so SendMessage queues rather than sends until a caller
            // turns it off.
            EnableBatching = true;
            batchingTimer = new System.Timers.Timer(BatchTimerPeriod);
            batchingTimer.Elapsed += BatchingTimerElapsed;
            batchingTimer.Enabled = true;
        }

        public ClientInformation ClientInformation { get; private set; }

        public bool EnableBatching { get; set; }

        public MessageVersion ServerVersion
        {
            get
            {
                if (!clientSocket.Connected)
                {
                    throw new InvalidOperationException("Not connected to server");
                }

                return serverVersion;
            }
        }

        public bool Available
        {
            // False when the socket reference is null as well as when the socket is closed.
            get { return clientSocket?.Closed == false; }
        }

        #region IClientControlChannel Members

        public void Flush()
        {
            // Pauses the periodic flush while the queued batch is sent on the calling thread, then
            // resumes it.
            batchingTimer.Stop();
            SendBatchMessages();
            batchingTimer.Start();
        }

        public bool IsMessageSupported(MessageEntityType messageEntityType)
        {
            // Every type is reported as supported; an unknown type shows up later as a null
            // serializer.
            return true;
        }

        public MessageBase SendAndReceiveMessage(MessageBase message)
        {
            if (clientSocket.Closed)
            {
                Log.Error("Socket closed. Could not send message of type: {0}", message.MessageType);
                return null;
            }

            // A missing serializer makes the call return null without sending anything.
            var serializer = GetSerializer(message.MessageType, serverVersion);
            if (serializer == null)
            {
                return null;
            }

            var messageData = serializer.Serialize(message).ToBytes();
            lock (sendAndReceiveLocker)
            {
                responseReceived = false;
                messageFromServer = null;
                responseReceivedBlocker.Reset();
                // Sent asynchronously with the request flag, so the server's answer arrives
                // through ReceiveCallBack.
                SendMessage(messageData, true, false, message.MessageType);

                // The blocker is signalled by a real reply and also by a closed connection or a
                // receive error. responseReceived tells these cases apart, and signaled is false
                // only on timeout.
                var signaled = responseReceivedBlocker.Wait(responseTimeout);
                if (!responseReceived)
                {
                    var errorMessage = string.Format(
                        signaled ? "ClientChannel:SendAndReceiveMessage: No response received for: {0}" : "ClientChannel:SendAndReceiveMessage: timeout for: {0}",
                        message);
                    RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, MessagingErrorEventType.ClientMessageReceiveError));
                    Log.Error(errorMessage);
                    return null;
                }

                if (messageFromServer == null)
                {
                    throw new RemoteMessageException("Data message from server is null.");
                }

                // The reply is decoded with the type and version carried in the server's message,
                // not those of the request.
                serializer = GetSerializer(messageFromServer.MessageType, messageFromServer.MessageVersion);

                return serializer?.Deserialize(messageFromServer);
            }
        }

        #endregion


        public void FlushAndClose()
        {
            batchingTimer.Stop();
            SendBatchMessages();
            // The socket is closed after the final batch, and the timer stays stopped.
            clientSocket.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void SendMessage(MessageBase message)
        {
            var serializer = GetSerializer(message.MessageType, serverVersion);
            if (serializer == null)
            {
                return;
            }

            var messageData = serializer.Serialize(message).ToBytes();
            // With batching on, the bytes wait for the timer or for Flush; otherwise they go out
            // synchronously as a one-way frame.
            if (EnableBatching)
            {
                AddMessageToBatch(messageData);
                return;
            }

            SendMessage(messageData, false, true, message.MessageType);
        }

        public void ConnectToServer()
        {
            // The buffer must exist before ConnectCallBack starts receiving into it.
            messageBuffer = new byte[messageBufferSize];
            clientSocket.BeginConnect(ClientInformation.RemoteEndPoint, ConnectCallBack);

            // success is true whenever ConnectCallBack signalled, even after a failed connect, and
            // false on timeout; the Connected check decides the outcome.
            var success = connectionMadeEvent.Wait(connectionTimeout);
            if (!clientSocket.Connected)
            {
                Log.Warn(success ? "ClientChannel:ConnectToServer: unsuccessful, please check your network settings " : "ClientChannel:ConnectToServer: timeout " + this.ClientInformation.RemoteEndPoint);
                return;
            }

            connectionMadeEvent.Reset();
            Log.Debug("ClientChannel:ConnectToServer succeeded: {0}:{1}", ClientInformation.RemoteEndPoint.Address, ClientInformation.RemoteEndPoint.Port);
        }

        public override string ToString()
        {
            return string.Format("ClientChannel: {0}", clientSocket);
        }


        private void AddMessageToBatch(byte[] data)
        {
            lock (messageBatchLocker)
            {
                messageBatch.Add(data);
            }
        }

        private void BatchingTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Discard overlapped events - can happen on slow machines
            batchingTimer.Stop();
            SendBatchMessages();
            batchingTimer.Start();
        }

        private void BeginReceive()
        {
            clientSocket.BeginReceive(messageBuffer, ReceiveCallBack);
        }

        private void ConnectCallBack(IAsyncResult ar)
        {
            try
            {
                clientSocket.EndConnect(ar);
                if (clientSocket.Connected)
                {
                    // Exchange client version and Server version information
                    var versionBytes = BitConverter.GetBytes((ushort) ClientInformation.Version);
                    // The client's version goes out as 2 bytes, and the same array is reused to
                    // receive the server's 2-byte version.
                    clientSocket.Send(versionBytes);
                    clientSocket.Receive(versionBytes);
                    serverVersion = (MessageVersion) BitConverter.ToUInt16(versionBytes, 0);
                    Log.Debug("ClientChannel:ConnectCallBack, Server version: {0}", serverVersion);
                    // Receiving starts only after the handshake, so the receive loop never sees
                    // the version bytes.
                    BeginReceive();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "ClientChannel:ConnectCallBack exception: {0}", ex.Message);
            }

            // Signalled on success and on exception alike, so ConnectToServer does not wait out
            // the full timeout after a failed connect.
            connectionMadeEvent.Signal();
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {              
                // Unsubscribing first stops this channel from forwarding socket errors once
                // disposal begins.
                clientSocket.SocketExceptionOccurred -= OnSocketExceptionOccurred;
                clientSocket.Close();
                batchingTimer.Stop();
                batchingTimer.Elapsed -= BatchingTimerElapsed;
                batchingTimer.SafeDispose();
            }

            disposed = true;
        }

        private void OnSocketExceptionOccurred(object sender, MessagingErrorEventArgs e)
        {
            RaiseErrorOccurredEvent(this, e);
        }

        private void ProcessReceivedMessageData(byte[] messageBody, bool isOneWay)
        {
            // Flag byte 0 marks a server-initiated message; any other value marks the reply to the
            // pending SendAndReceiveMessage.
            if (isOneWay)
            {
                // process messaged sent from server to client
                var receivedMessage = DataMessage.FromBytes(messageBody);
                var serializer = GetSerializer(receivedMessage.MessageType, receivedMessage.MessageVersion);
                if (serializer == null)
                {
                    return;
                }

                var deserialized = serializer.Deserialize(receivedMessage);
                // Decoded one-way messages go to the client's callback, if one is set, on the
                // receive thread.
                ClientInformation.ProcessOneWayMessage?.Invoke(deserialized);
                RaiseMessageReceivedEvent(this, new MessageEventArgs((ushort)receivedMessage.MessageType, messageBody.Length));
                return;
            }

            // Both fields are set before the signal, so the waiting thread finds the reply when it
            // wakes.
            responseReceived = true;
            messageFromServer = DataMessage.FromBytes(messageBody);
            RaiseMessageReceivedEvent(this, new MessageEventArgs((ushort)messageFromServer.MessageType, messageBody.Length));
            responseReceivedBlocker.Signal();
        }


        private void ReceiveCallBack(IAsyncResult asyncResult)
        {
            // When the socket is already closed, the receive loop ends here without starting
            // another receive.
            if (clientSocket.Closed)
            {
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs("ClientChannel:ReceiveCallBack, socket not connected", MessagingErrorEventType.ClientMessageReceiveError));
                return;
            }

            bool isOneWayMessage = false;
            try
            {
                var length = clientSocket.EndReceive(asyncResult);
                byte[] completeMessageData;
                if (length == 0)
                {
                    // Zero bytes means the connection was closed. The blocker is signalled so that
                    // a waiting request returns at once instead of timing out.
                    var errorMessage = "ClientChannel:ReceiveCallBack, Length = 0";
                    clientSocket.Close();
                    responseReceived = false;
                    Log.Warn(errorMessage);
                    RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, MessagingErrorEventType.ClientConnectionError));
                    responseReceivedBlocker.Signal();
                    return;
                }

                // merge any previously un-processed data
                if (pendingMessage != null)
                {
                    // Example: 3 pending bytes plus 10 new bytes form a 13-byte buffer with the
                    // old bytes first.
                    completeMessageData = new byte[length + pendingMessage.Length];
                    Buffer.BlockCopy(pendingMessage, 0, completeMessageData, 0, pendingMessage.Length);
                    Buffer.BlockCopy(messageBuffer, 0, completeMessageData, pendingMessage.Length, length);
                }
                else
                {
                    completeMessageData = new byte[length];
                    Buffer.BlockCopy(messageBuffer, 0, completeMessageData, 0, completeMessageData.Length);
                }

                using (var mstream = new MemoryStream(completeMessageData))
                {
                    while (mstream.Length > mstream.Position)
                    {
                        // The flag stays set for the catch block, which therefore uses the flag of
                        // the last frame parsed.
                        isOneWayMessage = (mstream.ReadByte() == 0);
                        // message data length (4 bytes)
                        byte[] messageDataLengthAsBytes = new byte[4];
                        var readLength = mstream.ReadIntoBuffer(messageDataLengthAsBytes);
                        var incomingMessageDataLength = BitConverter.ToInt32(messageDataLengthAsBytes, 0);
                        if (incomingMessageDataLength < 0)
                        {
                            throw new InvalidDataException("ClientChannel:ReceiveCallBack, negative message length received");
                        }
                        // Once all 4 length bytes are read, this is equivalent to "remaining bytes >=
                        // body length". A zero-length body counts as complete even with no bytes left.
                        if (readLength == messageDataLengthAsBytes.Length && (mstream.Length - mstream.Position) > (incomingMessageDataLength - 1))
                        {
                            // full message is present in the stream
                            var messageData = new byte[incomingMessageDataLength];
                            // Example: a length of 20 with 25 bytes left reads the body and leaves
                            // 5 bytes for the next pass.
                            mstream.ReadIntoBuffer(messageData);
                            ProcessReceivedMessageData(messageData, isOneWayMessage);
                            pendingMessage = null;
                            continue;
                        }

                        // full message has not been received, defer message parsing.
                        mstream.Seek((readLength + 1) * -1, SeekOrigin.Current);
                        pendingMessage = new byte[mstream.Length - mstream.Position];
                        mstream.ReadIntoBuffer(pendingMessage);
                    }
                }

                // More data is read only after every complete frame in this chunk has been handled
                // in order.
                BeginReceive();
            }
            catch (Exception ex)
            {
                // No new receive is started after an exception, so the channel stops receiving.
                Log.Warn(ex, "ClientChannel:ReceiveCallback exception");
                responseReceived = false;
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs("ClientChannel:ReceiveCallback exception", MessagingErrorEventType.ClientMessageReceiveError, ex));
                // signal failure only for incoming messages - to avoid signalling for server callbacks
                if (!isOneWayMessage)
                {
                    responseReceivedBlocker.Signal();
                }
            }
        }

        private void SendBatchMessages()
        {
            lock (messageBatchLocker)
            {
                if (messageBatch.Count <= 0)
                {
                    return;
                }
                // All queued messages become one data message of type 0xffff, sent one-way and
                // synchronously.
                var dataMessage = MessageBatchSerializer.SerializeBatch(messageBatch);
                if (!clientSocket.Closed)
                {
                    SendMessage(dataMessage.ToBytes(), false, true, (MessageEntityType)0xffff);
                }
                // The batch is cleared even when the socket is closed, so queued messages are
                // dropped rather than kept.
                messageBatch.Clear();
            }
        }

        private void SendCallBack(IAsyncResult asyncResult)
        {
            clientSocket.EndSend(asyncResult);
        }

        private void SendMessage(byte[] message, bool isAsync, bool isOneWay, MessageEntityType messageType)
        {
            try
            {
                // Example: a 10-byte body becomes a 15-byte frame, with the flag at index 0, the
                // length in indexes 1 to 4 and the body from index 5.
                var messageLength = BitConverter.GetBytes(message.Length);
                var messageData = new byte[message.Length + messageLength.Length + 1];
                messageData[0] = (byte)(isOneWay ? 0 : 1);
                Buffer.BlockCopy(messageLength, 0, messageData, 1, messageLength.Length);
                Buffer.BlockCopy(message, 0, messageData, 5, message.Length);
                // The sent event fires before the send and reports the frame size, 5-byte header
                // included.
                RaiseMessageSentEvent(this, new MessageEventArgs((ushort)messageType, messageData.Length));
                if (isAsync)
                {
                    clientSocket.BeginSend(messageData, SendCallBack);
                }
                else
                {
                    clientSocket.Send(messageData);
                }
            }
            catch (Exception ex)
            {
                // Send errors are logged and raised as events, not thrown, so a failed request
                // send is noticed only when SendAndReceiveMessage times out.
                var errorMessage = string.Format("ClientChannel:SendMessage exception sending message {0}", messageType);
                Log.Error(ex, errorMessage);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, MessagingErrorEventType.ClientMessageSendError, ex));
            }
        }
    }
}
