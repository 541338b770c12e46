using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Evenly spaced samples: sample n of each column sits at StartTime + n * Interval.
    /// </summary>
    public class PeriodicDataPacketDto : PacketDto
    {
        public PeriodicDataPacketDto(string dataSource, string sessionKey, IReadOnlyList<string> parameterIdentifiers,
            ulong startTime, uint interval, SampleColumnDto[] columns) : base(dataSource, sessionKey)
        {
            ParameterIdentifiers = parameterIdentifiers;
            StartTime = startTime;
            // With StartTime 1000 and Interval 10, sample 3 of each column is at 1030.
            Interval = interval;
            // The array given is kept, not copied.
            Columns = columns;
        }

        public IReadOnlyList<string> ParameterIdentifiers { get; }
        public ulong StartTime { get; }
        public uint Interval { get; }
        public SampleColumnDto[] Columns { get; }
    }
}
