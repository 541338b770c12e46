using ZenteRixSessionApi;
using Xunit;

namespace ZenteRix.Tests.P021
{
    /// <summary>
    /// A periodic sample of which only the first values are valid is written with the count of
    /// valid values and the bytes of those values.
    /// </summary>
    public class BaseSessionWriterTests
    {
        [Fact]
        public void PeriodicValuesAreWrittenWithTheirValidCount()
        {
            var writer = new RecordingWriter();
            var channel = new Channel(1, 10_000_000, DataSource.Periodic, DataType.Signed16Bit);

            writer.WritePeriodicValues(channel, 0, new short[] { 1, 2, 3, 4 }, 2);

            Assert.Equal((2, 4), (writer.Count, writer.Data.Length));
        }

        private sealed class RecordingWriter : BaseSessionWriter
        {
            public int Count;
            public byte[] Data;

            public override void AddLap(int number, long time, LapType type)
            {
            }

            public override void CommitParameters()
            {
            }

            protected override void DoWritePeriodicData(uint channelNumber, long timestamp, int count, byte[] data)
            {
                Count = count;
                Data = data;
            }

            public override void CloseSession(string extension = "ssn")
            {
            }

            public override void Dispose()
            {
            }
        }
    }
}
