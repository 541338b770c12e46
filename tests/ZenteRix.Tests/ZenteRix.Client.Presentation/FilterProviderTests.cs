using System.Collections.Generic;
using Xunit;
using ZenteRix.Client.Presentation.FilterProviders;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class FilterProviderTests
    {
        /// <summary>
        /// One group mapped to its ids. Duplicate ids collapse in the set.
        /// </summary>
        private static Dictionary<string, ISet<string>> Ids(string group, params string[] ids)
        {
            return new Dictionary<string, ISet<string>> { [group] = new HashSet<string>(ids) };
        }

        /// <summary>
        /// Masking from a display that follows the global filters changes them for every display (announced under the
        /// empty id); unmasking the last masked id of a group shows the group again instead of masking all of it.
        /// </summary>
        [Fact]
        public void MaskingFromASyncedDisplayChangesTheGlobalFiltersAndUnmaskingTheLastIdDropsTheGroup()
        {
            var provider = new ErrorFilterProvider();
            var announced = new List<string>();
            provider.NewFiltersAvailable += (_, e) => announced.Add(e.FilterId);
            provider.RegisterGroupedFiltersId("display1");
            provider.RegisterGroupedFiltersId("display2");
            // Only display1 follows the global filters. display2 keeps its own, so it must stay
            // empty after display1 masks.
            provider.SetGroupedFiltersSyncedToGlobal("display1", true);

            provider.MaskIds("display1", Ids("Engine", "E1", "E2"));

            Assert.True(provider.GetGroupedFiltersToUseFor("display1").GroupIdsToFilters["Engine"].SetEquals(new[] { "E1", "E2" }));
            Assert.Empty(provider.GetGroupedFiltersToUseFor("display2").GroupIdsToFilters);
            Assert.True(provider.TryGetGroupedFiltersConfigurationFor("", out var global));
            // The global configuration cannot itself be synced to global.
            Assert.False(global.CanBeSyncedToGlobal);
            // Order matters: display1's own filters are announced first, then the global ones
            // under the empty id.
            Assert.Equal(new[] { "display1", "" }, announced);

            provider.UnmaskIds("display1", Ids("Engine", "E1", "E2"));
            Assert.Empty(provider.GetGroupedFiltersToUseFor("display1").GroupIdsToFilters);
        }

        [Fact]
        public void MaskedEventGroupLeavesOutAllItsEventsUntilUnmasked()
        {
            var provider = new EventFilterProvider();
            provider.RegisterGroupedFiltersId("display1");
            provider.MaskIds("display1", Ids("Gearbox", "G1"));

            // Masking the whole group leaves its set empty, and an empty set masks every event of
            // the group. Ids masked afterwards are not added to it.
            provider.MaskGroups("display1", new HashSet<string> { "Gearbox" });
            provider.MaskIds("display1", Ids("Gearbox", "G2"));
            Assert.Empty(provider.GetGroupedFiltersToUseFor("display1").GroupIdsToFilters["Gearbox"]);

            // Unmasking the group removes its entry rather than leaving an empty set, which would
            // still mask everything.
            provider.UnmaskGroups("display1", new HashSet<string> { "Gearbox" });
            Assert.False(provider.GetGroupedFiltersToUseFor("display1").GroupIdsToFilters.ContainsKey("Gearbox"));
        }
    }
}
