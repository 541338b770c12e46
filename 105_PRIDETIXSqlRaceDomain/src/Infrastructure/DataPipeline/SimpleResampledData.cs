/*
 * Resampled data with one value per sample. Its two constructors match the base's
 * explicit-timestamp form and its start, interval and count form.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal class SimpleResampledData : ResampledDataBase, IResampledData<Sample>
    {
        private readonly double[] sampleValues;

        /// <summary>
        /// With explicit timestamps the base sets no statuses, so the statuses passed in are kept
        /// as given.
        /// </summary>
        public SimpleResampledData(long[] requestedSampleTimestamps, TimeRange timeRangeOfData, double[] values, SELNEVO.Core.DataStatusType[] statuses)
            : base(requestedSampleTimestamps, timeRangeOfData.StartTime, timeRangeOfData.EndTime, statuses)
        {
            sampleValues = values;
        }

        public SimpleResampledData(long requestedStartTimestamp, int requestedNumberOfSamples, long interval, TimeRange timeRangeOfData, double[] values, SELNEVO.Core.DataStatusType[] statuses)
            : base(requestedStartTimestamp, requestedNumberOfSamples, interval, timeRangeOfData.StartTime, timeRangeOfData.EndTime, statuses)
        {
            sampleValues = values;
        }

        /// <summary>
        /// Writes into the caller's value and status arrays in place, at the same index.
        /// </summary>
        public void AddSampleAtIndex(Sample sample, int index)
        {
            sampleValues[index] = sample.Value;
            Statuses[index] = sample.Status;
        }
    }
}
