using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// This class is used to append Channel and data to SDS
    /// </summary>
    public sealed class DataResult : IDataResult
    {
        public DataResult(uint channelId, byte[] data, long[] timestamps)
        {
            ChannelId = channelId;
            Data = data;
            Timestamps = timestamps;
        }

        public uint ChannelId { get; private set; }

        public byte[] Data { get; private set; }

        public long[] Timestamps { get; private set; }
    }
}
