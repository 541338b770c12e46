using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.FilterDisplay.Common.ViewModel;
using Xunit;

namespace ZenteRix.Tests.P091
{
    /// <summary>
    /// A filter item made by the factory follows the display's filter set: it is hidden while its id
    /// is in the set, shown when the group has no set, and reports each real change once.
    /// </summary>
    public class FilterItemTests
    {
        [Fact]
        public void AnItemFollowsTheFilterSetAndReportsOnlyChanges()
        {
            var session = new CompositeSessionIdentifier(Guid.NewGuid());
            var item = new FilterItemViewModelFactory().Create("Gear change", "0x0101", EventPriority.High, true, session);
            var changes = new List<bool>();
            item.IsNotFilteredChanged += (sender, args) => changes.Add(args.IsNotFiltered);

            item.SyncToFilter(new HashSet<string> { "0x0101" });
            item.SyncToFilter(new HashSet<string> { "0x0101", "0x0202" });
            item.SyncToFilter(null);

            Assert.Equal(new[] { false, true }, changes);
            Assert.True(item.IsNotFiltered);
        }
    }
}
