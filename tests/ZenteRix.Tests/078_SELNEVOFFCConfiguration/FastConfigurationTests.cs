using System.IO;
using SELNEVO.Configuration;
using SELNEVO.Configuration.Builder;
using SELNEVO.FFC;
using SELNEVO.FFC.Cache;
using SELNEVO.FFC.ConfigSerializer;
using SELNEVO.FFC.Configuration;
using Xunit;

namespace ZenteRix.Tests.P078
{
    /// <summary>
    /// Lookups must work when channel ids are not contiguous.
    /// </summary>
    public class FastConfigurationTests
    {
        [Fact]
        public void Channel_after_a_gap_in_the_ids_is_found()
        {
            var app = new ApplicationBuilder("Chassis");
            app.Channels.Add(new ChannelBuilder(5, 1000000, DataType.Unsigned16Bit, ChannelDataSource.Periodic));
            // Ids 5 and 7 leave a gap at 6 before the channel looked up.
            app.Channels.Add(new ChannelBuilder(7, 1000000, DataType.Signed32Bit, ChannelDataSource.Periodic));
            var stream = new MemoryStream();
            FastConfigSerializer.Serialize(app.BuildConfiguration(), "Test", "0.1").ToStream(stream);

            // ToArray gives a fresh stream at position 0, and the null cache makes every read go
            // to that data.
            var config = new FastConfiguration(new FastConfigDataReader(new MemoryStream(stream.ToArray()), new FastConfigNullCache()));

            Assert.Equal(DataType.Signed32Bit, config.FindChannelById(7).DataType);
            Assert.Equal(DataType.Signed32Bit, config.FindChannelsByIds(new uint[] { 7 })[7].DataType);
        }
    }
}
