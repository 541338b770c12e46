using System;
using Xunit;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;

namespace ZenteRix.Tests.P094
{
    /// <summary>
    /// The alarm info store keeps one info for each alarm definition: a second info for a definition already
    /// stored is refused and leaves the store as it was.
    /// </summary>
    public class AlarmInfoStoreTests
    {
        [Fact]
        public void ASecondInfoForAStoredDefinitionLeavesTheStoreAsItWas()
        {
            var store = new AlarmInfoStore();
            var definition = new AlarmDefinition { Name = "Hot" };
            var first = new AlarmInfo(definition);
            store.Add(first);

            Assert.Throws<ArgumentException>(() => store.Add(new AlarmInfo(definition)));

            Assert.Equal(new[] { first }, store.Elements);
            Assert.True(store.TryGetByAlarmDefinition(definition, out var stored));
            Assert.Same(first, stored);
        }
    }
}
