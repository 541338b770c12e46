using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// The stored data blocks of one channel, as they are exported and imported.
    /// Stream layout: channel id (4 bytes), block count (4 bytes), then each block.
    /// </summary>
    internal class ChannelDataContainer
    {
        public uint ChannelId { get; set; }

        public List<ChannelDataBlock> Blocks { get; } = new List<ChannelDataBlock>();

        public void SerializeToStream(Stream stream)
        {
            stream.WriteUInt32(ChannelId);
            stream.WriteInt32(Blocks.Count);
            foreach (var block in Blocks)
            {
                block.SerializeToStream(stream);
            }
        }

        public static ChannelDataContainer DeserializeFromStream(Stream stream)
        {
            var container = new ChannelDataContainer { ChannelId = stream.ReadUInt32() };
            var count = stream.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                container.Blocks.Add(ChannelDataBlock.DeserializeFromStream(stream));
            }

            return container;
        }
    }
}
