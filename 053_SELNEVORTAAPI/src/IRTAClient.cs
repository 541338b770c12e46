using System;

namespace SELNEVO.RTA.API
{
	/// <summary>
	/// A client of the RTA service: service information, sessions, configurations and data, read
	/// decoded or as chunks. Disposing the client releases its connections.
	/// </summary>
	public interface IRTAClient : IDisposable, IRTAOAuthClient, IRTAServiceInfoClient, IRTASessionClient, IRTAConfigClient, IRTADataClient, IRTAChunkClient
	{
	}
}
