/*
 * Creates two counters for one session's row data cache under that session's identifier, each with
 * the numeric argument 1000, and marks the instance initialized only after both exist.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class RowDataCacheCounters : CountersBase
    {
        public RowDataCacheCounters(string sessionIdentifier)
            : base(sessionIdentifier)
        {
            RowDataSegmentUpdatesFlushed = CreateMetricsCounter("%RDSUF%", sessionIdentifier, 1000);
            RowDataDefinitionsAdded = CreateMetricsCounter("%RDDA%", sessionIdentifier, 1000);
            IsInitialized = true;
        }

        public IMetricsCounter2 RowDataSegmentUpdatesFlushed { get; private set; }
        public IMetricsCounter2 RowDataDefinitionsAdded { get; private set; }
    }
}
