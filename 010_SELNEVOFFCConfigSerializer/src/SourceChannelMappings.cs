/*
 * Plain data holders with no logic. SourceChannelDesc describes one source channel: its byte
 * orders, data type, controller, address, ids, high byte and interval. SourceChannelMappings
 * gathers two such lists together with the highest logged channel id. Both lists start empty; the
 * list references cannot be replaced, but their contents can change.
 */
using System.Collections.Generic;
using SELNEVO.Configuration;

namespace SELNEVO.FFC.ConfigSerializer
{
    public class SourceChannelDesc
    {
        public uint ChannelId { get; set; }
        public ByteOrder ByteOrder { get; set; }
        public ByteOrder UnitByteOrder { get; set; }
        public SourceDataType DataType { get; set; }
        public uint SourceChannelControllerId { get; set; }
        public uint SourceChannelAddress { get; set; }
        public uint SourceChannelId { get; set; }
        public uint HighByte { get; set; }
        public ulong Interval { get; set; }
        /// <summary>
        /// The members take implicit values in declaration order, so Unknown is 7 and QWord, SQWord
        /// and Float64 are 8 to 10. Reordering the members would change any value stored as a
        /// number.
        /// </summary>
        public enum SourceDataType
        {
            UByte,
            SByte,
            UWord,
            SWord,
            ULong,
            SLong,
            Float,
            Unknown,
            QWord,
            SQWord,
            Float64
        }
    }

    public class SourceChannelMappings
    {
        public uint HighestLoggedChannelId { get; set; }
        public IList<SourceChannelDesc> LoggedChannels { get; } = new List<SourceChannelDesc>();
        public IList<SourceChannelDesc> RowChannels { get; } = new List<SourceChannelDesc>();
    }
}
