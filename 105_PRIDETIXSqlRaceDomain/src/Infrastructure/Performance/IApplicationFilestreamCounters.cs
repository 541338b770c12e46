/*
 * Holds settable metrics counters for the elapsed time of file stream writes and reads.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IApplicationFilestreamCounters
    {
        IMetricsCounter2 FilestreamWriteElapsedTime { get; set; }

        IMetricsCounter2 FilestreamReadElapsedTime { get; set; }
    }
}
