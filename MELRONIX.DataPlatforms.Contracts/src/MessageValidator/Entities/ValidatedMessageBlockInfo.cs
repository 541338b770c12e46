using System;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;

namespace MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities
{
    /// <summary>
    /// The type and payload of a quad whose length and checksum are right.
    /// </summary>
    public class ValidatedMessageBlockInfo : IValidatedMessageBlockInfo
    {
        public ValidatedMessageBlockInfo(string dataSource, string sessionKey, DateTimeOffset timestampEpoch,
            MessageBlockType type, byte[] payload)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            TimestampEpoch = timestampEpoch;
            Type = type;
            Payload = payload;
        }

        public string DataSource { get; }

        public string SessionKey { get; }

        public DateTimeOffset TimestampEpoch { get; }

        public MessageBlockType Type { get; }

        /// <summary>
        /// The conversion handler reads this payload little-endian, in a layout chosen by Type. A
        /// payload shorter than that layout makes the read throw, and the block is dropped.
        /// </summary>
        public byte[] Payload { get; }
    }
}
