using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SELNEVO.Configuration;
using SELNEVO.Configuration.Builder;
using SELNEVO.Configuration.Json;
using Xunit;

namespace ZenteRix.Tests.P068
{
    /// <summary>
    /// Round-trips a builder-made configuration through ConfigurationJsonConverter and checks that
    /// a dangling conversion reference is refused.
    /// </summary>
    public class ConfigurationJsonConverterTests
    {
        private static Configuration BuildConfiguration()
        {
            var app = new ApplicationBuilder("Chassis");
            // The second of the six coefficients is C2, which the round-trip test reads back as
            // 2.0.
            app.Conversions.Add(new RationalConversionBuilder("Ratio:Chassis", "km/h", "%5.2f", 0, 2, 0, 0, 0, 1));
            app.Channels.Add(new ChannelBuilder(7, 1000000, DataType.Signed16Bit, ChannelDataSource.Periodic));
            var speed = new ParameterBuilder("vCar:Chassis", "vCar", "Car speed") { ConversionName = "Ratio:Chassis" };
            speed.ChannelIds.Add(7);
            app.ChildParameters.Add(speed);
            var group = new ParameterGroupBuilder("Engine:Chassis", "Engine");
            // No ConversionName is set, so the parameter is left to the builder's default
            // conversion.
            group.ChildParameters.Add(new ParameterBuilder("nEngine:Chassis", "nEngine", "Engine speed")
            {
                Type = ParameterType.VirtualParameter,
                Function = new ParameterFunctionBuilder("nEngine = 2", FunctionLanguageType.FdlSharp)
            });
            app.ChildParameterGroups.Add(group);
            return app.BuildConfiguration();
        }

        private static string Write(Configuration configuration)
        {
            var serializer = new JsonSerializer();
            // Write and Read register the same converter, so both directions go through
            // ConversionJsonConverter's format rather than Json.NET's default one.
            serializer.Converters.Add(new ConfigurationJsonConverter());
            using var text = new StringWriter();
            serializer.Serialize(text, configuration);
            return text.ToString();
        }

        private static Configuration Read(string json)
        {
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new ConfigurationJsonConverter());
            using var reader = new JsonTextReader(new StringReader(json));
            return serializer.Deserialize<Configuration>(reader);
        }

        [Fact]
        public void BuiltConfiguration_WrittenAsJson_ReadsBackTheSame()
        {
            var json = Write(BuildConfiguration());

            var read = Read(json);

            var speed = read.FindParameterByIdentifier("vCar:Chassis");
            Assert.Equal("Ratio:Chassis", speed.ConversionName);
            Assert.Equal(new uint[] { 7 }, speed.ChannelIds);
            // The builder added the default conversion that "nEngine" refers to.
            var engine = read.FindParameterByIdentifier("nEngine:Chassis");
            Assert.Equal("1to1:Chassis", engine.ConversionName);
            Assert.Equal(FunctionLanguageType.FdlSharp, engine.Function.LanguageType);
            Assert.Equal("nEngine = 2", engine.Function.FunctionCode);
            var ratio = Assert.IsAssignableFrom<RationalConversion>(read.FindConversionByName("Ratio:Chassis"));
            Assert.Equal(2.0, ratio.C2);
            Assert.Equal("km/h", ratio.Unit);
            Assert.Equal(DataType.Signed16Bit, read.FindChannelById(7).DataType);
            // Writing the read configuration must give the same text, so the round trip neither
            // loses nor reorders anything.
            Assert.Equal(json, Write(read));
        }

        [Fact]
        public void ParameterNamingUnknownConversion_IsRefusedOnRead()
        {
            var json = Write(BuildConfiguration()).Replace("\"conv\":\"Ratio:Chassis\"", "\"conv\":\"Nope:Chassis\"");
            // The replacement depends on the exact "conv" key and spacing; this check stops the
            // test from passing on unchanged text.
            Assert.Contains("Nope:Chassis", json);

            var ex = Assert.Throws<JsonException>(() => Read(json));
            Assert.Contains("Nope:Chassis", ex.Message);
        }
    }
}
