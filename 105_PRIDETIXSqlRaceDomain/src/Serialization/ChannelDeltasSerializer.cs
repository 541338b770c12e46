using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Stores the runs of samples of a periodic slot: channel id (4 bytes), interval (8), run count
    /// (4), then for each run its first timestamp (8) and sample count (4). Reading adds the runs
    /// back in order.
    /// </summary>
    internal sealed class ChannelDeltasSerializer : ISerializerV2<ChannelDeltas>
    {
        /// <summary>
        /// 16 = channel id (4) + interval (8) + run count (4).
        /// </summary>
        private const int HeaderSizeInBytes = 16;
        /// <summary>
        /// Each run takes 8 bytes of timestamp and 4 of sample count. For example, three runs need
        /// 16 + 3 × 12 = 52 bytes.
        /// </summary>
        private const int DeltaSizeInBytes = 12;

        public ChannelDeltas Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            // C# evaluates arguments left to right, so the channel id is read before the interval,
            // matching the write order.
            var channelDeltas = new ChannelDeltas(stream.ReadUInt32(), stream.ReadInt64());
            var count = stream.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var startTimestamp = stream.ReadInt64();
                var sampleCount = stream.ReadInt32();
                channelDeltas.Add(startTimestamp, sampleCount);
            }

            return channelDeltas;
        }

        public void Serialize(ChannelDeltas item, PersistenceBuffer buffer)
        {
            var deltas = item.Deltas;
            var length = HeaderSizeInBytes + deltas.Count * DeltaSizeInBytes;
            // Capacity is ensured before the MemoryStream wraps buffer.Data. A stream over an
            // existing array cannot grow.
            buffer.EnsureCapacity(length);
            using (var stream = new MemoryStream(buffer.Data))
            {
                stream.WriteUInt32(item.ChannelId);
                stream.WriteInt64(item.Interval);
                stream.WriteInt32(deltas.Count);
                foreach (var delta in deltas)
                {
                    stream.WriteInt64(delta.StartTimestamp);
                    stream.WriteInt32(delta.SampleCount);
                }
            }

            // buffer.Data can be longer than the record, so readers must use Length and not the
            // array size.
            buffer.Length = length;
        }
    }
}
