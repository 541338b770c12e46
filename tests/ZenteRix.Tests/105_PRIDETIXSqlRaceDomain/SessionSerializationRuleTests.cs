using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SessionSerializationRuleTests
    {
        /// <summary>
        /// Every serializer here is fetched for this one format version, so data is always read
        /// back with the version that wrote it.
        /// </summary>
        private static readonly Version LatestFormat = new Version(1, 15);

        public SessionSerializationRuleTests()
        {
            // xUnit builds a new instance for each test, so the factory is set up again before
            // every test.
            ImportExportSerializerFactory.Initialize();
        }

        [Fact]
        public void LinearAndBilinearMapsInOneEntitiesBufferComeBackAsTheirOwnKind()
        {
            var serializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(LatestFormat);
            MapBase[] maps =
            {
                new LinearMap("lin", "linear", "u", "%f", "cx", "cv", new[] { 0.0, 1.0 }, new[] { 10.0, 20.0 }),
                new BilinearMap("bil", "bilinear", "u", "%f", "cx", "cy", "cv", new[] { 0.0, 1.0 }, new[] { 0.0, 1.0 }, new[] { 1.0, 2.0, 3.0, 4.0 })
            };

            // Both kinds share one buffer, so each Deserialize call has to pick out only its own
            // kind. Assert.Single fails if a map of the other kind comes back too.
            var buffer = serializer.SerializeLinearMaps(maps).Concat(serializer.SerializeBilinearMaps(maps)).ToArray();

            Assert.Equal("lin", Assert.IsType<LinearMap>(Assert.Single(serializer.DeserializeLinearMaps(buffer))).Name);
            Assert.Equal("bil", Assert.IsType<BilinearMap>(Assert.Single(serializer.DeserializeBilinearMaps(buffer))).Name);
        }

        [Fact]
        public void ImportUnderAGivenKeyReplacesTheKeyStoredInTheFile()
        {
            var stored = new BasicSessionInformation(Guid.NewGuid(), "S1", 10, 20, new DateTime(2020, 1, 2), 7, "Session", "1.0", "1.15");
            using var stream = new MemoryStream();
            ImportExportSerializerFactory.GetInstance<IStreamSerializer2<BasicSessionInformation>>(LatestFormat).Serialize(stored, stream);
            stream.Position = 0;
            // This is a fresh key, so it differs from stored's key. The equality below shows that
            // the key passed in wins over the one in the file.
            var newKey = SessionKey.NewKey();

            var read = ImportExportSerializerFactory.GetInstance<ISessionImportExportSerializerUtilities>(LatestFormat)
                .DeserializeSessionInformation(LatestFormat, stream, newKey, null);

            Assert.Equal((Guid)newKey, read.Key);
            Assert.Equal("S1", read.Identifier);
            Assert.Equal(new DateTime(2020, 1, 2), read.TimeOfRecording);
        }
    }
}
