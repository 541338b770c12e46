/*
 * Creates two counters for one session's scalar data cache under that session's identifier, each
 * with the numeric argument 1000, in the same way as the row data cache counters, then marks the
 * instance initialized.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class ScalarDataCacheCounters : CountersBase
    {
        public ScalarDataCacheCounters(string sessionIdentifier)
            : base(sessionIdentifier)
        {
            ScalarDataSegmentUpdatesFlushed = CreateMetricsCounter("%SDSUF%", sessionIdentifier, 1000);
            ScalarDataDefinitionsAdded = CreateMetricsCounter("%SDDA%", sessionIdentifier, 1000);
            IsInitialized = true;
        }

        public IMetricsCounter2 ScalarDataSegmentUpdatesFlushed { get; private set; }
        public IMetricsCounter2 ScalarDataDefinitionsAdded { get; private set; }
    }
}
