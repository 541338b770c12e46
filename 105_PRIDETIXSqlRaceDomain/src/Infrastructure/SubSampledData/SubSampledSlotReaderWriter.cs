using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    /// <summary>
    /// A periodic slot whose samples are sub-sampled values: each sample is a minimum, a maximum
    /// and a mean, stored as three 4-byte floats.
    /// </summary>
    internal class SubSampledSlotReaderWriter : PeriodicSlotReaderWriter, ISubSampledSlotReaderWriter
    {
        public SubSampledSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, long startTime)
            : base(session, memoryManager, channel, startTime)
        {
        }

        public SubSampledSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, ChannelDataStreamInfo channelDataStreamInfo, long startTime)
            : base(session, memoryManager, channel, channelDataStreamInfo, startTime)
        {
        }

        public new SubSampledSlotReaderWriter SlotReaderWriter => this;

        protected override int SampleSize => MinimumMaximumMeanFloat.SampleSize;

        /// <summary>
        /// Writes sampleCount values from positionOfFirstSample of data; returns how many the slot took.
        /// </summary>
        public int AddChannelData(long startTime, int sampleCount, int positionOfFirstSample, MinimumMaximumMeanFloat[] data)
        {
            var bytes = new byte[sampleCount * MinimumMaximumMeanFloat.SampleSize];
            for (var i = 0; i < sampleCount; i++)
            {
                var value = data[positionOfFirstSample + i];
                var offset = i * MinimumMaximumMeanFloat.SampleSize;
                BitConverter.TryWriteBytes(new Span<byte>(bytes, offset, 4), value.Minimum);
                BitConverter.TryWriteBytes(new Span<byte>(bytes, offset + 4, 4), value.Maximum);
                BitConverter.TryWriteBytes(new Span<byte>(bytes, offset + 8, 4), value.Mean);
            }

            return AddChannelData(bytes, 0, sampleCount, startTime);
        }

        public override string ToString()
        {
            return $"SubSampled: {base.ToString()}";
        }
    }
}
