/*
 * Keeps a TCP connection to a dashboard server on a background thread that the constructor starts,
 * and waits 30 seconds before trying again whenever the connection fails. After each connect it
 * writes a version announcement and a parameter request, flushes them, then loops reading a
 * one-byte message type and passing the stream to the message handler. ConnectionState holds the
 * thread, the current TcpClient and the stop flag, and is shared between that thread and Dispose.
 * Dispose requests a stop, which closes the client and interrupts the thread, then waits up to
 * five seconds for the thread to end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication.Messages;
using System.Net.Sockets;

namespace ZenteRix.Plugins.Dashboard.Viewer.Communication;

internal sealed class ClientChannel : IClientChannel
{
	/// <summary>
	/// Protocol format number written into every version announcement; it is separate from the
	/// product version taken from the assembly.
	/// </summary>
	private const byte MessageVersion = 2;

	/// <summary> Delay in milliseconds between connection attempts when connection fails </summary>
	private const int ConnectionBackoff = 30 * 1000;

	/// <summary> Block for unicast TCP stream read calls until data is available (value of 0) </summary>
	private const int ReceiveTimeout = 0;

	/// <summary> Time between check-ins with the server as a heartbeat </summary>
	private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMilliseconds(5 * 1000);

	/// <summary> Max wait time for the background threads to close before giving up </summary>
	private static readonly TimeSpan ThreadJoinDelay = TimeSpan.FromMilliseconds(5 * 1000);

	private readonly IAssemblyInfoProvider assemblyInfoProvider;
	private readonly IClientProtocol clientProtocol;
	private readonly ILogger logger;
	private readonly IMessageHandler messageHandler;
	private readonly IList<string> parameters;
	private readonly string serverIpAddress;
	private readonly int serverPort;
	/// <summary>
	/// Shared by the protocol thread and Dispose, so all client creation, closing and stopping goes
	/// through its lock.
	/// </summary>
	private readonly ConnectionState<TcpClient> unicast;

	/// <summary>
	/// Read and written only on the protocol thread; it marks the last time the version and
	/// parameter request were sent.
	/// </summary>
	private DateTime lastHeartbeat;
	private bool disposed;

	public ClientChannel(ILogger logger, IClientProtocol clientProtocol, IMessageHandler messageHandler, string serverIpAddress, int serverPort,
		IList<string> parameters, IAssemblyInfoProvider assemblyInfoProvider)
	{
		// Checked before any field is set or the thread starts, so a rejected call leaves no
		// running thread behind.
		if (parameters == null)
		{
			throw new ArgumentNullException(nameof(parameters));
		}

		this.logger = logger;
		this.clientProtocol = clientProtocol;
		this.messageHandler = messageHandler;
		this.serverIpAddress = serverIpAddress;
		this.serverPort = serverPort;
		this.assemblyInfoProvider = assemblyInfoProvider;

		// The list is copied, so later changes to the caller's list do not alter the parameters
		// requested on reconnects and heartbeats.
		this.parameters = new List<string>(parameters);

		// A background thread does not keep the process alive, and because it starts here,
		// connection attempts begin as soon as the object exists.
		unicast = new ConnectionState<TcpClient>(new Thread(RunUnicastProtocol) { Name = "UnicastProtocol", IsBackground = true });
		unicast.Thread.Start();
	} // ClientChannel

	public void Dispose()
	{
		// The guard stops a second Dispose from waiting on the thread again; RequestStop also
		// ignores repeat calls.
		if (!disposed)
		{
			unicast.RequestStop();
			// The wait is bounded, so Dispose returns after five seconds even if the thread has
			// not finished.
			unicast.Thread.Join(ThreadJoinDelay);
		}

		disposed = true;
	} // Dispose

	private void AnnounceVersion(DashboardProtocolStream stream)
	{
		var message = new VersionMessage(MessageVersion, assemblyInfoProvider.GetVersion());

		// Each message goes out as a one-byte type followed by its serialized body, which is the
		// same framing the read loop below expects.
		stream.WriteByte((byte)MessageType.Version);
		clientProtocol.SerializeVersionMessage(stream, message);
	} // AnnounceVersion

	private void RequestParameters(DashboardProtocolStream stream)
	{
		var message = new ParameterRequestMessage(parameters);

		stream.WriteByte((byte)MessageType.ParameterRequest);
		clientProtocol.SerializeParameterRequestMessage(stream, message);
	} // RequestParameters

	private void RunUnicastProtocol()
	{
		ConnectionState<TcpClient> state = unicast;
		while (true)
		{
			try
			{
				// Returns null once a stop has been requested, because RequestStop clears the
				// stored client under the same lock, and that ends the thread.
				TcpClient client = state.TryInitClient(() =>
				{
					return new TcpClient();
				});

				if (client == null)
				{
					break;
				}

				// Zero makes reads block with no time limit, so the loop waits as long as needed
				// for the next message.
				client.ReceiveTimeout = ReceiveTimeout;

				logger.Information("Connecting to Dashboard Server unicast feed on {0}:{1}", serverIpAddress, serverPort);
				client.Connect(serverIpAddress, serverPort);
				logger.Information("Connected to Dashboard Server unicast feed");

				using (var disposableStream = new DashboardProtocolStream(client.GetStream()))
				{
					AnnounceVersion(disposableStream);
					RequestParameters(disposableStream);

					// Flushing pushes both requests to the server before the thread blocks on its
					// first read.
					disposableStream.Flush();
					lastHeartbeat = DateTime.Now;

					while (true)
					{
						var messageType = (MessageType)disposableStream.ReadByte();
						messageHandler.ProcessMessage(messageType, disposableStream, serverIpAddress);

						DateTime now = DateTime.Now;
						// The check runs only after a message arrives, because ReadByte blocks.
						// For example, with messages at 0 s, 3 s and 6 s, the requests are re-sent
						// after the 6 s message.
						if (now - lastHeartbeat > HeartbeatInterval)
						{
							AnnounceVersion(disposableStream);
							RequestParameters(disposableStream);
							disposableStream.Flush();
							lastHeartbeat = now;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Once a stop is requested, errors are expected because the client was disposed
				// under a blocked read, so the thread exits without logging.
				if (state.StopRequested)
				{
					break;
				}

				logger.Warning("Dashboard Server unicast connection error", e);
			}
			finally
			{
				// When a stop was requested, RequestStop has already closed the client; otherwise
				// it is closed here so the next pass creates a fresh TcpClient.
				if (!state.StopRequested)
				{
					state.CloseClient();
				}
			}

			logger.Information("Dashboard Server connection will be retried in {0} msec", ConnectionBackoff);
			
			try
			{
				// An interrupt from RequestStop wakes this sleep early, so shutdown does not wait
				// out the full backoff.
				Thread.Sleep(ConnectionBackoff);
			}
			catch (ThreadInterruptedException)
			{
				if (state.StopRequested)
				{
					break;
				}

				throw;
			}
		}
	} // RunUnicastProtocol
} // ClientChannel
