namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    using PRIDETIX.SqlRace.Domain.Enumerators;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
    using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

    /// <summary>
    /// Represents the base class state of a channel which has been built
    /// for fast access within the system.
    /// </summary>
    /// <remarks>
    /// This class acts as a base class and should only contain state/methods which are aggregated
    /// and used within caching.
    /// </remarks>
    internal class ChannelBase : IChannel
    {
        /// <summary>
        /// Id, Name, DataType and the other IChannel members forward to this wrapped channel, so it
        /// must not be null.
        /// </summary>
        protected ChannelBase(IChannel channel)
        {
            Channel = channel;
        }

        #region IChannel

        public uint Id
        {
            get { return Channel.Id; }
        }

        public string Name
        {
            get { return Channel.Name; }
        }

        public DataType DataType
        {
            get { return Channel.DataType; }
        }

        public ChannelDataSourceType DataSource
        {
            get { return Channel.DataSource; }
        }

        public long Interval
        {
            get { return Channel.Interval; }
        }

        public int SampleSizeInBytes
        {
            get { return Channel.SampleSizeInBytes; }
        }

        /// <summary>
        /// Implemented explicitly, so SessionContext is reachable only through an IChannel
        /// reference; setting it writes through to the wrapped channel.
        /// </summary>
        SessionContext IChannel.SessionContext
        {
            get { return Channel.SessionContext; }
            set { Channel.SessionContext = value; }
        }
        #endregion

        /// <summary>
        /// Gets the base channel instance.
        /// </summary>
        internal IChannel Channel { get; private set; }

        /// <summary>
        /// Gets or sets the timestamp of the first sample in this channel.
        /// </summary>
        public long? FirstSampleTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the last sample in this channel.
        /// </summary>
        public long? LastSampleTimestamp { get; set; }

        /// <summary>
        /// Updates the channel timestamps.
        /// </summary>
        /// <param name="startTimestampOfPacket">Start timestamp of the packet.</param>
        /// <param name="endTimestampOfPacket">End timestamp of the packet.</param>
        public void UpdateChannelTimestamps(long startTimestampOfPacket, long endTimestampOfPacket)
        {
            // FirstSampleTimestamp being set is taken to mean LastSampleTimestamp is set too; both
            // are only assigned together on the first packet.
            if (FirstSampleTimestamp != null)
            {
                // Before adjusting the value, check if we need to.
                if (startTimestampOfPacket < FirstSampleTimestamp)
                {
                    // The range only widens: a packet starting later than the current first sample
                    // leaves it unchanged.
                    FirstSampleTimestamp = startTimestampOfPacket;
                }

                // Before adjusting the value, check if we need to.
                if (endTimestampOfPacket > LastSampleTimestamp)
                {
                    // For example, with a last sample at 500 and a packet ending at 450,
                    // LastSampleTimestamp stays at 500.
                    LastSampleTimestamp = endTimestampOfPacket;
                }
            }
            else
            {
                // The first packet sets both ends as given, without checking that the start is
                // before the end.
                FirstSampleTimestamp = startTimestampOfPacket;
                LastSampleTimestamp = endTimestampOfPacket;
            }
        }
    }
}
