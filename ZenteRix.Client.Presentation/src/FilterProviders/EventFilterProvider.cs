using System.Collections.Generic;
using ZenteRix.Api.Presentation.FilterProviders;

namespace ZenteRix.Client.Presentation.FilterProviders
{
    /// <summary>
    /// <see cref="IEventFilterProvider"/>: the event groups and event ids that the displays leave out; masking a group
    /// leaves out all of its events, unmasking it shows them all again.
    /// </summary>
    public sealed class EventFilterProvider : GroupedFiltersProvider, IEventFilterProvider
    {
        public void MaskGroups(string filterId, ISet<string> groups)
        {
            ChangeFiltersInUse(filterId, filters =>
            {
                foreach (var group in groups)
                {
                    filters[group] = new HashSet<string>();
                }
            });
        }

        public void UnmaskGroups(string filterId, ISet<string> groups)
        {
            ChangeFiltersInUse(filterId, filters =>
            {
                foreach (var group in groups)
                {
                    filters.Remove(group);
                }
            });
        }
    }
}
