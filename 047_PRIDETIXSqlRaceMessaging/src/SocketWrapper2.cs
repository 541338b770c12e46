/*
 * Wraps one TCP socket so that it can act as a listening server or as a connected peer, using
 * SocketAsyncEventArgs for accept, connect, receive and send. CreateServerSocket binds and
 * listens, and AcceptAsync then keeps accepting; each accepted socket becomes a new wrapper that
 * is handed to the accept callback. CreateClientSocket builds an unconnected socket for
 * ConnectAsync. ReceiveAsync stores the data and error callbacks and starts a receive loop that
 * reads into one fixed buffer, rebuilds framed messages that span reads through PendingMessage,
 * and passes each complete message on. A null socket marks the closed state; failures call Close,
 * which clears callbacks and event args and then reports through SocketExceptionOccurred or the
 * receiver error callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class SocketWrapper2 : IDisposable
    {
        /// <summary>
        /// Reused by every receive, so one read returns at most messageBufferSize bytes;
        /// AssembleAndProcessReceivedData copies the bytes out before the next receive overwrites
        /// them.
        /// </summary>
        private readonly byte[] messageBuffer;
        /// <summary>
        /// Kept so that ProcessAccept can give each accepted client wrapper the same buffer size;
        /// on a server wrapper this is the clientSocketMessageBufferSize given to
        /// CreateServerSocket.
        /// </summary>
        private readonly int messageBufferSize;

        // because properties for all of these events need to get Null-checked it's quicker to just define them as fields
        private Action<Guid, byte[], bool> onDataReceived;
        /// <summary>
        /// Set by ReceiveAsync and cleared by Close, which is why CloseAndNotify reads it into a
        /// local before closing.
        /// </summary>
        private Action<Guid, SocketError, Exception> onReceiverError;

        /// <summary>
        /// One instance serves every accept on a listening wrapper; AcceptAsync resets its
        /// AcceptSocket to null before each call.
        /// </summary>
        private SocketAsyncEventArgs asyncAcceptArgs;
        private SocketAsyncEventArgs asyncReceiveArgs;

        /// <summary>
        /// Makes a second Dispose call return at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Gets the new client wrapper on a successful accept, or null when the accept completed
        /// without a usable socket.
        /// </summary>
        private Action<SocketWrapper2> serverAcceptCallBack;
        private Socket socket;

        /// <summary>
        /// Both event args objects and their Completed handlers are created once for every wrapper,
        /// client or server, and reused until Close disposes them.
        /// </summary>
        private SocketWrapper2(Guid id, Socket socket, int messageBufferSize, bool listening)
        {
            Id = id;
            this.socket = socket;
            this.messageBufferSize = messageBufferSize;
            Listening = listening;

            messageBuffer = new byte[messageBufferSize];

            asyncReceiveArgs = new SocketAsyncEventArgs();
            asyncReceiveArgs.Completed += HandleReceiveCompleted;

            asyncAcceptArgs = new SocketAsyncEventArgs();
            asyncAcceptArgs.Completed += HandleConnectionAccepted;
        }

        /// <summary>
        /// Close sets socket to null, so a null socket is the only sign of a closed wrapper.
        /// </summary>
        public bool Closed => socket == null;

        /// <summary>
        /// Set only by the Close overload that takes an exception; nothing here resets it.
        /// </summary>
        public bool ClosedWithException { get; set; }
        public bool Connected => socket != null && socket.Connected;

        public Guid Id { get; private set; }

        public bool Listening { get; private set; }

        /// <summary>
        /// Returns null when the wrapper is closed or the local endpoint is not an IPEndPoint.
        /// </summary>
        public IPAddress LocalIpAddress
        {
            get
            {
                if (socket == null)
                {
                    return null;
                }

                if (!(socket.LocalEndPoint is IPEndPoint localAddress))
                {
                    return null;
                }

                return localAddress.Address;
            }
        }

        /// <summary>
        /// Holds the unread tail of a partly received frame between receives, starting at its flag
        /// byte; null when no partial frame is waiting.
        /// </summary>
        public byte[] PendingMessage { get; set; }

        /// <summary>
        /// In .NET this timeout applies to synchronous Receive calls, not to ReceiveAsync.
        /// </summary>
        public int ReceiveTimeout
        {
            set => socket.ReceiveTimeout = value;
        }

        /// <summary>
        /// Returns null when the wrapper is closed or the remote endpoint is not an IPEndPoint.
        /// </summary>
        public IPAddress RemoteIpAddress
        {
            get
            {
                if (socket == null)
                {
                    return null;
                }

                if (!(socket.RemoteEndPoint is IPEndPoint remoteAddress))
                {
                    return null;
                }

                return remoteAddress.Address;
            }
        }

        /// <summary>
        /// The highest message version passed on: each received message's version is lowered to
        /// this value when it is higher.
        /// </summary>
        public MessageVersion TargetVersion { get; set; }
        public MessageVersion ServerVersion { get; set; }

        /// <summary>
        /// Raised by Close(string, Exception) after the socket is already closed; the event type
        /// tells server from client by the Listening value before the close.
        /// </summary>
        public event EventHandler<MessagingErrorEventArgs> SocketExceptionOccurred;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When Socket.AcceptAsync returns false it completed at once and Completed will not fire,
        /// so the loop processes that result here and accepts again; when it is pending the loop
        /// exits and HandleConnectionAccepted continues. The loop ends once the socket is closed.
        /// </summary>
        public void AcceptAsync(Action<SocketWrapper2> acceptCallBack)
        {
            serverAcceptCallBack = acceptCallBack;

            while (socket != null)
            {
                bool isPending;
                try
                {
                    // An AcceptSocket left over from the previous accept would be used as the
                    // socket for the next connection, so it must be null before reuse.
                    asyncAcceptArgs.AcceptSocket = null;
                    isPending = socket.AcceptAsync(asyncAcceptArgs);
                }
                catch (Exception ex)
                {
                    Close("SocketWrapper.AcceptAsync: Exception", ex);
                    break;
                }

                if (isPending)
                {
                    break;
                }

                ProcessAccept(asyncAcceptArgs);
            }
        }

        /// <summary>
        /// Can be called more than once: each part checks for null first. Callbacks are cleared and
        /// the socket field is nulled before the shutdown, so completions that arrive late see a
        /// closed wrapper and stop.
        /// </summary>
        public void Close()
        {
            Listening = false;

            var args = asyncReceiveArgs;
            if (args != null)
            {
                args.Completed -= HandleReceiveCompleted;
                args.SafeDispose();
                asyncReceiveArgs = null;
            }

            var args2 = asyncAcceptArgs;
            if (args2 != null)
            {
                args2.Completed -= HandleConnectionAccepted;
                args2.SafeDispose();
                asyncAcceptArgs = null;
            }

            serverAcceptCallBack = null;
            onReceiverError = null;
            onDataReceived = null;

            // Swapping the field out first means only one caller shuts down and closes the real
            // socket.
            var tmpSocket = socket;
            socket = null;

            if (tmpSocket == null)
            {
                return;
            }

            //Shutdown in order to take down connection ASAP
            try
            {
                // Shutdown on both directions ends the connection for the peer before Close
                // releases the socket; errors here are ignored so that Close still runs.
                tmpSocket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
                //We can not clean up what we are doing here..
            }
            
            try
            {
                tmpSocket.Close();
            }
            catch
            {
                //If closing fails, we really can not do anything
            }
        }

        /// <summary>
        /// Does nothing on a closed wrapper. Each call makes new event args whose handler calls
        /// OnConnectionCompleted; a synchronous completion (ConnectAsync returning false) is
        /// handled inline, since Completed would not fire.
        /// </summary>
        public void ConnectAsync(IPEndPoint remoteEndPoint, Action connectCallBack)
        {
            if (socket == null)
            {
                return;
            }

            try
            {
                var args = new SocketAsyncEventArgs();
                args.Completed += (sender, eventArgs) => { OnConnectionCompleted(eventArgs, connectCallBack); };
                args.RemoteEndPoint = remoteEndPoint;
                if (!socket.ConnectAsync(args))
                {
                    OnConnectionCompleted(args, connectCallBack);
                }
            }
            catch (Exception ex)
            {
                Close("SocketWrapper.ConnectAsync: Exception", ex);
            }
        }

        /// <summary>
        /// Creates a client socket
        /// </summary>
        public static SocketWrapper2 CreateClientSocket(int socketBufferSize, int messageBufferSize, int connectionTimeout)
        {
            // The receive buffer is a quarter of the send buffer, e.g. socketBufferSize 65536
            // gives receive 16384 and send 65536. Nagle's algorithm is off so small messages go
            // out at once.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                ReceiveBufferSize = socketBufferSize / 4,
                SendBufferSize = socketBufferSize,
                ExclusiveAddressUse = false,
                ReceiveTimeout = connectionTimeout,
                NoDelay = true
            };

            return new SocketWrapper2(Guid.NewGuid(), socket, messageBufferSize, false);
        }

        /// <summary>
        /// Creates a server socket
        /// </summary>
        public static SocketWrapper2 CreateServerSocket(int portNumber, int socketBufferSize, int clientSocketMessageBufferSize,
            int pendingConnectionsQueueLength)
        {
            // Listens on every IPv4 interface on portNumber, with the same quarter-size receive
            // buffer as a client socket.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                ReceiveBufferSize = socketBufferSize / 4,
                SendBufferSize = socketBufferSize,
                ExclusiveAddressUse = false,
                NoDelay = true
            };

            var name = new IPEndPoint(IPAddress.Any, portNumber);
            socket.Bind(name);
            // pendingConnectionsQueueLength is the backlog of connections waiting to be accepted.
            socket.Listen(pendingConnectionsQueueLength);
            return new SocketWrapper2(Guid.NewGuid(), socket, clientSocketMessageBufferSize, true);
        }
             

        /// <summary>
        /// Poll with SelectRead reports readable when data is waiting or the peer has closed;
        /// readable with 0 bytes available means the peer closed, so that gives false. A closed
        /// wrapper or an exception (which also closes it) gives false.
        /// </summary>
        public bool IsConnectionActive()
        {
            // http://msdn.microsoft.com/en-us/library/3a86s51t(v=vs.100).aspx
            if (socket != null)
            {
                try
                {
                    return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
                }
                catch (Exception ex)
                {
                    Close("SocketWrapper.IsConnectionActive: Exception", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Blocking read into the caller's buffer; returns 0 when closed or after an exception,
        /// which also closes the wrapper, so 0 alone does not tell these from a peer close.
        /// </summary>
        public int Receive(byte[] buffer)
        {
            if (socket != null)
            {
                try
                {
                    return socket.Receive(buffer);
                }
                catch (Exception ex)
                {
                    Close("SocketWrapper.Receive: Exception", ex);
                }
            }

            return 0;
        }

        /// <summary>
        /// Must be called before the receive loop can deliver anything, since ReceiveCompleted
        /// ignores completions while onDataReceived is null.
        /// </summary>
        public void ReceiveAsync(Action<Guid, byte[], bool> onDataReceivedAction,
            Action<Guid, SocketError, Exception> onReceiverErrorAction)
        {
            onDataReceived = onDataReceivedAction;
            onReceiverError = onReceiverErrorAction;
            ReceiveAsync();
        }
        

        /// <summary>
        /// Blocking send; any exception closes the wrapper and raises SocketExceptionOccurred.
        /// </summary>
        public void Send(byte[] data)
        {
            if (socket != null)
            {
                try
                {
                    socket.Send(data);
                }
                catch (Exception ex)
                {
                    Close("SocketWrapper.Send: Exception", ex);
                }
            }
        }

        /// <summary>
        /// Uses new event args for each send, released by HandleSendCompleted, or in the catch if
        /// the send could not start; a null data array fails inside the try and closes the wrapper.
        /// </summary>
        public void SendAsync(byte[] data)
        {
            if (socket != null)
            {
                SocketAsyncEventArgs args = null;
                try
                {
                    args = new SocketAsyncEventArgs();
                    args.Completed += HandleSendCompleted;
                    args.SetBuffer(data, 0, data.Length);
                    if (!socket.SendAsync(args))
                    {
                        HandleSendCompleted(socket, args);
                    }
                }
                catch (Exception ex)
                {
                    if (args != null)
                    {
                        args.Completed -= HandleSendCompleted;
                        args.SafeDispose();
                    }

                    Close("SocketWrapper.SendAsync: Exception", ex);
                }
            }
        }

        public override string ToString()
        {
            return $"SocketWrapper2: {socket}, Id {Id}";
        }

        /// <summary>
        /// Each frame is one flag byte, a 4-byte length read by BitConverter in machine byte order,
        /// then that many message bytes. Any earlier partial frame is put before the new bytes,
        /// e.g. 3 pending bytes and 10 received give a 13-byte buffer, and then every complete
        /// frame in it is passed on.
        /// </summary>
        private void AssembleAndProcessReceivedData(int length)
        {
            try
            {
                if (length != 0)
                {
                    byte[] dataBuffer;

                    // we will need to get all of the data together and try again as the messages can be split up
                    if (PendingMessage != null)
                    {
                        dataBuffer = new byte[length + PendingMessage.Length];
                        Buffer.BlockCopy(PendingMessage, 0, dataBuffer, 0, PendingMessage.Length);
                        Buffer.BlockCopy(messageBuffer, 0, dataBuffer, PendingMessage.Length, length);
                    }
                    else
                    {
                        dataBuffer = new byte[length];
                        Buffer.BlockCopy(messageBuffer, 0, dataBuffer, 0, dataBuffer.Length);
                    }

                    // There could be more than one request message in the buffer.  
                    // Message format:
                    //  Bool IsMessageCompressed
                    //  Int Message Length
                    //  short MessageType
                    //  Message Request
                    // Get all messages and raise events for each of them

                    using (var stream = new MemoryStream(dataBuffer))
                    {
                        while (stream.Length > stream.Position)
                        {
                            // A flag byte of 0 means compressed; any other value means not
                            // compressed.
                            var isMessageCompressed = stream.ReadByte() == 0;

                            var messageLengthBuffer = new byte[4];
                            var messageLengthReadBytesCount = stream.ReadIntoBuffer(messageLengthBuffer);
                            // False when fewer than 4 bytes were left for the length, in which
                            // case the frame is kept as pending.
                            var messageLengthReadComplete = messageLengthReadBytesCount == messageLengthBuffer.Length;
                            var messageLength = BitConverter.ToInt32(messageLengthBuffer, 0);

                            // now check that we have received the full message based on the actual length available in the buffer
                            // vs the expected message length
                            if (stream.Length - stream.Position > messageLength - 1 && messageLengthReadComplete)
                            {
                                //Here we read the actual message
                                var msgBuffer = new byte[messageLength];
                                stream.ReadIntoBuffer(msgBuffer);

                                var messageType = DataMessage.FromBytes(msgBuffer);
                                // E.g. a message of version 18 with TargetVersion 17 is passed on
                                // as 17, and its bytes are rebuilt with ToBytes so the callback
                                // sees the lowered version.
                                var currentMessageVersion = Math.Min((ushort)messageType.MessageVersion,
                                    (ushort)TargetVersion);
                                messageType.MessageVersion = (MessageVersion)currentMessageVersion;

                                msgBuffer = messageType.ToBytes();

                                // we have the full message so pass it on to callback and reset PendingMessage
                                onDataReceived(Id, msgBuffer, isMessageCompressed);
                                PendingMessage = null;
                            }
                            else
                            {
                                // Steps back over the length bytes read and the flag byte, e.g. 4
                                // length bytes gives -5, so PendingMessage starts at the flag;
                                // reading the rest moves to the end of the stream and ends the
                                // loop.
                                stream.Seek((messageLengthReadBytesCount + 1) * -1, SeekOrigin.Current);
                                PendingMessage = new byte[stream.Length - stream.Position];
                                stream.ReadIntoBuffer(PendingMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from parsing or from the data callback closes the wrapper and
                // reports SocketError.NotSocket to the receiver error callback.
                CloseAndNotify(SocketError.NotSocket, ex);
            }
        }

        /// <summary>
        /// Listening is read before Close because Close sets it to false.
        /// </summary>
        private void Close(string message, Exception ex)
        {
            ClosedWithException = true;
            var processTcpListener = Listening;

            Close();

            SocketExceptionOccurred?.Invoke(this,
                new MessagingErrorEventArgs(message,
                    processTcpListener ? MessagingErrorEventType.ServerSocketException : MessagingErrorEventType.ClientSocketException, ex));
        }

        /// <summary>
        /// The callback is copied first because Close sets onReceiverError to null; no
        /// SocketExceptionOccurred is raised on this path.
        /// </summary>
        private void CloseAndNotify(SocketError error, Exception exception)
        {
            var receiverError = onReceiverError;

            Close();

            if (receiverError != null)
            {
                receiverError(Id, error, exception);
            }
        }

        /// <summary>
        /// Re-arms the accept loop after a pending accept completes, unless processing closed the
        /// wrapper.
        /// </summary>
        private void HandleConnectionAccepted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
        {
            ProcessAccept(socketAsyncEventArgs);

            if (socket != null)
            {
                AcceptAsync(serverAcceptCallBack);
            }
        }

        /// <summary>
        /// Each accepted socket gets a new Guid, the listener's message buffer size and Listening
        /// false. An exception, including one thrown by the callback, closes the listening wrapper.
        /// </summary>
        private void ProcessAccept(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            if (socket == null)
            {
                return;
            }

            try
            {
                if (socketAsyncEventArgs.AcceptSocket != null && socketAsyncEventArgs.SocketError == SocketError.Success &&
                    socketAsyncEventArgs.LastOperation == SocketAsyncOperation.Accept)
                {
                    var clientId = Guid.NewGuid();
                    var acceptSocket = socketAsyncEventArgs.AcceptSocket;
                    Log.Info($"SocketWrapper2.ConnectionAccepted clientId '{clientId}' client IP {acceptSocket.RemoteEndPoint}'");
                    var client = new SocketWrapper2(clientId, acceptSocket, messageBufferSize, false);

                    serverAcceptCallBack(client);
                    socketAsyncEventArgs.AcceptSocket = null;
                }
                else
                {
                    serverAcceptCallBack(null);
                }
            }
            catch (Exception ex)
            {
                Close("SocketWrapper.EndAccept: Exception", ex);
            }
        }

        /// <summary>
        /// Close already releases the socket, both event args and the callbacks; the disposed flag
        /// keeps later calls from repeating this.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();

                if (asyncAcceptArgs != null)
                {
                    asyncAcceptArgs.Completed -= HandleConnectionAccepted;
                    asyncAcceptArgs.SafeDispose();
                }

                if (asyncReceiveArgs != null)
                {
                    asyncReceiveArgs.Completed -= HandleReceiveCompleted;
                    asyncReceiveArgs.SafeDispose();
                }                
            }

            disposed = true;
        }

        /// <summary>
        /// connectCallBack runs on success and on failure; on failure Close runs first, so when the
        /// callback runs Closed and ClosedWithException are already true.
        /// </summary>
        private void OnConnectionCompleted(SocketAsyncEventArgs socketAsyncEventArgs, Action connectCallBack)
        {
            if (socket == null)
            {
                return;
            }

            try
            {
                if (socketAsyncEventArgs.SocketError == SocketError.Success &&
                    socketAsyncEventArgs.LastOperation == SocketAsyncOperation.Connect)
                {
                    connectCallBack();
                }
                else
                {
                    // A failed connection closes the socket, so its channel is not available, and ends the wait for it.
                    Close("SocketWrapper2.OnConnectionCompleted: connection failed", new SocketException((int)socketAsyncEventArgs.SocketError));
                    connectCallBack();
                }

                EventHandler<SocketAsyncEventArgs> tempHandler = (o, args) =>
                {
                    OnConnectionCompleted(socketAsyncEventArgs, connectCallBack);
                };

                socketAsyncEventArgs.Completed -= tempHandler;
            }
            catch (Exception ex)
            {
                Close("SocketWrapper2.OnConnectionCompleted: Exception", ex);
            }
        }

        /// <summary>
        /// Reuses the same event args and buffer for each read; a synchronous completion is handled
        /// inline, since Completed will not fire for it.
        /// </summary>
        private void ReceiveAsync()
        {
            if (socket != null)
            {
                try
                {
                    asyncReceiveArgs.SetBuffer(messageBuffer, 0, messageBuffer.Length);

                    if (!socket.ReceiveAsync(asyncReceiveArgs))
                    {
                        // we are able to simulate the case where the SocketAsyncEventArgs.Completed never fires, 
                        // would expect this to only happen if disconnected
                        ReceiveCompleted(asyncReceiveArgs);
                    }
                }
                catch (Exception ex)
                {
                    Close("SocketWrapper.ReceiveAsync: Exception", ex);
                }
            }
        }

        private void HandleReceiveCompleted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
        {
            ReceiveCompleted(socketAsyncEventArgs);
        }

        /// <summary>
        /// Completions are ignored once Close has cleared onDataReceived. Zero bytes means the peer
        /// closed the connection, so that, like a socket error, closes the wrapper and reports the
        /// SocketError; otherwise the data is processed and the next receive starts.
        /// </summary>
        private void ReceiveCompleted(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            try
            {
                if (onDataReceived != null)
                {
                    if (socketAsyncEventArgs.SocketError != SocketError.Success ||
                        socketAsyncEventArgs.BytesTransferred == 0)
                    {
                        CloseAndNotify(socketAsyncEventArgs.SocketError, null);
                        return;
                    }

                    AssembleAndProcessReceivedData(socketAsyncEventArgs.BytesTransferred);
                    ReceiveAsync();
                }
            }
            catch (ObjectDisposedException ex)
            {
                Close("SocketWrapper.ReceiveCompleted: Exception", ex);
            }
        }

        /// <summary>
        /// Only releases the per-send event args; the result of the send is not checked here.
        /// </summary>
        private void HandleSendCompleted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
        {
            socketAsyncEventArgs.Completed -= HandleSendCompleted;
            socketAsyncEventArgs.SafeDispose();
        }
    }
}
