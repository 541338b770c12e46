using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories;
using Xunit;

namespace ZenteRix.Tests.P101
{
    /// <summary>
    /// Each of an event's three values gets a conversion: its own text conversion where the stream
    /// sent one, else a 1:1 conversion named after the event and the value.
    /// </summary>
    public class ConversionFactoryTests
    {
        [Fact]
        public void AnEventWithOneTextConversionGetsOneToOneConversionsForItsOtherValues()
        {
            var definition = new EventDefinition("7", "Gear", 7, "Chassis", "gear change", EventPriority.Warning, new List<string>(),
                new[] { DataType.Float, DataType.Float, DataType.Float }, new[] { "%5.2f", "%5.2f", "%5.2f" }, new[] { "", "", "" },
                new[] { new TextConversionDefinition("GearText", new[] { 1.0 }, new[] { "first" }, "") });

            var conversions = new ConversionFactory().CreateEventConversionBases(definition);

            Assert.Equal(new[] { "GearText", "Gear_1_1_TO_1_CONV", "Gear_2_1_TO_1_CONV" }, conversions.Select(x => x.Name));
        }
    }
}
