using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    public static class EventDataProviderExtensions
    {
        /// <summary>
        /// The composite session's events from start to end (ns, both included), in time order.
        /// </summary>
        public static IEnumerable<SessionEventItem> GetSortedEventDataForCompositeSession(this IEventDataProvider eventDataProvider,
            CompositeSessionKey compositeSessionKey, long startTime, long endTime)
        {
            return eventDataProvider.GetSortedEventDataForCompositeSession(compositeSessionKey)
                .Where(item => item.TimeStamp >= startTime && item.TimeStamp <= endTime);
        }
    }
}
