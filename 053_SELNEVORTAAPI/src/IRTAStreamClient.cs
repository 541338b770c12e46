/*
 * Opening a session by identity yields a disposable IRTAStreamSession, on which callers subscribe,
 * read StreamDataBurst values and close. The client itself is also disposable and takes an access
 * token.
 */
using SELNEVO.RTA.Model.Net.Stream;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	public interface IRTAStreamClient : IDisposable, IRTAOAuthClient
	{
		Task<IRTAStreamSession> OpenSessionAsync(string identity, CancellationToken cancellationToken);
	}

	public interface IRTAStreamSession : IDisposable
	{
		Task<StreamDataBurst> ReadAsync(CancellationToken cancellationToken);

		Task SubscribeAsync(StreamSubscription subscription, CancellationToken cancellationToken);

		Task CloseAsync(CancellationToken cancellationToken);
	}
}
