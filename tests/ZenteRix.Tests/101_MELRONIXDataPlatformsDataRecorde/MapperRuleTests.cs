using System;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using Xunit;
using ErrorData = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.ErrorData;
using ErrorType = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.ErrorType;
using ErrorStatus = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.ErrorStatus;
using DataStatus = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DataStatus;
using DataType = PRIDETIX.SqlRace.Enumerators.DataType;

namespace ZenteRix.Tests.P101
{
    /// <summary>
    /// The packet-to-session conversions: stream times to session times of day, samples of every
    /// type to the channels' 32-bit floats, error states to their channel and value, lap markers to
    /// laps.
    /// </summary>
    public class MapperRuleTests
    {
        /// <summary>
        /// One hour in nanoseconds.
        /// </summary>
        private const long Hour = 3_600_000_000_000L;
        /// <summary>
        /// Ten o'clock UTC in nanoseconds since the Unix epoch: milliseconds × 1,000,000.
        /// </summary>
        private static readonly ulong TenUtc = (ulong)new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds() * 1_000_000UL;

        [Fact]
        public void StreamTimesBecomeTimesOfTheSessionsLocalDay()
        {
            // At +2 h, 10:00 UTC is 12:00 local, so 12 hours into the day.
            Assert.Equal(12 * Hour, new TimestampMapper(TimeSpan.FromHours(2)).ToSqlRaceTime(TenUtc));
            // Ten o'clock UTC is the evening before at eleven hours behind.
            Assert.Equal(23 * Hour, new TimestampMapper(TimeSpan.FromHours(-11)).ToSqlRaceTime(TenUtc));
        }

        [Fact]
        public void PeriodicSamplesOfEveryTypeAreWrittenAsFloatsPerChannel()
        {
            // The start time, interval and sample count pass through unchanged to every channel.
            var packet = new PeriodicData(TenUtc, 5_000_000, new[]
            {
                new SampleColumn(SampleType.Int32, int32Samples: new[] { new Int32Sample(-3, DataStatus.Valid), new Int32Sample(7, DataStatus.Valid) }),
                new SampleColumn(SampleType.Bool, boolSamples: new[] { new BoolSample(true, DataStatus.Valid), new BoolSample(false, DataStatus.Valid) }),
                new SampleColumn(SampleType.String, stringSamples: new[] { new StringSample("2.5", DataStatus.Valid), new StringSample("n/a", DataStatus.Valid) }),
            }, false, new[] { "a", "b", "c" });

            // A zero offset keeps the timestamp at 10 hours.
            var items = new PeriodicPacketToSqlRaceParameterMapper(new NoLogger(), new TimestampMapper(TimeSpan.Zero))
                .Map("ds", "key", packet, new[] { "a", "b", "c" }, new uint[] { 11, 12, 13 }).Cast<SqlRacePeriodicDto>().ToList();

            // One item per column, each carrying the channel id at that column's position.
            Assert.Equal(new uint[] { 11, 12, 13 }, items.Select(x => x.Channels.Single()));
            Assert.All(items, x => Assert.Equal((10 * Hour, 5_000_000u, 2), (x.Timestamp, x.Interval, x.Count)));
            Assert.Equal(new[] { -3f, 7f }, Floats(items[0].Data));
            // Bools become 1 and 0.
            Assert.Equal(new[] { 1f, 0f }, Floats(items[1].Data));
            // Strings are parsed as numbers; "n/a" does not parse and becomes NaN.
            Assert.Equal(2.5f, Floats(items[2].Data)[0]);
            Assert.True(float.IsNaN(Floats(items[2].Data)[1]));
        }

