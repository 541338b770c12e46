/*
 * Declares the typed counterpart of the chunk reads: events, row, periodic and timestamped data of
 * one session, each returned as an IRTADataReader of its own list type. The data readers also take
 * a ChannelRangeSet, and all four accept optional start and end times.
 */
using SELNEVO.RTA.Model.Data;
using System.Threading;
using System.Threading.Tasks;

namespace SELNEVO.RTA.API
{
	public interface IRTADataClient
	{
		Task<IRTADataReader<EventsList>> GetEventsAsync(string sessionIdentity, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<RowDataList>> GetRowDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<PeriodicDataList>> GetPeriodicDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));

		Task<IRTADataReader<TimestampedDataList>> GetTimestampedDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken));
	}
}
