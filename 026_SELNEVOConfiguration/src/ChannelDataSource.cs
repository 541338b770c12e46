namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the different sources of data for a channel.
    /// </summary>
    public enum ChannelDataSource : byte
    {
        /// <summary>
        /// Channel source data is from the spacecraft's periodic frames.
        /// </summary>
        Periodic = 0,

        /// <summary>
        /// Channel source data is from the spacecraft's real time data packets.
        /// </summary>
        RowData = 1,

        /// <summary>
        /// Channel source data is from the spacecraft's frames that do not happen every downlink
        /// frame, but are instead collected on an irregular frame to frame basis.
        /// </summary>
        Synchro = 2,

        /// <summary>
        /// Channel source data is from the spacecraft's periodic frames, but only a subset of
        /// frames and is sub-sampled over those frames.
        /// </summary>
        SubSampledPeriodic = 3,

        /// <summary>
        /// Channel source data is from the spacecraft's event streams.
        /// </summary>
        EventData = 4,

        /// <summary>
        /// Channel source data came over the can bus.
        /// </summary>
        CanData = 6,

        /// <summary>
        /// Channel source data has a timestamp associated with it for sorting purposes.
        /// </summary>
        Timestamped = 7
    }
}
