using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// This class maintains information on how a cache request for samples was actually generated.  As we only store
    /// at certain intervals, the interface request might have occurred with a timestamp that does not lie directly
    /// on an interval, in that case we have to go in an fill the sample with the closest interval to the requested
    /// timestamp.
    /// </summary>
    internal struct SampleRequest
    {
        readonly long startTimestamp;
        readonly long endTimestamp;
        readonly long endTimestampRoundedDownToNearestInterval;
        readonly long startTimestampRoundedDownToNearestInterval;

        /// <summary>
        /// Construct a new sample request
        /// </summary>
        public SampleRequest(long startTimestamp, long endTimestamp, long interval)
        {
            this.startTimestamp = startTimestamp;
            this.endTimestamp = endTimestamp;
            // For example, with interval 10, a start of 1013 rounds down to 1010. An end of 1027
            // rounds down to 1020 and up to 1030.
            this.startTimestampRoundedDownToNearestInterval = RoundDownToNearestInterval(startTimestamp, interval);
            this.endTimestampRoundedDownToNearestInterval = RoundDownToNearestInterval(endTimestamp, interval);
            this.EndTimestampRoundedUpToNearestInterval = RoundUpToNearestInterval(endTimestamp, interval);
        }
            
        /// <summary>
        /// Gets the start timestamp that was requested.
        /// </summary>
        /// <value>The start timestamp requested.</value>
        public long StartTimestamp
        {
            get
            {
                return this.startTimestamp;
            }
        }

        /// <summary>
        /// Gets the end timestamp that was requested.
        /// </summary>
        /// <value>The end timestamp requested.</value>
        public long EndTimestamp
        {
            get
            {
                return this.endTimestamp;
            }
        }


        /// <summary>
        /// Gets the end timestamp that was requested rounded down to the nearest interval.
        /// </summary>
        public long EndTimestampRoundedDownToNearestInterval
        {
            get
            {
                return this.endTimestampRoundedDownToNearestInterval;
            }
        }

        /// <summary>
        /// Gets the end timestamp that was requested rounded up to the nearest interval.
        /// </summary>
        public long EndTimestampRoundedUpToNearestInterval { get; private set; }


        /// <summary>
        /// Gets the start timestamp requested rounded down to the nearest interval.
        /// </summary>
        public long StartTimestampRoundedDownToNearestInterval
        {
            get
            {
                return this.startTimestampRoundedDownToNearestInterval;
            }
        }

        #region Helper Methods

        /// <summary>
        /// Round down a timestamp to the nearest interval length
        /// </summary>
        static long RoundDownToNearestInterval(long timeStamp, long interval)
        {
            // For a negative timestamp, C# % gives a negative remainder, so the result rounds
            // toward zero rather than down.
            long remainder = timeStamp % interval;
            return timeStamp - remainder;
        }


        /// <summary>
        /// Rounds a timestamp up to the nearest interval length
        /// </summary>
        static long RoundUpToNearestInterval(long timeStamp, long interval)
        {
            long remainder = timeStamp % interval;
            // Always adds a full interval, even when the timestamp is already on the grid: 1030
            // with interval 10 gives 1040, not 1030.
            return (timeStamp - remainder) + interval;
        }
        
        #endregion

        #region Overloads

        /// <summary>Returns a <see cref="T:System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("StartTimestamp {0}, EndTimestamp {1}", this.StartTimestamp, this.EndTimestamp);
        }

        #endregion
    }
}
