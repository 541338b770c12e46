using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A stream of samples of one data type, sampled at Interval (nanoseconds; 0 for row data),
    /// that parameters read their values from.
    /// </summary>
    [Serializable]
    public class Channel : IChannel, Infrastructure.Interfaces.IChannel
    {
        public Channel(uint channelId, string name, long interval, DataType dataType, ChannelDataSourceType dataSource)
            : this(channelId, name, interval, dataType, dataSource, string.Empty, false)
        {
        }

        public Channel(uint channelId, string name, long interval, DataType dataType, ChannelDataSourceType dataSource, string parameterChannelKey)
            : this(channelId, name, interval, dataType, dataSource, parameterChannelKey, false)
        {
        }

        /// <summary>
        /// A channel read back through 105's own enumerations (stored data): the stored numbers are
        /// kept.
        /// </summary>
        internal Channel(uint channelId, string name, long interval, Enumerators.DataType dataType, Enumerators.ChannelDataSourceType dataSource)
            : this(channelId, name, interval, (DataType)(byte)dataType, (ChannelDataSourceType)(int)dataSource, string.Empty, false)
        {
        }

        public Channel(uint channelId, string name, long interval, DataType dataType, ChannelDataSourceType dataSource, string parameterChannelKey, bool inMemory)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (interval < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(interval), "interval cannot be negative");
            }

            Id = channelId;
            Name = name;
            Interval = interval;
            DataType = dataType;
            DataSource = dataSource;
            ParameterChannelKey = parameterChannelKey ?? string.Empty;
            InMemory = inMemory;
        }

        public uint Id { get; internal set; }

        public int SessionId { get; set; }

        public string Name { get; }

        public long Interval { get; }

        public DataType DataType { get; }

        public ChannelDataSourceType DataSource { get; }

        public string ParameterChannelKey { get; internal set; }

        public bool InMemory { get; }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// The session context the channel was loaded under, set by the repository that read it.
        /// </summary>
        internal ISessionContext SessionContext { get; set; }

        /// <summary>
        /// The data stores see the channel through 105's own enumerations; the numbers are the
        /// stored ones (see PRIDETIX.SqlRace.Enumerators).
        /// </summary>
        SessionContext Infrastructure.Interfaces.IChannel.SessionContext
        {
            get => SessionContext as SessionContext;
            set => SessionContext = value;
        }

        Enumerators.DataType Infrastructure.Interfaces.IChannel.DataType => (Enumerators.DataType)(byte)DataType;

        Enumerators.ChannelDataSourceType Infrastructure.Interfaces.IChannel.DataSource => (Enumerators.ChannelDataSourceType)(int)DataSource;

        public int SampleSizeInBytes => GetSampleSizeInBytes(DataType);

        internal static int GetSampleSizeInBytes(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Unsigned8Bit:
                case DataType.Signed8Bit:
                    return 1;
                case DataType.Unsigned16Bit:
                case DataType.Signed16Bit:
                    return 2;
                case DataType.Unsigned32Bit:
                case DataType.Signed32Bit:
                case DataType.FloatingPoint32Bit:
                    return 4;
                case DataType.TripleFloatingPoint32Bit:
                    return 12;
                case DataType.Double64Bit:
                    return 8;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, "unknown data type");
            }
        }

        /// <summary>
        /// A copy whose id is moved by channelIdOffset, for configuration sets loaded at an
        /// offset.
        /// </summary>
        public IChannel CreateCopy(uint channelIdOffset)
        {
            return new Channel(Id + channelIdOffset, Name, Interval, DataType, DataSource, ParameterChannelKey, InMemory)
            {
                ReadOnly = ReadOnly,
                SessionId = SessionId,
                SessionContext = SessionContext
            };
        }

        public override string ToString()
        {
            return $"Id: {Id}, Name: {Name}, Interval: {Interval}, DataType: {DataType}, DataSource: {DataSource}";
        }
    }
}
