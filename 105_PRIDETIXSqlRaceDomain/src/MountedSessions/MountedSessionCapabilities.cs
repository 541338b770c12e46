namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// Flags telling which kinds of content a mounted session holds, so callers can skip reading
    /// absent parts.
    /// </summary>
    public struct MountedSessionCapabilities
    {
        /// <summary>
        /// Whether the session contains a configuration and constants
        /// </summary>
        public bool Constants;

        /// <summary>
        /// Whether the session contains Laps
        /// </summary>
        public bool Laps;

        /// <summary>
        /// Whether the session contains Events
        /// </summary>
        public bool Events;
        
        /// <summary>
        /// Whether the session contains rows of aggregated data
        /// </summary>
        public bool RowData;
        
        /// <summary>
        /// Whether the session contains logging configurations
        /// </summary>
        public bool PeriodicData;

        /// <summary>
        /// Whether the session contains any raw data
        /// </summary>
        public bool TimestampedData;
        
        /// <summary>
        /// Whether the session contains any CAN data
        /// </summary>
        public bool CANData;
    }
}
