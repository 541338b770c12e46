/*
 * Decides whether an event row passes the event display filter. UpdateFilter stores a priority
 * exclusion, a map of group names to excluded event ids, and an invert flag, and ApplyFilter reads
 * that state for each row. IsEventIncluded checks priority first, then the group map, and
 * ApplyFilter flips its answer when the filter is inverted.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Plugins.EventDisplay.Models
{
    public class EventDataFilterService
    {
        private IReadOnlyDictionary<string, ISet<string>> eventDefinitionsToExclude;
        private EventPriority eventPriorityToExclude = EventPriority.Default;
        private bool invertFilter;

        public void UpdateFilter(IReadOnlyDictionary<string, ISet<string>> exclusionList,
                                 EventPriority excludedPriorities,
                                 bool useInvertedFilter)
        {
            eventDefinitionsToExclude = exclusionList;
            eventPriorityToExclude = excludedPriorities;
            invertFilter = useInvertedFilter;
        }

        public bool ApplyFilter(IEventDataItemViewModel eventDataItem)
        {
            EventDataViewModel data = eventDataItem.EventData;
            // With the invert flag set, only rows that would otherwise be excluded pass, including
            // rows excluded by priority alone.
            if (invertFilter
                ? !IsEventIncluded(data)
                : IsEventIncluded(data))
            {
                return true;
            }

            return false;
        }

        private bool IsEventIncluded(EventDataViewModel eventData)
        {
            // EventPriority.Default means no priority exclusion. Any other value drops the event
            // when its HasBitFlag test against the event's priority succeeds, before the group map
            // is checked.
            if (eventPriorityToExclude != EventPriority.Default
                && (eventPriorityToExclude.HasBitFlag(eventData.Priority)))
            {
                return false;
            }

            if (eventDefinitionsToExclude == null)
            {
                return true;
            }

            // Groups missing from the map are never excluded.
            if (!eventDefinitionsToExclude.TryGetValue(eventData.GroupName, out ISet<string> exclusionSet))
            {
                return true;
            }

            //If there are no events specified and the group is excluded return false for all
            if (!exclusionSet.Any())
            {
                return false;
            }

            // For example, with group "A" mapped to {"E1"}, event "E1" in group "A" is hidden
            // while "E2" in group "A" is shown.
            return !exclusionSet.Contains(eventData.EventId);
        }
    }
}
