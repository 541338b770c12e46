/*
 * Declares reads of one session's events, row, periodic and timestamped data, each returned as a
 * reader of Chunk values rather than typed lists. Every call takes a session identity and optional
 * start and end times, and every call except the events read also takes a ChannelRangeSet.
 */
using SELNEVO.RTA.Model.Data;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	public interface IRTAChunkClient
	{
		Task<IRTADataReader<Chunk>> GetEventChunksAsync(string sessionIdentity, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<Chunk>> GetRowDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<Chunk>> GetPeriodicDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<Chunk>> GetTimestampedDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));
	}
}
