using System.Linq;
using Xunit;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Plugins.GroupedBrowser.Services;

namespace ZenteRix.Tests.P038
{
    public class BrowserGroupItemFilterServiceTests
    {
        private static readonly IBrowserGroupItem[] Items =
        {
            new BrowserGroupItem("1", "vCarThrottle", "engine rpm demand"),
            new BrowserGroupItem("2", "nEngineRpm", "crank speed"),
            new BrowserGroupItem("3", "Gear", "selected gear"),
            new BrowserGroupItem("4", "nEngRpm", "short name"),
        };

        [Fact]
        public void WildcardSearchRanksNameMatchesByLengthBeforeDescriptionMatches()
        {
            var found = new BrowserGrouptemFilterService().Search(Items, "ENG*rpm");

            Assert.Equal(new[] { "nEngRpm", "nEngineRpm", "vCarThrottle" }, found.Select(x => x.Name));
        }

        [Fact]
        public void MaximumResultStopsAfterTheFirstWholeNameLengthGroup()
        {
            var found = new BrowserGrouptemFilterService().Search(Items, "rpm", 1);

            Assert.Equal(new[] { "nEngRpm" }, found.Select(x => x.Name));
        }
    }
}
