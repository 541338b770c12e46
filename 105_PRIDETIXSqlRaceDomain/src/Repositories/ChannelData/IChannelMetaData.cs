/*
 * Declares a channel id with nullable first and last sample timestamps, and a call that updates
 * them.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    internal interface IChannelMetaData 
    {
        uint Id { get; }
        long? FirstSampleTimestamp { get; }
        long? LastSampleTimestamp { get; }

        void UpdateChannelTimestamps(long startTimestamp, long endTimestamp);
    }
}
