using System;
using System.Collections;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// Defines the timestamped validity of a cached data stream channel.
    /// </summary>
    class DataStreamInfo
    {
        /// <summary>
        /// Constructs an instance of <c>DataStreamInfo</c>.
        /// </summary>
        public DataStreamInfo(long startTimeStamp, long endTimeStamp)
        {
            // Only accepts a range with start less than or equal to end. Zero is rejected at
            // either end, so a zero timestamp is never stored.
            if (endTimeStamp < startTimeStamp)
            {
                throw new ArgumentException(string.Format("End time cannot be less than start time. End time: {0} " +
                    "Start Time: {1}.", endTimeStamp, startTimeStamp));
            }

            if (startTimeStamp == 0)
            {
                throw new ArgumentOutOfRangeException("startTimeStamp");
            }

            if (endTimeStamp == 0)
            {
                throw new ArgumentOutOfRangeException("endTimeStamp");
            }

            this.StartTimeStamp = startTimeStamp;
            this.EndTimeStamp = endTimeStamp;
        }

        /// <summary>
        /// Validation mask.
        /// </summary>
        public BitArray ValidMask { get; set; }
        
        /// <summary>
        /// Gets the start timestamp.
        /// </summary>
        public long StartTimeStamp { get; private set; }

        /// <summary>
        /// Gets the end timestamp.
        /// </summary>
        public long EndTimeStamp { get; private set; }

        /// <summary>
        /// Gets the path to the filestream for this channel data.
        /// </summary>
        public string FileStreamPath { get; set; }

        /// <summary>
        /// Gets the filestream for this channel data.
        /// </summary>
        public FileStream FileStreamHandle { get; set; }

        /// <summary>
        /// Gets the GUID representing this block of channel data.
        /// </summary>
        public Guid Guid { get; set; }
    }
}
