using System;

namespace MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities
{
    /// <summary>
    /// One quad as logged, its words already in little-endian order: word 0 the block type, word 1
    /// the payload length in bytes, the payload from byte 4 (at most 136 bytes), and in the last
    /// word the 16-bit sum of all the words before it.
    /// </summary>
    public class MessageBlockInfo : IMessageBlockInfo
    {
        public const int QuadLength = 142;
        public const int HeaderLength = 4;
        public const int MaxPayloadLength = QuadLength - HeaderLength - sizeof(ushort);

        public MessageBlockInfo(string dataSource, string sessionKey, DateTimeOffset timestampEpoch, ulong packageId, byte[] quad)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            TimestampEpoch = timestampEpoch;
            PackageId = packageId;
            Quad = quad;
        }

        public string DataSource { get; }

        public string SessionKey { get; }

        public DateTimeOffset TimestampEpoch { get; }

        /// <summary>
        /// Sequence number of the logged frame the quad came from.
        /// </summary>
        public ulong PackageId { get; }

        public byte[] Quad { get; }

        public MessageBlockType Type => (MessageBlockType)BitConverter.ToUInt16(Quad, 0);

        public int PayloadLength => BitConverter.ToUInt16(Quad, 2);

        public ushort Checksum => BitConverter.ToUInt16(Quad, QuadLength - sizeof(ushort));
    }
}
