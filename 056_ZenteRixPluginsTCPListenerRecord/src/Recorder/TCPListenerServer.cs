/*
 * Accepts at most one TCP client at a time on the bound address and port. Each client is handed to
 * a ClientConnection together with the protocol, the message handler and the logger. The accept
 * loop starts in the constructor and runs until disposal. While a client is connected it polls
 * once a second, and after an accept error it waits a second before retrying. Connect and
 * disconnect are reported through events. Disposal stops the listener, cancels the loop, tears
 * down any live connection and releases the signal subscription.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;
using SessionIdentifierChanged = ZenteRix.Api.Signals.SessionIdentifierChanged;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
    /// <summary>
    /// The token source ends the accept loop and cuts its one-second waits short. clientConnection
    /// is replaced on every accepted client.
    /// </summary>
    internal sealed class TCPListenerServer : DisposableBase, ITCPListenerServer
    {
        private readonly Task listenerTask;
        private readonly ILogger logger;
        private readonly IMessageHandler messageHandler;
        private readonly IServerProtocol protocol;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        private readonly ISignalBus signalBus;
        private readonly TcpListener tcpListener;
        private ClientConnection clientConnection;

        public TCPListenerServer(IServerProtocol protocol, IMessageHandler messageHandler, IPAddress bindAddress, int port, ILogger logger, ISignalBus signalBus)
        {
            if (bindAddress == null)
            {
                throw new ArgumentNullException(nameof(bindAddress));
            }

            this.protocol = protocol;
            this.messageHandler = messageHandler;
            this.logger = logger;

            // Start binds immediately, so a bind failure such as a port already in use throws out
            // of the constructor before the signal subscription and the loop exist.
            tcpListener = new TcpListener(bindAddress, port);
            tcpListener.Start();

            this.signalBus = signalBus;
            SubscribeToSignals();

            // WaitForConnection is async void, so the task completes at its first await and the
            // Wait during disposal does not wait for the loop to end. The loop alone watches the token, so a
            // server disposed before the task starts is not a cancelled task that the Wait throws on.
            listenerTask = Task.Run(WaitForConnection);
        }

        public event EventHandler ClientDisconnected;

        public event EventHandler NewClientConnected;

        public bool ClientConnected { get; private set; }

        /// <summary>
        /// Stopping the listener makes a pending accept finish with an exception. The loop's catch
        /// breaks out once cancellation is set; otherwise it enters its backoff wait, which Cancel
        /// ends early.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            try
            {
                // Stop is needed to manually abort the AcceptTcpClientAsync which does not support Cancellation Token.
                tcpListener.Stop();

                try
                {
                    cts.Cancel();
                }
                catch (AggregateException e)
                {
                    logger.Error("Exception while cleaning up TCP listener server client connection", e);
                }

                // A live connection is disposed and ClientDisconnected is raised, so the recorder
                // closes its session.
                if (ClientConnected)
                {
                    clientConnection.Dispose();
                    ClientDisconnected?.Invoke(this, EventArgs.Empty);
                    clientConnection.ClientDisconnected -= HandleClientDisconnected;
                }

                disposables.Dispose();
                listenerTask?.Wait();
            }
            finally
            {
                listenerTask?.Dispose();
            }
        }

        /// <summary>
        /// Raised by ClientConnection. Clearing the flag lets the loop accept a new client within
        /// one backoff interval.
        /// </summary>
        private void HandleClientDisconnected(object sender, EventArgs e)
        {
            clientConnection.Dispose();

            ClientConnected = false;
            ClientDisconnected?.Invoke(this, EventArgs.Empty);
        }

        private void HandleSessionIdentifierChanged(SessionIdentifierChanged sessionIdChangeSignal)
        {
            logger.Information($"session identifier {sessionIdChangeSignal.Identifer} is changed.");
        }

        /// <summary>
        /// The same interval is used after accept errors and as the polling delay while a client is
        /// connected.
        /// </summary>
        private static readonly TimeSpan ConnectionBackoff = TimeSpan.FromSeconds(1);

        private void SubscribeToSignals()
        {
            disposables.Add(signalBus.Subscribe<SessionIdentifierChanged>(HandleSessionIdentifierChanged));
        }

        /// <summary>
        /// NewClientConnected is raised before the ClientConnection is built. If the handler or the
        /// constructor throws, the flag is reset and the socket closed. The rethrown exception is
        /// then logged by the outer catch, followed by a backoff.
        /// </summary>
        private async void WaitForConnection()
        {
            while (!cts.IsCancellationRequested)
            {
                if (!ClientConnected)
                {
                    try
                    {
                        var client = await tcpListener.AcceptTcpClientAsync();
                        logger.Information("TCP listener - client connected from {0}", client.Client.RemoteEndPoint);
                        ClientConnected = true;
                        try
                        {
                            NewClientConnected?.Invoke(this, EventArgs.Empty);

                            clientConnection = new ClientConnection(protocol, messageHandler, client, logger);
                            clientConnection.ClientDisconnected += HandleClientDisconnected;
                        }
                        catch
                        {
                            ClientConnected = false;
                            client.Close();
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Accepts that fail because of disposal end the loop without being logged.
                        if (cts.IsCancellationRequested)
                        {
                            // immediately exit if cancel was requested
                            break;
                        }

                        logger.Error("TCP listener server comms error while listening for clients on {0}; backing off for {1} ms", tcpListener.LocalEndpoint, ConnectionBackoff, ex);

                        // back off to avoid overloading host
                        cts.Token.WaitHandle.WaitOne(ConnectionBackoff);
                    }
                }
                else
                {
                    // back off to avoid overloading host
                    cts.Token.WaitHandle.WaitOne(ConnectionBackoff);
                }
            }
        }
    }
}
