/*
 * Maps a request onto an array of sample timestamps and finds which of them fall within the stored
 * data. Derived types supply the status array and their own value arrays. Callers walk
 * SampleTimestamps and fill each yielded index through AddSampleAtIndex.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    using System;
    using System.Collections.Generic;

    using PRIDETIX.SqlRace.Domain.Enumerators;
    using DataStatusType = SELNEVO.Core.DataStatusType;

    internal class ResampledDataBase
    {
        private readonly long requestedInterval;
        private readonly long requestedStartTimestamp;
        private readonly int numberOfSamples;
        private readonly long requestedEndTimestamp;
        private readonly long dataStartTimestamp;
        private readonly long dataEndTimestamp;
        /// <summary>
        /// These two fields bound a half-open range [start, end) of indices that SampleTimestamps
        /// yields.
        /// </summary>
        private readonly int startPositionForIteratingSamples;
        private readonly int endPositionForIteratingSamples;
        private readonly long[] requestedSampleTimestamps;

        protected ResampledDataBase(long requestedStartTimestamp, int requestedNumberOfSamples, long requestedInterval, long firstSampleTimeStamp, long lastSampleTimeStamp, DataStatusType[] statuses)
            : this(requestedNumberOfSamples, firstSampleTimeStamp, lastSampleTimeStamp, statuses)
        {
            this.requestedInterval = requestedInterval;
            this.requestedStartTimestamp = requestedStartTimestamp;

            // Builds evenly spaced timestamps: start 100, interval 10 and 5 samples give 100, 110,
            // 120, 130 and 140.
            requestedSampleTimestamps = new long[requestedNumberOfSamples];
            var timestampToUse = requestedStartTimestamp;
            for (var index = 0; index < requestedNumberOfSamples; index++)
            {
                requestedSampleTimestamps[index] = timestampToUse;
                timestampToUse += requestedInterval;
            }

            requestedEndTimestamp = Utilities.CalculateLastTimestampOfSamples(requestedStartTimestamp, requestedInterval, requestedNumberOfSamples);

            // Take those timestamps with data from 115 to 125, where 125 is inside the request.
            // The start index is (115 - 100) / 10 = 1 and the end is (125 - 100) / 10 + 1 = 3. So
            // index 0 becomes BeforeStart, 3 and 4 become AfterEnd, and 1 and 2 are iterated.
            startPositionForIteratingSamples = IndexFromTimestamp(Math.Max(this.requestedStartTimestamp, dataStartTimestamp));
            // When the request begins after the data ends, end equals start. Nothing is iterated,
            // and every sample from the start index on becomes AfterEnd.
            endPositionForIteratingSamples = this.requestedStartTimestamp > dataEndTimestamp ? startPositionForIteratingSamples : IndexFromTimestamp(Math.Min(requestedEndTimestamp, dataEndTimestamp)) + 1;

            SetSamplesStatusBeforeStartTimestamp();
            SetSamplesStatusAfterEndTimestamp();
        }

        /// <summary>
        /// Takes explicit, possibly uneven timestamps. Every index is iterated and no status is
        /// changed. An empty array fails at index 0.
        /// </summary>
        protected ResampledDataBase(long[] requestedSampleTimestamps, long firstSampleTimeStamp, long lastSampleTimeStamp, DataStatusType[] statuses)
            : this(requestedSampleTimestamps.Length, firstSampleTimeStamp, lastSampleTimeStamp, statuses)
        {
            this.requestedSampleTimestamps = requestedSampleTimestamps;

            requestedStartTimestamp = requestedSampleTimestamps[0];
            requestedEndTimestamp = requestedSampleTimestamps[requestedSampleTimestamps.Length - 1];
            // Average spacing: timestamps 0, 10 and 30 give (30 - 0) / 2 = 15, and a single
            // timestamp gives 0.
            requestedInterval = requestedSampleTimestamps.Length > 1 ? (requestedEndTimestamp - requestedStartTimestamp) / (requestedSampleTimestamps.Length - 1) : 0;

            startPositionForIteratingSamples = 0;
            endPositionForIteratingSamples = requestedSampleTimestamps.Length;
        }

        private ResampledDataBase(int requestedNumberOfSamples, long firstSampleTimeStamp, long lastSampleTimeStamp, DataStatusType[] statuses)
        {
            numberOfSamples = requestedNumberOfSamples;
            dataStartTimestamp = firstSampleTimeStamp;
            dataEndTimestamp = lastSampleTimeStamp;
            Statuses = statuses;
        }

        /// <summary>
        /// Shared with the caller. The constructor and AddSampleAtIndex in derived types write into
        /// this same array.
        /// </summary>
        public DataStatusType[] Statuses { get; private set; }

        private int IndexFromTimestamp(long timestamp)
        {
            // Integer division rounds down to the earlier sample. A zero interval throws, so the
            // range constructor needs a non-zero interval.
            return Convert.ToInt32((timestamp - requestedStartTimestamp)/requestedInterval);
        }

        private void SetSamplesStatusBeforeStartTimestamp()
        {
            // Capped at the sample count, because data starting after the last requested sample
            // gives a start index past the array.
            var beforeStartSampleCount = Math.Min(startPositionForIteratingSamples, numberOfSamples);

            for (var currentPositionForSetting = 0; currentPositionForSetting < beforeStartSampleCount; currentPositionForSetting++)
            {
                Statuses[currentPositionForSetting] = DataStatusType.BeforeStart;
            }
        }

        private void SetSamplesStatusAfterEndTimestamp()
        {
            // Clamped so the loop never starts at a negative index.
            var afterEndPosition = Math.Max(endPositionForIteratingSamples, 0);

            for (var currentPositionForSetting = afterEndPosition; currentPositionForSetting < numberOfSamples; currentPositionForSetting++)
            {
                Statuses[currentPositionForSetting] = DataStatusType.AfterEnd;
            }
        }

        public long GetNextSampleTimestamp(int sampleIndex)
        {
            // The last sample has no successor, so one interval is added to its own timestamp.
            if (sampleIndex >= numberOfSamples - 1)
            {
                return requestedSampleTimestamps[sampleIndex] + requestedInterval;
            }
            return requestedSampleTimestamps[sampleIndex + 1];
        }

        public IEnumerable<KeyValuePair<int,long>> SampleTimestamps()
        {
            for (var i = startPositionForIteratingSamples; i < endPositionForIteratingSamples; i++)
            {
                yield return new KeyValuePair<int, long>(i, requestedSampleTimestamps[i]);
            }
        }
    }
}
