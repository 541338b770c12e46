/*
 * Runs the client side of a TCP messaging link. It connects, exchanges a two-byte version
 * handshake, then sends messages one-way (queued for a 100 ms timer or sent at once) or as a
 * blocking request that waits for the next two-way frame. ConnectToServer starts an asynchronous
 * connect. Its callback does the handshake, starts the receive loop and releases the waiting
 * caller; from version 29 on it then asks which message types the server supports. Received
 * one-way frames go to the ClientInformation callback, while two-way frames fill one shared reply
 * slot and wake the waiting sender.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Timers;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Threading;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// This version of the client channel is an asynchronous socket. Incoming messages are asynchronously received
    /// and correlated with their reply channel via the client correlation id contained within the message header
    /// </summary>
    internal class ClientChannel2 : ChannelBase, IClientControlChannel, IClientChannel
    {
        /// <summary>
        /// Milliseconds between batch flushes, and so about the longest a batched one-way message
        /// waits before it is sent.
        /// </summary>
        private const int BatchTimerPeriod = 100;
        /// <summary>
        /// Default wait in milliseconds for a reply when the request's own ResponseTimeout is zero.
        /// </summary>
        private const int RequestResponseTimeout = 6000;
        private readonly Timer batchingTimer;
        private readonly int connectionTimeout;
        /// <summary>
        /// Serialized one-way messages waiting for the next flush. Callers add to it while the
        /// timer thread drains it, so every access holds messageBatchLocker.
        /// </summary>
        private readonly List<byte[]> messageBatch = new List<byte[]>();
        private readonly object messageBatchLocker = new object();
        /// <summary>
        /// Allows one request/response exchange at a time, because the reply is kept in the single
        /// messageFromServer field.
        /// </summary>
        private readonly Object sendAndReceiveLocker = new Object();
        protected SocketWrapper2 Client;
        private bool disposed;
        /// <summary>
        /// ConnectCallBack signals this whether the handshake succeeded or failed, so
        /// ConnectToServer stops waiting as soon as the attempt ends.
        /// </summary>
        private AutoBlockingResetEvent connectionMadeEvent = new AutoBlockingResetEvent();
        private DataMessage messageFromServer;
        private readonly AutoBlockingResetEvent responseReceivedBlocker = new AutoBlockingResetEvent();
        /// <summary>
        /// The receive path sets this before signalling the blocker. SendAndReceiveMessage reads it
        /// after waking to tell a real reply from a wake-up caused by an error.
        /// </summary>
        private volatile bool responseReceived;
        /// <summary>
        /// Stays null until a server of version 29 or later answers the supported-messages request.
        /// While null, the send methods skip their support checks and IsMessageSupported returns
        /// false.
        /// </summary>
        private SupportedMessagesResponse supportedMessages;

        public ClientChannel2(ClientInformation clientInformation, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc, int connectionTimeout, int messageBufferSize, int socketBufferSize) 
            : base(getSerializerfunc)
        {
            ClientInformation = clientInformation;
            this.connectionTimeout = connectionTimeout;
            Client = SocketWrapper2.CreateClientSocket(socketBufferSize, messageBufferSize, connectionTimeout);
            Client.SocketExceptionOccurred += OnSocketExceptionOccurred;
            // Batching is on by default, so one-way sends wait for the next timer tick or an
            // explicit Flush.
            EnableBatching = true;

            //initialise the batching timer to fire every 100ms
            batchingTimer = new Timer(BatchTimerPeriod);
            // The timer runs from construction, before any connection exists; a tick with an empty
            // batch sends nothing.
            batchingTimer.Elapsed += BatchingTimerElapsed;
            batchingTimer.Enabled = true;
        }

        public ClientInformation ClientInformation { get; private set; }

        public bool EnableBatching { get; set; }

        public void Flush()
        {
            // Pausing the timer stops a tick from starting during this flush, and restarting gives
            // a fresh 100 ms interval.
            batchingTimer.Stop();
            SendBatchMessages();
            batchingTimer.Start();
        }


        /// <summary>
        /// Check if the default Client supports the given message type
        /// </summary>
        /// <param name="messageEntityType"></param>
        /// <returns></returns>
        public bool IsMessageSupported(MessageEntityType messageEntityType)
        {
            // Before the list is known (not connected yet, or a server below version 29), every
            // type is reported unsupported.
            if (supportedMessages == null)
                return false;

            // A type counts as supported if the server accepts it either as a request/response or
            // as a one-way message.
            return supportedMessages.IsTwoWaySupported(messageEntityType) ||
                   supportedMessages.IsOneWaySupported(messageEntityType);
        }

        /// <summary>
        /// Is client socket still available
        /// </summary>
        public bool Available => Client?.Closed == false;

        /// <summary>
        /// Send a message and wait for the response (in the same thread)
        /// </summary>
        /// <param name="message">Message</param>
        /// <returns>Response</returns>
        public MessageBase SendAndReceiveMessage(MessageBase message)
        {
            // A closed socket yields null rather than an exception, so callers must check the
            // result.
            if (Client.Closed)
            {
                Log.Error("Socket closed. Could not send message of type: {0}", message.MessageType);
                return null;
            }

            // The check is skipped while supportedMessages is null, which includes the
            // SupportedMessagesRequest sent from ConnectToServer itself.
            if (supportedMessages != null && !supportedMessages.IsTwoWaySupported(message.MessageType))
            {
                Log.Error("Message type [{0}] is not supported by the server over TCP connection", message.MessageType);

                throw new NotSupportedException("Unsupported message type over TCP server listener API [" + message.MessageType + "]");
            }

            lock (sendAndReceiveLocker)
            {
                // The request is serialized for the version agreed in the handshake.
                var serializer = GetSerializer(message.MessageType, Client.TargetVersion);

                if (serializer == null)
                    return null;

                byte[] messageData = serializer.Serialize(message).ToBytes();
                // Clearing the reply state and resetting the blocker before sending stops a reply
                // or error signal left over from an earlier exchange from satisfying this wait.
                responseReceived = false;
                messageFromServer = null;

                responseReceivedBlocker.Reset();

                SendMessage(messageData, true, false, message.MessageType);

                // With ResponseTimeout 0 the wait is the default 6000 ms; with 2000 it is 2000 ms.
                // wait is false only when the time ran out; true with no reply means an error path
                // signalled the blocker.
                var wait = responseReceivedBlocker.Wait(message.ResponseTimeout != 0 ? message.ResponseTimeout : RequestResponseTimeout);
                
                if (!responseReceived)
                {
                    var errorMessage = string.Format(wait
                        ? "ClientChannel:SendAndReceiveMessage: No response received for: {0}"
                        : "ClientChannel:SendAndReceiveMessage: timeout for: {0}", message);
                    RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, MessagingErrorEventType.ClientMessageReceiveError));
                    Log.Error(errorMessage);
                    
                    return null;
                }
                // A reply flagged as received but holding no data is thrown, unlike timeouts and
                // errors, which return null.
                if (messageFromServer == null)
                    throw new RemoteMessageException("Data message from server is null.");
                
                // The reply is decoded with the serializer for its own type and version, not the
                // request's; an unknown pair returns null.
                serializer = GetSerializer(messageFromServer.MessageType, messageFromServer.MessageVersion);
                
                return serializer?.Deserialize(messageFromServer);
            }
        }

        /// <summary>
        /// Flush all existing batched messages first then disconnect and close the socket
        /// </summary>
        public void FlushAndClose()
        {
            // Stopping the timer first makes the drain below the last flush before the socket is
            // closed.
            batchingTimer.Stop();
            SendBatchMessages();
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Add message to the current batch of messages or send it directly straight away
        /// </summary>
        /// <param name="message">message to send</param>
        public void SendMessage(MessageBase message)
        {
            // Throws only when the server's list is known and lacks the type as one-way. A missing
            // serializer instead drops the message silently.
            if (supportedMessages != null && !supportedMessages.IsOneWaySupported(message.MessageType))
            {
                Log.Error("Message type [{0}] is not supported by the server over TCP connection", message.MessageType);

                throw new NotSupportedException("Unsupported message type over TCP server listener API [" + message.MessageType + "]");
            }

            var serializer = GetSerializer(message.MessageType, Client.TargetVersion);

            if (serializer == null)
                return;

            byte[] messageData = serializer.Serialize(message).ToBytes();
            //if batching is enabled the add the message to the current batch otherwise send the message directly and asynchronously
            if (EnableBatching)
                AddMessageToBatch(messageData);
            else
                SendMessage(messageData, false, true, message.MessageType);
        }

        /// <summary>
        /// Connect to the server
        /// </summary>
        public void ConnectToServer()
        {
            // ConnectCallBack runs when the connect attempt completes, whatever its outcome.
            Client.ConnectAsync(ClientInformation.RemoteEndPoint, ConnectCallBack);
            // connected is false only when connectionTimeout passes without the callback
            // signalling.
            var connected = connectionMadeEvent.Wait(connectionTimeout);

            // A failed or timed-out connect is only logged, not thrown, so the channel stays
            // usable as an object but unconnected.
            if (!Client.Connected)
                Log.Warn(connected
                    ? "ClientChannel:ConnectToServer: unsuccessful, please check your network settings "
                    : "ClientChannel:ConnectToServer: timeout " + ClientInformation.RemoteEndPoint);
            else
            {
                // Reset so the event is not left signalled after a successful connect.
                connectionMadeEvent.Reset();
                Log.Debug("ClientChannel:ConnectToServer succeeded: {0}:{1}", ClientInformation.RemoteEndPoint.Address, ClientInformation.RemoteEndPoint.Port);
                
                //V29 and higher supports supportedMessages request/response
                if (Client.TargetVersion >= MessageVersion.Version29)
                    supportedMessages = (SupportedMessagesResponse)SendAndReceiveMessage(new SupportedMessagesRequest());
            }
        }

        public void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (disposed)
                return;
            if (disposing)
            {
                // Unsubscribing before closing means socket errors raised while closing no longer
                // reach this channel's error event.
                Client.SocketExceptionOccurred -= OnSocketExceptionOccurred;
                Client.Close();

                batchingTimer.Stop();
                batchingTimer.Elapsed -= BatchingTimerElapsed;
                batchingTimer.SafeDispose();

                // After this, Available reports false: Client?.Closed evaluates to null, which is
                // not equal to false.
                Client = null;
                connectionMadeEvent = null;
                messageFromServer = null;
                Close();
            }

            disposed = true;
        }

        public override string ToString()
        {
            return $"ClientChannel: {Client}";
        }

        private void AddMessageToBatch(byte[] data)
        {
            // Guards the list against a flush running at the same time on the timer thread.
            lock (messageBatchLocker)
                messageBatch.Add(data);
        }

        private void BatchingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on thread-pool threads. Stopping it during the
            // send keeps ticks from piling up when a flush takes longer than 100 ms.
            batchingTimer.Stop();
            SendBatchMessages();
            batchingTimer.Start();
        }

        private void ConnectCallBack()
        {
            try
            {
                // The callback also runs for failed connects, so the handshake happens only when
                // the socket actually connected.
                if (Client.Connected)
                {
                    // Send handshake message
                    var tempBuffer = BitConverter.GetBytes((ushort)ClientInformation.Version);
                    // The client's version goes out as two BitConverter bytes, and the server's
                    // two-byte answer is read back into the same buffer. For example, a client at
                    // 29 sends 29, and a reply of 28 makes TargetVersion 28, which then selects
                    // the serializer for every send.
                    Client.Send(tempBuffer);

                    // Expect handshake response with server version
                    Client.Receive(tempBuffer);

                    Client.TargetVersion = (MessageVersion)BitConverter.ToUInt16(tempBuffer, 0);

                    // Taken from a stored reply if one is held, otherwise Version2.
                    Client.ServerVersion = messageFromServer?.MessageVersion ?? MessageVersion.Version2;

                    Log.Info("ClientChannel:ConnectCallBack {0}, Server version: {1}", Client, Client.TargetVersion);

                    // Start receiving as normal
                    Client.ReceiveAsync(OnDataReceived, OnReceiverError);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the handshake are logged here and not rethrown.
                Log.Warn(ex, "ClientChannel:ConnectCallBack exception: {0}", ex.Message);
            }

            // This sits outside the try so the waiting ConnectToServer is released even after an
            // exception.
            connectionMadeEvent.Signal();
        }

        private void OnDataReceived(Guid clientId, byte[] message, bool isOneWay)
        {
            // Frames that arrive after the socket closed are reported as an error and discarded.
            if (Client.Closed)
            {
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs("ClientChannel:ReceiveCallBack, socket not connected", MessagingErrorEventType.ClientMessageReceiveError));
                return;
            }

            try
            {
                ProcessReceivedMessageData(message, isOneWay);
            }
            catch (Exception ex)
            {
                // Processing failures are not rethrown. For a two-way frame, the blocker is
                // signalled with responseReceived false, so the waiting request returns null at
                // once instead of timing out.
                Log.Warn(ex, "ClientChannel:OnDataReceived exception");
                responseReceived = false;
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs("ClientChannel:OnDataReceived exception", MessagingErrorEventType.ClientMessageReceiveError, ex));
                if (!isOneWay)
                    responseReceivedBlocker.Signal();
            }
        }

        private void OnReceiverError(Guid clientId, SocketError socketError, Exception exception)
        {
            var msg = $"ClientChannel:OnReceiverError. Client: {clientId}, Error: {socketError}";
            
            // Client is null after Dispose, so the close is skipped then.
            if (Client != null)
                Client.Close();
            
            responseReceived = false;
            Log.Warn(msg);
            RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(msg, MessagingErrorEventType.ClientConnectionError, exception));
            // Wakes any request waiting in SendAndReceiveMessage so it reports no reply
            // immediately instead of waiting out its timeout.
            responseReceivedBlocker.Signal();
        }

        private void OnSocketExceptionOccurred(object sender, MessagingErrorEventArgs e)
        {
            // Forwards socket-level errors to the channel's own error event, with this channel as
            // sender.
            RaiseErrorOccurredEvent(this, e);
        }

        private void ProcessReceivedMessageData(byte[] messageBody, bool isOneWay)
        {
            if (isOneWay)
            {
                // One-way frames are decoded and passed to the callback on the receive thread. A
                // type with no serializer is dropped without raising the received event.
                var dataMessage = DataMessage.FromBytes(messageBody);
                var messageDeserialiser = GetSerializer(dataMessage.MessageType, dataMessage.MessageVersion);
                
                if (messageDeserialiser == null) return;

                var message = messageDeserialiser.Deserialize(dataMessage);

                //start handling the message in the message processor
                ClientInformation.ProcessOneWayMessage?.Invoke(message);

                // The event reports the length of the received frame body, not of the decoded
                // message.
                RaiseMessageReceivedEvent(this, new MessageEventArgs((ushort)dataMessage.MessageType, messageBody.Length));
            }
            else
            {
                // Any two-way frame is taken as the reply to whichever request is waiting; nothing
                // here matches it to a particular request.
                responseReceived = true;
                messageFromServer = DataMessage.FromBytes(messageBody);
                RaiseMessageReceivedEvent(this, new MessageEventArgs((ushort)messageFromServer.MessageType, messageBody.Length));
                responseReceivedBlocker.Signal();
            }
        }

        private void SendBatchMessages()
        {
            lock (messageBatchLocker)
            {
                // An empty batch sends nothing.
                if (messageBatch.Count > 0)
                {
                    // The batch body is the message count followed by each serialized message, as
                    // written by MessageBatchSerializer.SerializeBatch.
                    var batchMessage = MessageBatchSerializer.SerializeBatch(messageBatch);
                    
                    // When the socket is closed the queued messages are still cleared, so they are
                    // discarded rather than kept.
                    if (!Client.Closed)
                        SendMessage(batchMessage.ToBytes(), false, true, MessageEntityType.MessageBatch);
                    
                    messageBatch.Clear();
                }
            }
        }

        private void SendMessage(byte[] message, bool isAsync, bool isOneWay, MessageEntityType messageType)
        {
            try
            {
                // A frame is one flag byte (0 one-way, 1 two-way), then the payload length as a
                // 4-byte int in BitConverter's machine byte order, then the payload. A 10-byte
                // payload becomes a 15-byte frame, with the length in bytes 1 to 4 and the payload
                // in bytes 5 to 14.
                var messageLenBytes = BitConverter.GetBytes(message.Length);
                var sendData = new byte[message.Length + 4 + 1];

                //0 or 1 indicating OneWay or TwoWay message
                sendData[0] = (byte)(isOneWay ? 0 : 1);

                Buffer.BlockCopy(messageLenBytes, 0, sendData, 1, messageLenBytes.Length);
                Buffer.BlockCopy(message, 0, sendData, 5, message.Length);

                // The sent event fires before sending and counts the whole frame, including the 5
                // header bytes.
                RaiseMessageSentEvent(this, new MessageEventArgs((ushort)messageType, sendData.Length));

                // Only the request from SendAndReceiveMessage uses the asynchronous send; one-way
                // messages and batches go through the blocking Send.
                if (isAsync)
                    Client.SendAsync(sendData);
                else
                    Client.Send(sendData);
            }
            catch (Exception ex)
            {
                // Send failures are logged and raised as an error event, never thrown to the
                // caller.
                var errorMessage = $"ClientChannel:SendMessage exception sending message {messageType}";
                Log.Error(ex, errorMessage);
                RaiseErrorOccurredEvent(this, new MessagingErrorEventArgs(errorMessage, MessagingErrorEventType.ClientMessageSendError, ex));
            }
        }
    }
}
