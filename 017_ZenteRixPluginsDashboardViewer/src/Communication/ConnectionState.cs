/*
 * Shares a worker thread, its current disposable client and a stop flag between the worker and the
 * code that stops it. A single lock covers creating, closing and stopping the client, so no new
 * client can be created after a stop has been requested.
 */
using System;
using System.Threading;

namespace ZenteRix.Plugins.Dashboard.Viewer.Communication;

internal class ConnectionState<T> where T : IDisposable
{
	private readonly Thread thread;

	private T client;
	private readonly object lockObject = new object();

	public ConnectionState(Thread thread)
	{
		this.thread = thread;
	}

	public bool StopRequested { get; private set; }

	public Thread Thread
	{
		get
		{
			return thread;
		}
	}

	/// <summary>
	/// After the client is disposed the field is reset to default, so a second call does nothing.
	/// </summary>
	public void CloseClient()
	{
		lock (lockObject)
		{
			if (client != null)
			{
				client.Dispose();
			}

			client = default(T);
		}
	}

	public void RequestStop()
	{
		lock (lockObject)
		{
			if (!StopRequested)
			{
				StopRequested = true;
				CloseClient();
				// Interrupting the thread wakes it from a sleep or wait so it can see the stop
				// flag.
				thread.Interrupt();
			}
		}
	}

	public T TryInitClient(InitClient init)
	{
		lock (lockObject)
		{
			if (!StopRequested)
			{
				client = init.Invoke();
			}

			return client;
		}
	}

	public delegate T InitClient();
}
