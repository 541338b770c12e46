using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using SELNEVO.Configuration;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class MountedSessionConfigurationTests
    {
        private sealed class Mount : MountedSession
        {
            public Mount() : base("m", DateTimeOffset.UnixEpoch, 0, "test", null)
            {
                var config = SELNEVO.Configuration.Configuration.CreateWithAll(Array.Empty<Application>(),
                    channels: new[] { SELNEVO.Configuration.Channel.Create(5, "c", 1000, DataType.Unsigned8Bit, ChannelDataSource.Periodic, false, false) });
                AddConfiguration(MountedConfiguration.FromConfiguration("cfg", "t", null, config));
                BindConfiguration(new[] { new KeyValuePair<string, uint>("cfg", 0x100u) });
            }

            public override MountedSessionCapabilities Capabilities => default;
            public override TimeRange? GetDataTimeRange(uint channelId) => null;
            public override IEnumerable<IMountedEventsPage> ReadPagedEvents(ReadDirection pagingDirection, long? startTime, long? endTime) => Array.Empty<IMountedEventsPage>();
            public override IEnumerable<IMountedDataPage> ReadPagedData(uint channelId, ReadDirection pagingDirection, long? startTime, long? endTime) => Array.Empty<IMountedDataPage>();
        }

        [Fact]
        public void Configuration_FindsChannelsAtTheirBoundOffset()
        {
            var configuration = new Mount().Configuration;

            Assert.Equal("c", configuration.FindChannelById(0x105).Name);
            Assert.Null(configuration.FindChannelById(5));
        }
    }
}
