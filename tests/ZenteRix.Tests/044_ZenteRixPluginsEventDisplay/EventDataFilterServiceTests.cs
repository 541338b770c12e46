using System.Collections.Generic;
using Xunit;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.EventDisplay.Models;
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Tests.P044
{
    public class EventDataFilterServiceTests
    {
        /// <summary>
        /// Only the group, the event id and the priority differ between rows. The font and flag
        /// arguments are the same for every row.
        /// </summary>
        private static EventDataItemViewModel Row(string group, string id, EventPriority priority) =>
            new EventDataItemViewModel(new EventDataViewModel { GroupName = group, EventId = id, Priority = priority }, "Arial", 10, false, false, false);

        private static readonly EventDataItemViewModel EngineHigh = Row("Engine", "1", EventPriority.High);
        private static readonly EventDataItemViewModel EngineLow = Row("Engine", "2", EventPriority.Low);
        private static readonly EventDataItemViewModel GearboxHigh7 = Row("Gearbox", "7", EventPriority.High);
        private static readonly EventDataItemViewModel GearboxMedium8 = Row("Gearbox", "8", EventPriority.Medium);

        /// <summary>
        /// Returns the flags in the order EngineHigh, EngineLow, GearboxHigh7, GearboxMedium8, and
        /// every expected array is read in that order.
        /// </summary>
        private static bool[] Visible(EventDataFilterService filter) => new[]
        {
            filter.ApplyFilter(EngineHigh), filter.ApplyFilter(EngineLow), filter.ApplyFilter(GearboxHigh7), filter.ApplyFilter(GearboxMedium8)
        };

        [Fact]
        public void Events_are_hidden_by_excluded_priority_and_by_excluded_group_or_event_id()
        {
            var filter = new EventDataFilterService();
            Assert.Equal(new[] { true, true, true, true }, Visible(filter));

            // Excluded priorities form a flag set: Low | Medium hides EngineLow and
            // GearboxMedium8.
            filter.UpdateFilter(new Dictionary<string, ISet<string>>(), EventPriority.Low | EventPriority.Medium, false);
            Assert.Equal(new[] { true, false, true, false }, Visible(filter));

            // A group with no ids hides all its events; a group with ids hides only those.
            var exclusions = new Dictionary<string, ISet<string>>
            {
                ["Engine"] = new HashSet<string>(),
                ["Gearbox"] = new HashSet<string> { "7" }
            };
            // With Default, the Medium row stays visible, so only the group and id exclusions take
            // effect here.
            filter.UpdateFilter(exclusions, EventPriority.Default, false);
            Assert.Equal(new[] { false, false, false, true }, Visible(filter));
        }

        [Fact]
        public void The_inverted_filter_shows_only_the_excluded_events()
        {
            var filter = new EventDataFilterService();
            // Inverted, a row shows when it matches any exclusion: EngineLow by its Low priority,
            // GearboxHigh7 by its group and id.
            filter.UpdateFilter(new Dictionary<string, ISet<string>> { ["Gearbox"] = new HashSet<string> { "7" } }, EventPriority.Low, true);

            Assert.Equal(new[] { false, true, true, false }, Visible(filter));
        }
    }
}
