using SELNEVO.FFC;
using Xunit;

namespace ZenteRix.Tests.P103
{
    public class FastConfigBloomFilterTests
    {
        [Fact]
        public void Serialized_filter_answers_absent_for_a_missing_name()
        {
            var written = new FastConfigBloomFilter(3).AddRange(new[] { "vCar:Chassis", "nEngine:Engine", "gLat:Chassis" });
            var filter = FastConfigBloomFilter.FromSerialized(written.ToSerialized());

            Assert.True(filter.Contains("nEngine:Engine"));
            Assert.False(filter.Contains("nGear:Chassis"));
        }
    }
}
