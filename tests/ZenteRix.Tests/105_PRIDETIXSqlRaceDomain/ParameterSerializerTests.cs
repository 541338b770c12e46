using System.Collections.Generic;
using System.Globalization;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Serialization;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class ParameterSerializerTests
    {
        // The session XML writes limits as "400.5" whatever the culture; a German-culture reader
        // must read them back as 400.5, not 4005.
        [Fact]
        public void ParameterLimitsReadBackUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var parameter = new Parameter("vCar:Chassis", "vCar", "car speed", 400.5, -0.5, 350.25, 0.75, 1.5, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis");
                var read = new ParameterSerializer().Deserialize(new ParameterSerializer().Serialize(parameter));
                Assert.Equal(new[] { 400.5, -0.5, 350.25, 0.75, 1.5 },
                    new[] { read.MaximumValue, read.MinimumValue, read.WarningMaximumValue, read.WarningMinimumValue, read.OffsetValue });

                var virtualParameter = new VirtualParameter("vTwice:Chassis", "vTwice", "twice", 1000.5, -0.5, 900.25, 0.75, 1.5,
                    "speedConversion", 0xFFFF, 0, "$vCar * 2", LanguageType.Sfdl, "Chassis");
                var readVirtual = new VirtualParameterSerializer().Deserialize(new VirtualParameterSerializer().Serialize(virtualParameter));
                Assert.Equal(new[] { 1000.5, -0.5, 900.25, 0.75, 1.5 },
                    new[] { readVirtual.MaximumValue, readVirtual.MinimumValue, readVirtual.WarningMaximumValue, readVirtual.WarningMinimumValue, readVirtual.OffsetValue });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
