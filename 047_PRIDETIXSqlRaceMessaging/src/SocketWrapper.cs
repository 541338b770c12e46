/*
 * Wraps a TCP Socket so that failures in the begin/end, send, receive, polling and ToString
 * methods do not reach the caller. Each of these checks whether the socket has been released; any
 * exception closes the wrapper and raises SocketExceptionOccurred instead. Failed calls return
 * null or 0, and once closed every guarded method becomes a no-op because the socket field is
 * null. Instances come from CreateClientSocket, from CreateServerSocket, or from EndAccept on a
 * listening wrapper, which yields a non-listening wrapper for the accepted connection.
 */
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging;

using System;
using System.Net;
using System.Net.Sockets;

internal class SocketWrapper
{
	#region Fields

	/// <summary>
	/// Cleared to null by Close(). Closed, Connected and every guarded method treat that null as
	/// the closed marker.
	/// </summary>
	private Socket socket;

	#endregion Fields

	#region Constructors

	private SocketWrapper(Socket socket, bool listening)
	{
		this.socket = socket;

		Listening = listening;
	}

	#endregion Constructors

	#region Events

	/// <summary>
	/// Raised after the socket has already been closed by the failing operation. The event type
	/// depends on whether the wrapper was listening at the time.
	/// </summary>
	public event EventHandler<MessagingErrorEventArgs> SocketExceptionOccurred;

	#endregion Events

	#region Properties

	public bool Closed => socket == null;

	/// <summary>
	/// Set to true by the exception path; the public Close() leaves it unchanged, so it separates
	/// an error-driven close from a requested one.
	/// </summary>
	public bool ClosedWithException { get; set; }

	public bool Connected => socket is { Connected: true };

	public bool Listening { get; private set; }

	public IPAddress LocalIpAddress
	{
		get
		{
			if (socket == null)
			{
				return null;
			}

			var localEndPoint = socket.LocalEndPoint as IPEndPoint;

			if (localEndPoint == null)
			{
				return null;
			}

			return localEndPoint.Address;
		}
	}

	/// <summary>
	/// Unlike the other members, this setter does not check for null, so it has to be used while
	/// the socket is still open.
	/// </summary>
	public int ReceiveTimeout
	{
		set => socket.ReceiveTimeout = value;
	}

	public IPAddress RemoteIpAddress
	{
		get
		{
			if (socket == null)
			{
				return null;
			}

			var remoteEndPoint = socket.RemoteEndPoint as IPEndPoint;

			if (remoteEndPoint == null)
			{
				return null;
			}

			return remoteEndPoint.Address;
		}
	}
	#endregion Properties

	#region Methods

	public void BeginAccept(AsyncCallback acceptCallBack)
	{
		if (socket != null)
		{
			try
			{
				socket.BeginAccept(acceptCallBack, null);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.BeginAccept: Exception", ex);
			}
		}
	}

	public void BeginConnect(IPEndPoint remoteEndPoint, AsyncCallback connectCallBack)
	{
		if (socket != null)
		{
			try
			{
				socket.BeginConnect(remoteEndPoint, connectCallBack, null);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.BeginConnect: Exception", ex);
			}
		}
	}

	public void BeginReceive(byte[] messageBuffer, AsyncCallback receiveCallBack)
	{
		BeginReceive(messageBuffer, receiveCallBack, null);
	}

	public void BeginReceive(byte[] messageBuffer, AsyncCallback receiveCallBack, object client)
	{
		if (socket != null)
		{
			try
			{
				socket.BeginReceive(messageBuffer, 0, messageBuffer.Length, SocketFlags.None, receiveCallBack, client);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.BeginReceive: Exception", ex);
			}
		}
	}

	public void BeginSend(byte[] data, AsyncCallback sendCallBack)
	{
		if (socket != null)
		{
			try
			{
				socket.BeginSend(data, 0, data.Length, SocketFlags.None, sendCallBack, null);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.BeginSend: Exception", ex);
			}
		}
	}

	public void Close()
	{
		Listening = false;

		var s = socket;

		// The field is cleared before shutdown so that Closed reports true at once and any later
		// guarded call sees null rather than a socket being torn down.
		socket = null;

		if (s != null)
		{
			// Shutdown and Close sit in separate try blocks. A Shutdown failure, such as on a
			// socket that never connected, still lets Close release the handle.
			try
			{
				s.Shutdown(SocketShutdown.Both);
			}
			catch
			{
			}

			try
			{
				s.Close();
			}
			catch
			{
			}
		}
	}

