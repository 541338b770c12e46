using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Enumerators;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class ChannelComparerTests
    {
        [Fact]
        public void PeriodicAndSubSampledChannelsSortTheSameWhateverTheirInputOrder()
        {
            IChannel periodic = new Channel(1, "vCar", 10_000_000L, DataType.Signed16Bit, ChannelDataSourceType.Periodic);
            IChannel subSampled = new Channel(2, "vCarSlow", 100_000_000L, DataType.Signed16Bit, ChannelDataSourceType.SubSampledPeriodic);

            var first = new List<IChannel> { periodic, subSampled };
            var second = new List<IChannel> { subSampled, periodic };
            first.Sort(new ChannelComparer());
            second.Sort(new ChannelComparer());

            Assert.Equal(new[] { periodic, subSampled }, first);
            Assert.Equal(new[] { periodic, subSampled }, second);
        }
    }
}
