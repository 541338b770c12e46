/*
 * Declares a source with an epoch that yields data pages for one channel in a direction,
 * optionally bounded by start and end times.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedDataPageSource
    {        
        long Epoch { get; }
        IEnumerable<IMountedDataPage> ReadPagedData(uint channelId, ReadDirection pagingDirection, long? startTime, long? endTime);
    }


}
