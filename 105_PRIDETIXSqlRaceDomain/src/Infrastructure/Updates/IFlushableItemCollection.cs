/*
 * Declares an enumerable collection of IFlushable items that reports Count and TotalCount. It
 * accepts items that were already flushed, marks its contents flushed, and filters by time range.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal interface IFlushableItemCollection<T> : IEnumerable<T> where T : IFlushable 
    {
        int Count { get; }
        int TotalCount { get; }
        bool Add(T item);

        void AppendFlushedUpdates(IEnumerable<T> items);

        void MarkAsFlushed();

        IEnumerable<T> GetInTimeRange(TimeRange timeRange);
    }
}