        [Fact]
        public void RowsAreWrittenOnePerTimestampOverAllChannelsAndARowOfTheWrongWidthIsDropped()
        {
            // Each row holds one value per channel. The second row has one value for two channels,
            // so only the first timestamp is written.
            var packet = new RowData(new[] { TenUtc, TenUtc + 1000 }, new[]
            {
                new SampleRow(SampleType.Double, doubleSamples: new[] { new DoubleSample(1, DataStatus.Valid), new DoubleSample(2, DataStatus.Valid) }),
                new SampleRow(SampleType.Double, doubleSamples: new[] { new DoubleSample(3, DataStatus.Valid) }),
            }, false);

            var item = Assert.IsType<SqlRaceRowDto>(Assert.Single(new RowPacketToSqlRaceParameterMapper(new NoLogger(), new TimestampMapper(TimeSpan.Zero))
                .Map("ds", "key", packet, new[] { "a", "b" }, new uint[] { 4, 5 })));

            Assert.Equal(new uint[] { 4, 5 }, item.Channels);
            Assert.Equal(new[] { 1f, 2f }, Floats(item.Data));
        }

        [Theory]
        [InlineData(ErrorType.Current, ErrorStatus.Set, 21u, (short)1)]
        [InlineData(ErrorType.Logged, ErrorStatus.Active, 22u, (short)1)]
        [InlineData(ErrorType.Critical, ErrorStatus.Cleared, 21u, (short)0)]
        [InlineData(ErrorType.Logged, ErrorStatus.Reset, 22u, (short)0)]
        public void AnErrorGoesToItsCurrentOrLoggedChannelAsSetOrCleared(ErrorType type, ErrorStatus status, uint channel, short value)
        {
            // Channel 21 is the current-state channel and 22 the logged one.
            var definition = new ErrorDefinitionDto(null, new Channel(21, "cur", 0, DataType.Signed16Bit, ChannelDataSourceType.RowData),
                new Channel(22, "log", 0, DataType.Signed16Bit, ChannelDataSourceType.RowData), null, null);

            var item = Assert.IsType<SqlRaceErrorDto>(new ErrorPacketToSqlRaceErrorMapper(new NoLogger(), new TimestampMapper(TimeSpan.Zero))
                .Map("ds", "key", new ErrorData("E1", TenUtc, "App", "G", "E1", "", type, status), definition));

            // Current and Critical errors go to 21 and Logged to 22. Set and Active write 1,
            // Cleared and Reset write 0, as a 16-bit value.
            Assert.Equal((channel, value), (item.ChannelId, BitConverter.ToInt16(item.Data)));
        }

        [Fact]
        public void ALapTriggerMarkerIsALapNumberedByItsValueFromItsSource()
        {
            var mapper = new MarkerPacketToSqlRaceMarkerMapper(new TimestampMapper(TimeSpan.Zero));

            // Only the "Lap Trigger" type makes a lap, numbered by the marker's value.
            var lap = Assert.IsType<SqlRaceLapDto>(mapper.Map("ds", "key", new MarkerData(TenUtc, "Lap 3", "Lap Trigger", "", "1", 3)));
            var unknownSource = Assert.IsType<SqlRaceLapDto>(mapper.Map("ds", "key", new MarkerData(TenUtc, "Lap 4", "Lap Trigger", "", "beacon", 4)));
            var marker = Assert.IsType<SqlRaceMarkerDto>(mapper.Map("ds", "key", new MarkerData(TenUtc, "Pit in", "Marker", "", "1", 3)));

            // Source "1" maps to trigger source 1, and an unrecognised source such as "beacon"
            // maps to 2.
            Assert.Equal(("Lap 3", (short)3, 10 * Hour, (byte)1), (lap.Name, lap.LapNumber, lap.Timestamp, lap.TriggerSource));
            Assert.Equal((byte)2, unknownSource.TriggerSource);
            Assert.Equal("Pit in", marker.Name);
        }

        /// <summary>
        /// Four bytes per float, in the machine's byte order.
        /// </summary>
        private static float[] Floats(byte[] data) =>
            Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToSingle(data, i * 4)).ToArray();

        private sealed class NoLogger : ILogger
        {
            public void Trace(string message) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) { }
        }
    }
}
