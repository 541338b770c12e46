using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// A display's view of the sessions' events: the events of a composite session in a time range, less
    /// those its grouped filters take out (event ids by group) and those whose priority is outside its mask.
    /// </summary>
    public interface IEventFilterService
    {
        /// <summary>
        /// Raised when the filtered events of a composite session may have changed.
        /// </summary>
        event EventHandler<FilteredEventsAvailableEventArgs> FilteredEventsAvailable;

        /// <summary>
        /// Sets the filters (ids taken out, by group) and the priority mask; with includeMasked the filters are
        /// not applied, so the events they take out are returned too.
        /// </summary>
        void UpdateFilter(IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters, EventPriority priorityMask, bool includeMasked = false);

        IReadOnlyList<SessionEventItem> GetFilteredEventsForCompositeSession(CompositeSessionKey compositeSessionKey, long startTime, long endTime);
    }
}
