using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// This class represents a run of samples that are identical.  It defines both the timestamp for the first sample
    /// and the number of times the sample is repeated.  In addition the interval between samples is kept account of.
    /// This allows us to store disjoint runs of the same sample, repeated at regular intervals.
    /// </summary>
    internal struct SampleDelta
    {
        readonly long startTimestamp;
        long endTimestamp;
        readonly long delta;
        readonly long interval;
        int sampleCount;
        readonly bool canMerge;


        /// <summary>
        /// Construct a new sample delta, this uses the number of samples to work out the end
        /// </summary>
        public SampleDelta(long timestamp, long delta, int sampleCount, long interval)
        {
            this.startTimestamp = timestamp;
            this.interval = interval;
            
            // For example, timestamp 1000, interval 10 and 5 samples give an end of 1040. A
            // sampleCount of 0 gives an end one interval before the start.
            this.endTimestamp = timestamp + this.interval * (sampleCount - 1);
            this.delta = delta;
            this.sampleCount = sampleCount;
            this.canMerge = true; //When initially creating a sampleDelta this is always true.
        }
        
        /// <summary>
        /// Construct a new sample delta, this uses the missing end value to work out the number of samples
        /// </summary>
        public SampleDelta(long startTime, long delta, long endTime, long interval)
        {
            this.startTimestamp = startTime;
            this.endTimestamp = endTime;
            this.delta = delta;
            this.interval = interval;
            // Inclusive count: start 1000, end 1040 and interval 10 give (40 + 10) / 10 = 5
            // samples. An end that is not on the interval grid is truncated by integer division.
            this.sampleCount = (int)((endTime - startTime + interval) / interval);
            this.canMerge = true; //When initially creating a sampleDelta this is always true.
        }            

        /// <summary>
        /// Construct a new sample delta, this uses the number of samples to work out the end, added canMerge to clone deltas
        /// </summary>
        public SampleDelta(long timestamp, long delta, int sampleCount, long interval, bool canMerge)
        {
            this.startTimestamp = timestamp;
            this.interval = interval;

            this.endTimestamp = timestamp + this.interval * (sampleCount - 1);
            this.delta = delta;
            this.sampleCount = sampleCount;
            this.canMerge = canMerge;
        }

        /// <summary>
        /// Gets the start timestamp in microseconds.
        /// </summary>
        /// <value>The timestamp in microseconds.</value>
        public long StartTimestamp 
        {
            get
            {
                return this.startTimestamp;
            }
        }

        /// <summary>
        /// Gets the end timestamp in microseconds.
        /// </summary>
        /// <value>The end timestamp in microseconds.</value>
        public long EndTimestamp
        {
            get
            {
                return this.endTimestamp;
            }
        }

        /// <summary>
        /// Value of the delta of all the timestamps individually from the intereval
        /// </summary>
        /// <value>The delta in microseconds.</value>
        public long Delta
        {
            get
            {
                return this.delta;
            }
        }

        /// <summary>
        /// Gets the sample count.
        /// </summary>
        /// <value>The sample count.</value>
        public int SampleCount
        {
            get
            {
                return this.sampleCount;
            }
        }

        /// <summary>
        /// The time interval between samples, in microseconds
        /// </summary>
        /// <value>The time interval between samples, in microseconds.</value>
        internal long Interval
        {
            get
            {
                return this.interval;
            }

        }

        /// <summary>
        /// Whether or not a pack operation can descend this sample.
        /// </summary>
        internal bool CanMerge { get { return this.canMerge; } }
        
        #region // OVERLOADS

        /// <summary>Returns a <see cref="T:System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("start: {0}, end: {1}, delta {2}, sampleCount {3}, interval {4}", this.startTimestamp, this.endTimestamp, this.delta, this.sampleCount, this.interval);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether a SampleDelta contains any samples between specified start and end times inclusive.
        /// </summary>
        /// <returns><c>true</c> if the SampleDelta contains any samples inclusive; otherwise, <c>false</c>.</returns>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        public bool ContainsSamplesInRange(long startTime, long endTime)
        {
            return this.FirstTimestampInRange(startTime, endTime).HasValue;
        }

        /// <summary>
        /// Determine the actual timestamp for the first sample in this SampleDelta that is greater than or equal that the specified start time.
        /// The end time is used to check that the SampleDelta contains a sample inclusive of [startTime, endTime].
        /// </summary>
        /// <param name="startTime">The minimum timestamp to use when looking for a sample.</param>
        /// <param name="endTime">The maximum timestamp to use when looking for a sample.</param>
        /// <returns></returns>
        private long? FirstTimestampInRange(long startTime, long endTime)
        {
            // there are no samples in the given range
            if (endTime < this.startTimestamp) 
                return null;

            // the range intersects with the first sample
            if (startTime < this.startTimestamp) 
                return this.startTimestamp;

            // there can be no samples in the given range
            if (startTime > this.endTimestamp)
                return null;

            // calculate the first sample in this SampleDelta greater than or equal to the specified start time
            long firstTimestampInRange = startTimestamp + (long)Math.Ceiling((decimal)(startTime - startTimestamp) / this.interval) * this.interval;

            // check that the first timestamp in this SampleDelta that is ≥ startTime is also ≤ endTime
            if (firstTimestampInRange > endTime || firstTimestampInRange < startTime || firstTimestampInRange > this.endTimestamp)
                return null;

            return firstTimestampInRange;
        }

        /// <summary>
        /// Counts the number of samples in a SampleDelta that are in a given range (inclusive).
        /// </summary>
        /// <returns>The number of samples in range [minTimestamp, maxTimestamp].</returns>
        /// <param name="minTimestamp">Minimum timestamp.</param>
        /// <param name="maxTimestamp">Max timestamp.</param>
        public int CountOfSamplesInRange(long minTimestamp, long maxTimestamp)
        {
            // Clamps the run to the requested range, then counts the grid steps inclusively. For
            // example, a run of [1000, 1040] with interval 10 and a range of [1015, 2000] give
            // start 1020, end 1040, and 20 / 10 + 1 = 3. The start is snapped up to the grid
            // first.
            var start = Math.Max(this.startTimestamp, minTimestamp);
            start = this.startTimestamp + (start - this.startTimestamp + this.interval - 1) / this.interval * this.interval;
            var end = Math.Min(this.endTimestamp, maxTimestamp);

            if (end >= start)
            {
                return (int)((end - start) / this.interval) + 1;
            }
            return 0;
        }

        #endregion

        #region Extend and Overlap

        /// <summary>
        /// Extend a SampleDelta by a specified number of samples at this.interval past it's end time stamp.
        /// </summary>
        /// <param name="count">The number of samples to extend the SampleDelta by. Must be positive.</param>
        public void Extend(int count)
        {
            // Mutates the struct in place, so it only affects a variable or field, not a copy
            // returned from a property or indexer.
            endTimestamp += count * this.interval;
            sampleCount += count;
        }

        /// <summary>
        /// Clone a copy of this SampleDelta except with the top edge moved down to not exceed the specified time range (inclusively).
        /// </summary>
        /// <param name="startTime">Minimum timestamp.</param>
        /// <param name="endTime">Maximum timestamp.</param>
        /// <returns>An instance of the SampleDelta in the specified timestamp range.</returns>
        public SampleDelta CreateOverlapDelta(long startTime, long endTime)
        {
            var topEdge = this.FirstTimestampInRange(startTime, endTime);
            if (topEdge == null)
                return new SampleDelta();

            // For example, with start 1000, end 1040 and interval 10, a range of [1013, 1100]
            // gives a top edge of 1020 and (1040 - 1020) / 10 + 1 = 3 samples.
            var numSamples = (int)((Math.Min(endTime, this.endTimestamp) - topEdge.Value) / this.interval) + 1;
            return new SampleDelta(topEdge.Value, delta, numSamples, this.interval, true);
        }

        #endregion
    }
}
