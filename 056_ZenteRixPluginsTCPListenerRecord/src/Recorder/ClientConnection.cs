/*
 * Serves one accepted TCP client. The constructor starts a background task that repeatedly reads a
 * message header, deserializes a config, data or lap message and passes it to the message handler.
 * The loop ends when ReceiveMessage returns false or throws. Cancelling the token source closes
 * the TcpClient, which unblocks a pending read. When the read task finishes, ClientDisconnected is
 * raised. Dispose cancels, waits up to two seconds for the task, then disposes the token source.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
	internal sealed class ClientConnection : IDisposable
	{
		/// <summary>
		/// Serves as both the socket receive timeout and the idle limit that ReceiveMessage checks
		/// against the stopwatch.
		/// </summary>
		private const   int                  NoMessageReceivedElapsedTime = 5000;
		private readonly CancellationTokenSource cts       = new CancellationTokenSource();
		private readonly TcpClient               client;
		private readonly ILogger                 logger;
		private readonly IMessageHandler         messageHandler;
		private readonly IServerProtocol         protocol;
		private readonly Task                    readTask;
		private readonly Stream                  stream;
		private readonly Stopwatch               stopwatch = new Stopwatch();
		private          bool                    disposed;
		private volatile bool                    connected = true;

		public ClientConnection(IServerProtocol protocol, IMessageHandler messageHandler, TcpClient client, ILogger logger)
		{
			this.protocol       = protocol;
			this.messageHandler = messageHandler;
			this.client         = client;
			this.logger         = logger;
			this.client.ReceiveTimeout = NoMessageReceivedElapsedTime;
			this.ClientEndPoint        = client.Client.RemoteEndPoint;
			this.stream                = client.GetStream();

			// Closing the client on cancellation makes a blocked read fail, so RunReceive can
			// leave its loop.
			this.cts.Token.Register(() => { this.client.Close(); });

			this.readTask = Task.Run(this.RunReceive);

			// The continuation runs however the task ended, so the event fires on clean exits and
			// on errors.
			this.readTask.ContinueWith(task =>
			{
				if (this.ClientDisconnected != null)
					this.ClientDisconnected(this, EventArgs.Empty);
			});
		}

		public event    EventHandler ClientDisconnected;
		public EndPoint ClientEndPoint { get; }
		public bool     Connected      => this.connected;

		public void Dispose()
		{
			if (this.disposed)
				return;

			try
			{
				try
				{
					// The flag is set before cancelling, so a second Dispose call returns early.
					this.disposed = true;
					this.cts.Cancel();
				}
				catch (AggregateException e)
				{
					this.logger.Information("Exception while disposing TCP listener client connection", e);
				}

				// A timeout here is only logged, and the finally block still disposes the token
				// source.
				if (!this.readTask.Wait(2000))
					this.logger.Information("Read task not completed while disposing TCP listener client connection");
			}
			finally
			{
				this.cts.Dispose();
			}
		}

		private bool ReceiveMessage()
		{
			if (this.cts.IsCancellationRequested)
				return false;

			//Read Header
			var header = this.protocol.ReadMessageHeader(this.stream, this.cts);

			if (header == null)
			{
				// The stopwatch restarts after each handled message. A null header at 4999 ms
				// keeps the loop going, while one at 5000 ms ends it.
				return (this.stopwatch.ElapsedMilliseconds < NoMessageReceivedElapsedTime);
			}

			try
			{
				switch (header.MessageType)
				{
					case MessageType.Config:
						var configMessage = this.protocol.DeserializeConfigMessage(this.stream, header, this.cts);
						this.messageHandler.ProcessConfigMessage(configMessage, this.client.Client.RemoteEndPoint);
						this.stopwatch.Restart();
						break;

					case MessageType.Data:
						var dataMessage = this.protocol.DeserializeDataMessage(this.stream, header, this.cts);

						// A null message is skipped without restarting the stopwatch, and reading
						// continues.
						if (dataMessage == null)
						{
							return true;
						}

						this.messageHandler.ProcessDataMessage(dataMessage, this.client.Client.RemoteEndPoint);
						this.stopwatch.Restart();
						break;

					case MessageType.Lap:
						var lapMessage = this.protocol.DeserializeLapMessage(this.stream, header, this.cts);

						if (lapMessage == null)
						{
							return true;
						}

						this.messageHandler.ProcessLapMessage(lapMessage, this.client.Client.RemoteEndPoint);
						this.stopwatch.Restart();
						break;

					default:
						// RunReceive logs this as an error, and the connection then ends.
						throw new IOException($"TCP listener server received unexpected message type {header.MessageType} from {this.ClientEndPoint}");
				}

				return true;
			}
			catch (EndOfStreamException)
			{
				// End of stream counts as a normal disconnect and is not logged as an error.
				return false;
			}
		}

		private void RunReceive()
		{
			try
			{
				this.stopwatch.Start();
				do
				{
					//Ignored.
				} while (this.ReceiveMessage());
			}
			catch (Exception e)
			{
				this.logger.Error($"TCP listener server communication error while receiving from client {this.ClientEndPoint}", e);
			}
			finally
			{
				// The finally block runs on success and on failure, so Connected turns false and
				// the socket is closed either way.
				this.connected = false;
				this.cts.Cancel();
				this.logger.Information($"TCP listener server - client {this.ClientEndPoint} is disconnected");
				this.stopwatch.Stop();
			}
		}
	}
}
