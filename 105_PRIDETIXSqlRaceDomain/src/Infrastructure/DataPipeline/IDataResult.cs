/*
 * One channel's result: raw data bytes and their timestamps, keyed by ChannelId.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

public interface IDataResult
{
    uint ChannelId { get; }

    byte[] Data { get; }

    long[] Timestamps { get; }
}
