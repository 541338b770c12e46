/*
 * Declares storage for SynchroDataBurst items, with adding, reading by time range, widening a
 * range to the enclosing timestamps, and a sample count.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal interface ISynchroDataStore
    {
        void AddData(SynchroDataBurst data);
        IList<SynchroDataBurst> GetData(TimeRange timeRange);
        TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp);
        long GetSampleCount();
    }
}
