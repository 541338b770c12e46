using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when data arrives before the session's start time and the start moves to it.
    /// </summary>
    public class SessionStartTimeChangedEventArgs : EventArgs
    {
        public long StartTime { get; set; }
    }
}
