using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Timestamp segment of a session
    /// </summary>
    public class SessionTimstampsSegment
    {
        /// <summary>
        /// Holds the ArraySegment as given, so it shares the caller's underlying array.
        /// </summary>
        public SessionTimstampsSegment(SessionKey sessionKey, ArraySegment<long> arraySegment)
        {
            SessionKey = sessionKey;
            TimestampsSegment = arraySegment;
        }

        /// <summary>
        /// Session key
        /// </summary>
        public SessionKey SessionKey { get; }

        /// <summary>
        /// Timestamp segment
        /// </summary>
        public ArraySegment<long> TimestampsSegment { get; }
    }
}
