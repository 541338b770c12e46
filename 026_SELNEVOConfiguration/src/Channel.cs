using System;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
    /// <summary>
    /// Represents a channel.
    /// </summary>
    public abstract class Channel
    {
        /// <summary>
        /// Creates a channel object.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="interval"></param>
        /// <param name="dataType"></param>
        /// <param name="dataSource"></param>
        /// <param name="inMemory"></param>
        /// <param name="readOnly"></param>
        /// <returns></returns>
        public static Channel Create(uint id, string name, long interval, DataType dataType, ChannelDataSource dataSource, bool inMemory, bool readOnly)
        {
            // All values go through without checks, so a zero interval or a null name is stored as
            // supplied.
            return new ChannelImpl(id, name, interval, dataType, dataSource, inMemory, readOnly);
        }

        /// <summary>
        /// The numeric ID of the channel.
        /// </summary>
        public abstract uint Id { get; }

        /// <summary>
        /// The name of the channel.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The interval of the channel data.
        /// </summary>
        public abstract Int64 Interval { get; }

        /// <summary>
        /// The data type 
        /// </summary>
        public abstract DataType DataType { get; }

        /// <summary>
        /// Where the data comes from (e.g. internal or external)
        /// </summary>
        public abstract ChannelDataSource DataSource { get; }

        /// <summary>
        /// Determines if this channel's data is telemetered.
        /// </summary>
        public abstract bool InMemory { get; }

        /// <summary>
        /// Determines if this channel is read-only.
        /// </summary>
        public abstract bool ReadOnly { get; }

    }

    /// <summary>
    /// Defines a range of channel Ids.
    /// </summary>
    public struct ChannelIdRange
    {
        /// <summary>
        /// The constructor does not require the minimum to be at most the maximum, so a reversed
        /// range can be built and must be handled by whatever uses it.
        /// </summary>
        readonly uint minimumId;
        readonly uint maximumId;

        /// <summary>
        /// Creates an ID range.
        /// </summary>
        /// <param name="minimumId"></param>
        /// <param name="maximumId"></param>
        public ChannelIdRange(uint minimumId, uint maximumId)
        {
            // Both bounds are stored as given; the type itself does not say whether the maximum is
            // included in the range.
            this.minimumId = minimumId;
            this.maximumId = maximumId;
        }

        /// <summary>
        /// The minimum channel Id in the range.
        /// </summary>
        public uint MinimumId
        {
            get { return minimumId; }
        }

        /// <summary>
        /// The maximum channel Id in the range.
        /// </summary>
        public uint MaximumId
        {
            get { return maximumId; }
        }
    }
}
