using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// One value of each parameter at one timestamp.
    /// </summary>
    public class RowDataPacketDto : PacketDto
    {
        public RowDataPacketDto(string dataSource, string sessionKey, IReadOnlyList<string> parameterIdentifiers,
            ulong timestamp, SampleRowDto row) : base(dataSource, sessionKey)
        {
            ParameterIdentifiers = parameterIdentifiers;
            Timestamp = timestamp;
            Row = row;
        }

        public IReadOnlyList<string> ParameterIdentifiers { get; }
        /// <summary>
        /// When the batch conversion handler builds the packet, Timestamp is in nanoseconds since
        /// the Unix epoch.
        /// </summary>
        public ulong Timestamp { get; }
        public SampleRowDto Row { get; }
    }
}
