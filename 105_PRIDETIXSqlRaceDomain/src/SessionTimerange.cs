using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Holds timeframe of a session and the corresponding maximum frequency
    /// </summary>
    public class SessionTimerange
    {
        /// <summary>
        /// Times are absolute session times. MaximumFrequency is the highest frequency found within
        /// StartTime and EndTime.
        /// </summary>
        public SessionTimerange(SessionKey sessionKey, long startTime, long endTime, double maximumFrequency)
        {
            this.SessionKey = sessionKey;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.MaximumFrequency = maximumFrequency;
        }

        /// <summary>
        /// End time of the session
        /// </summary>
        public long EndTime { get;  }

        /// <summary>
        /// Session Key
        /// </summary>
        public SessionKey SessionKey { get; }

        /// <summary>
        /// Start time of the session
        /// </summary>
        public long StartTime { get; }

        /// <summary>
        /// Maximum occurring frequency in that timeframe
        /// </summary>
        public double MaximumFrequency { get; }
    }
}
