using System;
using System.IO;
using System.Linq;
using SELNEVO.Configuration;
using SELNEVO.Configuration.Builder;
using SELNEVO.FFC;
using SELNEVO.FFC.Cache;
using SELNEVO.FFC.ConfigSerializer;
using SELNEVO.FFC.Configuration;
using Xunit;

namespace ZenteRix.Tests.P010
{
    public class FastConfigSerializerTests
    {
        /// <summary>
        /// The 16 bytes run from 1 to 16.
        /// </summary>
        static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        static SELNEVO.Configuration.Configuration MakeConfiguration()
        {
            var app = new ApplicationBuilder("Chassis") { Description = "Chassis app" };
            // The test at the end of the read-back test expects C2 to read back as 2 from these
            // coefficients.
            app.Conversions.Add(new RationalConversionBuilder("Lin:Chassis", "kph", "%5.1f", 0, 2, 0, 0, 0, 1));
            app.Channels.Add(new ChannelBuilder(5, 1000000, DataType.Unsigned16Bit, ChannelDataSource.Periodic));
            var p = new ParameterBuilder("vCar:Chassis", "vCar", "Car speed") { ConversionName = "Lin:Chassis" };
            // Channel id 5 ties the parameter to the channel added above.
            p.ChannelIds.Add(5);
            app.ChildParameters.Add(p);
            return app.BuildConfiguration();
        }

        static byte[] Write(Func<FastConfigSerializer, FastConfigSerializer> options)
        {
            var stream = new MemoryStream();
            // Serialize returns the serializer, so options such as encryption or a signature chain
            // in before ToStream.
            options(FastConfigSerializer.Serialize(MakeConfiguration(), "Test", "0.1")).ToStream(stream);
            return stream.ToArray();
        }

        static FastConfiguration Read(FastConfigDataReader reader) => new FastConfiguration(reader);

        [Fact]
        public void Written_configuration_reads_back_by_name_and_id()
        {
            // The null cache makes every read come from the written bytes.
            var config = Read(new FastConfigDataReader(new MemoryStream(Write(s => s)), new FastConfigNullCache()));

            Assert.Equal("Car speed", config.FindParameterByIdentifier("vCar:Chassis").Description);
            Assert.Equal(new uint[] { 5 }, config.FindParametersByName("vCar").Single().ChannelIds);
            // An unknown identifier gives null instead of throwing.
            Assert.Null(config.FindParameterByIdentifier("nGear:Chassis"));
            Assert.Equal(DataType.Unsigned16Bit, config.FindChannelById(5).DataType);
            Assert.Equal(2.0, ((RationalConversion)config.FindConversionByName("Lin:Chassis")).C2);
            Assert.Equal("Chassis app", config.GetApplications().Single().Description);
        }

        [Fact]
        public void Conversions_keep_their_application_when_culture_and_ordinal_order_differ()
        {
            var builder = new ConfigurationBuilder();
            // Ordinal order puts "B" before "a" while culture order puts "a" first, so any mix-up
            // between the two would give a conversion the wrong application.
            foreach (var name in new[] { "a", "B" })
            {
                var app = new ApplicationBuilder(name);
                app.Conversions.Add(new RationalConversionBuilder("Lin:" + name, "kph", "%5.1f", 0, 1, 0, 0, 0, 1));
                builder.Applications.Add(app);
            }
            var stream = new MemoryStream();
            FastConfigSerializer.Serialize(builder.BuildConfiguration(), "Test", "0.1").ToStream(stream);

            var config = Read(new FastConfigDataReader(new MemoryStream(stream.ToArray()), new FastConfigNullCache()));
            Assert.Equal("a", config.FindConversionByName("Lin:a").ApplicationName);
            Assert.Equal("B", config.FindConversionByName("Lin:B").ApplicationName);
        }

        [Fact]
        public void Encrypted_configuration_refuses_a_wrong_key()
        {
            var bytes = Write(s => s.WithEncryption("k1", Key));
            var reader = new FastConfigDataReader(new MemoryStream(bytes), new FastConfigNullCache());

            Assert.True(reader.HasEncryption);
            // Before Decrypt, reading an encrypted configuration throws instead of returning data.
            Assert.Throws<UnauthorizedAccessException>(() => Read(reader).FindParameterByIdentifier("vCar:Chassis"));
            // A wrong key throws, and the reader stays usable, so the right key still works
            // afterwards.
            Assert.Throws<UnauthorizedAccessException>(() => reader.Decrypt(new byte[16]));

            reader.Decrypt(Key);
            Assert.Equal("vCar", Read(reader).FindParameterByIdentifier("vCar:Chassis").Name);
        }

        [Fact]
        public void Signed_configuration_detects_a_changed_byte()
        {
            var signKey = new byte[] { 9, 8, 7 };
            var bytes = Write(s => s.WithSignature("s1", signKey, "tests"));
            // The unchanged bytes must validate without throwing.
            new FastConfigBlockReader(new MemoryStream(bytes)).ValidateSignature(signKey);

            // Byte 10 is inside what the signature covers, so flipping its bits must make
            // validation fail.
            bytes[10] ^= 0xFF;
            Assert.Throws<InvalidDataException>(() => new FastConfigBlockReader(new MemoryStream(bytes)).ValidateSignature(signKey));
        }
    }
}