	public static SocketWrapper CreateClientSocket(int socketBufferSize, int connectionTimeout)
	{
		// The receive buffer is a quarter of the send buffer, e.g. 65536 gives 16384 for receive
		// and 65536 for send. NoDelay turns off Nagle batching, and ReceiveTimeout only limits
		// synchronous Receive calls.
		var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
		{
			ReceiveBufferSize = socketBufferSize / 4,
			SendBufferSize = socketBufferSize,
			ExclusiveAddressUse = false,
			ReceiveTimeout = connectionTimeout,
			NoDelay = true
		};

		return new SocketWrapper(s, false);
	}

	public static SocketWrapper CreateServerSocket(int portNumber, int socketBufferSize, int pendingConnectionsQueueLength)
	{
		var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
		{
			ReceiveBufferSize = socketBufferSize / 4,
			SendBufferSize = socketBufferSize,
			ExclusiveAddressUse = false,
			NoDelay = true
		};

		// Binds on every IPv4 interface. Bind and Listen are not wrapped, so a port already in use
		// throws to the caller instead of raising the event.
		var localEndPoint = new IPEndPoint(IPAddress.Any, portNumber);

		s.Bind(localEndPoint);

		s.Listen(pendingConnectionsQueueLength);

		return new SocketWrapper(s, true);
	}

	public SocketWrapper EndAccept(IAsyncResult asyncResult)
	{
		if (socket != null)
		{
			try
			{
				// The accepted socket gets its own non-listening wrapper. On failure it is this
				// listening wrapper that is closed, reporting ServerSocketException, and null is
				// returned.
				return new SocketWrapper(socket.EndAccept(asyncResult), false);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.EndAccept: Exception", ex);
			}
		}

		return null;
	}

	public void EndConnect(IAsyncResult asyncResult)
	{
		if (socket != null)
		{
			try
			{
				socket.EndConnect(asyncResult);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.EndConnect: Exception", ex);
			}
		}
	}

	public int EndReceive(IAsyncResult asyncResult)
	{
		if (socket != null)
		{
			try
			{
				return socket.EndReceive(asyncResult);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.EndReceive: Exception", ex);
			}
		}

		// EndReceive also returns 0 when the peer closes gracefully, so callers check Closed or
		// ClosedWithException to tell a failure apart.
		return 0;
	}

	public void EndSend(IAsyncResult asyncResult)
	{
		if (socket != null)
		{
			try
			{
				socket.EndSend(asyncResult);
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.EndSend: Exception", ex);
			}
		}
	}

	public bool IsConnectionActive()
	{
		if (socket == null)
		{
			return false;
		}

		try
		{
			// Poll with a 1 microsecond wait reports readable both when data is waiting and when
			// the peer has closed. Readable with nothing Available means closed, so only that case
			// returns false.
			return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
		}
		catch (Exception ex)
		{
			Close("SocketWrapper.IsConnectionActive: Exception", ex);
			return false;
		}
	}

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

	public override string ToString()
	{
		if (socket != null)
		{
			try
			{
				// Reports the local endpoint, not the remote one, as an address and port pair.
				return socket.LocalEndPoint?.ToString() ?? "Not connected (local endpoint is null)";
			}
			catch (Exception ex)
			{
				Close("SocketWrapper.ToString: Exception", ex);
			}
		}

		return "Not connected (socket is null)";
	}

	/// <summary>
	/// Listening is read before Close() resets it to false, otherwise a listening socket would
	/// always report a send error. Listening sockets report ServerSocketException and all others report
	/// ClientSocketException.
	/// </summary>
	private void Close(string message, Exception ex)
	{
		ClosedWithException = true;

		var listening = Listening;

		Close();

		// Handlers run after the socket is released, so Closed is already true when they inspect
		// the sender.
		SocketExceptionOccurred?.Invoke(this,
			new MessagingErrorEventArgs(message, listening ?
				MessagingErrorEventType.ServerSocketException : MessagingErrorEventType.ClientSocketException, ex));
	}
	#endregion Methods
}
