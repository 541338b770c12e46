using System.Collections.Generic;
using System.Globalization;
using System.IO;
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

        // The V0 binary layout writes maximum before minimum; reading it back keeps each limit in
        // its own slot.
        [Fact]
        public void V0VirtualParameterLimitsReadBackInTheirOwnSlots()
        {
            var serializer = new VirtualParameterSerializerV0();
            var stream = new MemoryStream();
            serializer.Serialize(Twice(), stream);
            stream.Position = 0;

            Assert.Equal(TwiceLimits, Limits(serializer.Deserialize(stream)));
        }

        // The layout of V2-tagged messages (written by VirtualParameterSerializerV1) keeps the
        // limits in their own slots too.
        [Fact]
        public void V2TaggedVirtualParameterLimitsReadBackInTheirOwnSlots()
        {
            var serializer = new VirtualParameterSerializerV1();
            var stream = new MemoryStream();
            serializer.Serialize(Twice(), stream);
            stream.Position = 0;

            Assert.Equal(TwiceLimits, Limits(serializer.Deserialize(stream)));
        }

        private static readonly double[] TwiceLimits = { 1000.5, -0.5, 900.25, 0.75, 1.5 };

        private static VirtualParameter Twice()
        {
            return new VirtualParameter("vTwice:Chassis", "vTwice", "twice", 1000.5, -0.5, 900.25, 0.75, 1.5,
                "speedConversion", 0xFFFF, 0, "$vCar * 2", LanguageType.Sfdl, "Chassis");
        }

        private static double[] Limits(VirtualParameter read)
        {
            return new[] { read.MaximumValue, read.MinimumValue, read.WarningMaximumValue, read.WarningMinimumValue, read.OffsetValue };
        }
    }
}
