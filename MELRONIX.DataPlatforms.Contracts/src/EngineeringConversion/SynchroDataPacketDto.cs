using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Unevenly spaced samples of one column: each gap comes from Intervals.
    /// </summary>
    public class SynchroDataPacketDto : PacketDto
    {
        public SynchroDataPacketDto(string dataSource, string sessionKey, IReadOnlyList<string> parameterIdentifiers,
            ulong startTime, IReadOnlyList<uint> intervals, SampleColumnDto sampleColumn) : base(dataSource, sessionKey)
        {
            ParameterIdentifiers = parameterIdentifiers;
            StartTime = startTime;
            Intervals = intervals;
            SampleColumn = sampleColumn;
        }

        public IReadOnlyList<string> ParameterIdentifiers { get; }
        public ulong StartTime { get; }
        /// <summary>
        /// Each interval is one gap between successive samples. A sample's time is StartTime plus
        /// the sum of the gaps before it.
        /// </summary>
        public IReadOnlyList<uint> Intervals { get; }
        public SampleColumnDto SampleColumn { get; }
    }
}
