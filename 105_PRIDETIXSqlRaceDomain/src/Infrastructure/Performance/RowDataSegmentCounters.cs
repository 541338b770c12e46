/*
 * Creates one counter under the given context, sets it to zero straight away, and marks the
 * instance initialized only after that.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class RowDataSegmentCounters : CountersBase
    {
        public RowDataSegmentCounters(string context)
            : base(context)
        {
            RowDataSegmentAllocated = CreateMetricsCounter("%RDSA%", context);
            RowDataSegmentAllocated.SetValue(0);
            IsInitialized = true;
        }

        public IMetricsCounter2 RowDataSegmentAllocated { get; private set; }
    }
}
