using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// Channels logged at adjacent addresses of a packet, from Offset bytes after the packet base.
    /// </summary>
    internal sealed class ChannelAddressBlock
    {
        public ChannelAddressBlock(uint offset)
        {
            Offset = offset;
        }

        public uint Offset { get; }

        public List<uint> ChannelIds { get; } = new List<uint>();

        public void Add(uint channelId, byte sampleSizeInBytes)
        {
            ChannelIds.Add(channelId);
        }
    }
}
