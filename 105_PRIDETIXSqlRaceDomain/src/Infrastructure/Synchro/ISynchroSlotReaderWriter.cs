/*
 * Declares a part that holds SynchroDataBurst items. HasSpaceForBurst checks for room alongside
 * AddData, and the part also offers range reads and lower or higher neighbour-timestamp lookups.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal interface ISynchroSlotReaderWriter : IPartBase
    {
        void AddData(SynchroDataBurst data);

        IEnumerable<SynchroDataBurst> GetData(TimeRange timeRange);

        long GetNextLowerTimestamp(long timestamp);
        long GetNextHigherTimestamp(long timestamp);

        bool HasSpaceForBurst(SynchroDataBurst burst);
    }
}
