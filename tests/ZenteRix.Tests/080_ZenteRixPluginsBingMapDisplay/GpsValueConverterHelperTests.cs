using Xunit;
using ZenteRix.Plugins.BingMapDisplay.Helpers;

namespace ZenteRix.Tests.P080
{
    public class GpsValueConverterHelperTests
    {
        [Fact]
        public void F1MSData_DegreesAndDecimalMinutesBecomeDecimalDegrees()
        {
            // 51 degrees 32.0744 minutes north, 0 degrees 32.8771 minutes west, as DDmm.mmmm scaled by 10^5.
            var location = GpsValueConverterHelper.ConvertF1MSData(513207440, -3287710);

            // Decimal degrees are degrees plus minutes / 60: 51 + 32.0744 / 60 = 51.534573.
            Assert.Equal(51 + 32.0744 / 60, location.Latitude, 9);
            // The sign applies to the whole value: -3287710 gives -(32.8771 / 60) = -0.547952.
            Assert.Equal(-(32.8771 / 60), location.Longitude, 9);
        }
    }
}
