/*
 * Time-bounded segment of channel data: raw bytes are appended from a start position for a sample
 * count and first timestamp, returning an int, and samples come back as a DataRef for a time
 * range.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IChannelSegment
    {
        long SegmentStartTime { get; }
        long SegmentEndTime { get; }
        PeriodicSlotReaderWriter SlotReaderWriter { get; }

        int AddChannelData(byte[] data, int positionOfFirstSample, int sampleCount, long sampleStartTimestamp);
        DataRef GetSamplesInTimerange(long startTime, long endTime);
    }
}
