/*
 * Holds resampled minimum and maximum values. The base class works out which requested samples
 * fall inside the data's time range and sets statuses outside it. AddSampleAtIndex then fills in
 * each remaining sample.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    using PRIDETIX.SqlRace.Domain.Enumerators;
    using DataStatusType = SELNEVO.Core.DataStatusType;

    internal class MinimumMaximumResampledData : ResampledDataBase, IResampledData<MinimumMaximumSample>
    {
        public MinimumMaximumResampledData(long requestedStartTimestamp, int requestedNumberOfSamples, long interval, TimeRange timeRangeOfData, double[] minimumValues, double[] maximumValues, DataStatusType[] statuses)
            : base(requestedStartTimestamp, requestedNumberOfSamples, interval, timeRangeOfData.StartTime, timeRangeOfData.EndTime, statuses)
        {
            MinimumValues = minimumValues;
            MaximumValues = maximumValues;
        }

        private double[] MinimumValues { get; set; }

        private double[] MaximumValues { get; set; }

        /// <summary>
        /// Writes the status, minimum and maximum into the caller's arrays in place. All three
        /// arrays must hold at least index + 1 entries.
        /// </summary>
        public void AddSampleAtIndex(MinimumMaximumSample sample, int index)
        {
            Statuses[index] = sample.Status;
            MinimumValues[index] = sample.MinimumValue;
            MaximumValues[index] = sample.MaximumValue;
        }
    }
}
