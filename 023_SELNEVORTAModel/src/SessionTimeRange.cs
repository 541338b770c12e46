using System;
using Newtonsoft.Json;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// Represents a session's time range.
    /// </summary>
    public class SessionTimeRange
    {
        public SessionTimeRange()
        {
        }

        /// <summary>
        /// No check that startTime is at most endTime; the values are stored as given.
        /// </summary>
        public SessionTimeRange( long startTime, long endTime )
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Gets or sets the start time (as DateTime.Ticks).
        /// </summary>
        [JsonRequired]
        public long StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time (as DateTime.Ticks).
        /// </summary>
        [JsonRequired]
        public long EndTime { get; set; }
    }
}
