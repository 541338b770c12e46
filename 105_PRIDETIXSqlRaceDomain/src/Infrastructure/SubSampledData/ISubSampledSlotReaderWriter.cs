/*
 * Declares a part that writes MinimumMaximumMeanFloat samples into a slot from a given
 * first-sample position, and reads back a DataRef for a start-to-end time range.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    internal interface ISubSampledSlotReaderWriter : IPartBase
    {
        SubSampledSlotReaderWriter SlotReaderWriter { get; }

        int AddChannelData(long startTime, int sampleCount, int positionOfFirstSample, MinimumMaximumMeanFloat[] data);

        DataRef GetSamplesInTimerange(long startTime, long endTime);
    }
}
