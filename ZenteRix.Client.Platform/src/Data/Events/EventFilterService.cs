using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;

namespace ZenteRix.Client.Platform.Data.Events
{
    /// <summary>
    /// <see cref="IEventFilterService"/> over the <see cref="IEventDataProvider"/>: one a display, holding that display's
    /// filters and priority mask. A session's processed or updated events announce its filtered
    /// events as available.
    /// </summary>
    public sealed class EventFilterService : IEventFilterService, IDisposable
    {
        private readonly IEventDataProvider eventDataProvider;
        private readonly object sync = new object();
        /// <summary>
        /// Always replaced whole and never changed in place, so a reference taken under the lock
        /// stays consistent.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters = new Dictionary<string, ISet<string>>();
        /// <summary>
        /// Every priority passes until UpdateFilter sets a mask.
        /// </summary>
        private EventPriority priorityMask = EventPriority.All;
        private bool includeMasked;

        public EventFilterService(IEventDataProvider eventDataProvider)
        {
            this.eventDataProvider = eventDataProvider;
            eventDataProvider.SessionEventDataProcessed += OnSessionEventData;
            eventDataProvider.SessionEventDataUpdated += OnSessionEventData;
        }

        public event EventHandler<FilteredEventsAvailableEventArgs> FilteredEventsAvailable;

        public void UpdateFilter(IReadOnlyDictionary<string, ISet<string>> groupIdsToFilters, EventPriority priorityMask, bool includeMasked = false)
        {
            lock (sync)
            {
                // Null means no group filters.
                this.groupIdsToFilters = groupIdsToFilters ?? new Dictionary<string, ISet<string>>();
                this.priorityMask = priorityMask;
                this.includeMasked = includeMasked;
            }
        }

        public IReadOnlyList<SessionEventItem> GetFilteredEventsForCompositeSession(CompositeSessionKey compositeSessionKey, long startTime, long endTime)
        {
            IReadOnlyDictionary<string, ISet<string>> filters;
            EventPriority mask;
            bool withMasked;
            // Takes all three settings together, so one query never mixes old and new settings.
            lock (sync)
            {
                filters = groupIdsToFilters;
                mask = priorityMask;
                withMasked = includeMasked;
            }

            return eventDataProvider.GetSortedEventDataForCompositeSession(compositeSessionKey)
                .Where(e => e.TimeStamp >= startTime && e.TimeStamp <= endTime)
                .Where(e => (mask & e.Priority) != 0)
                .Where(e => withMasked || !IsFilteredOut(filters, e))
                .ToList();
        }

        public void Dispose()
        {
            eventDataProvider.SessionEventDataProcessed -= OnSessionEventData;
            eventDataProvider.SessionEventDataUpdated -= OnSessionEventData;
        }

        private static bool IsFilteredOut(IReadOnlyDictionary<string, ISet<string>> filters, SessionEventItem item)
        {
            // A group's set lists the ids to hide. An event with no group, or whose group has no
            // set, is kept.
            return item.DisplayGroup != null && filters.TryGetValue(item.DisplayGroup, out var ids) && ids != null && ids.Contains(item.DisplayId);
        }

        private void OnSessionEventData(object sender, SessionEventDataArgs e)
        {
            // Announces the whole composite session rather than the item, so displays query again.
            // A null controller is skipped.
            if (e.compositeSessionController != null)
            {
                FilteredEventsAvailable?.Invoke(this, new FilteredEventsAvailableEventArgs(e.compositeSessionController.Key));
            }
        }
    }
}
