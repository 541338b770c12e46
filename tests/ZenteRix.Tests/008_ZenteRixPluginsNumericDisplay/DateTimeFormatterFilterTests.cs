using Xunit;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Models;

namespace ZenteRix.Tests.P008
{
    public class DateTimeFormatterFilterTests
    {
        // The display shows a date-coded parameter (units "ddmmyy.hhmm") as a date and time without units; any other
        // parameter keeps its value and units.
        [Fact]
        public void DateCodedValueIsShownAsDateWithoutUnits()
        {
            var filter = new DateTimeFormatterFilter("ddmmyy.hhmm");
            var dateCoded = new StructHelper.ParameterDisplayItem { Identifier = "vDate", DisplayUnits = "ddmmyy.hhmm" };
            var speed = new StructHelper.ParameterDisplayItem { Identifier = "vCar", DisplayUnits = "km/h" };

            Assert.Equal("01/03/24 09:15", filter.ValueFor(dateCoded, "10324.0915"));
            Assert.Equal(string.Empty, filter.UnitsFor(dateCoded));
            Assert.Equal("10324.0915", filter.ValueFor(speed, "10324.0915"));
            Assert.Equal("km/h", filter.UnitsFor(speed));

            // A value that is no date (month 13) stays as it is.
            Assert.Equal("11324.0915", filter.ValueFor(dateCoded, "11324.0915"));
        }
    }
}
