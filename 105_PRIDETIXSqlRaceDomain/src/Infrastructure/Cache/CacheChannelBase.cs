using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// Base class for transient and non-transient data stream and event cache channels.
    /// </summary>
    abstract class CacheChannelBase : ICacheChannel
    {
        #region Constructor

        /// <summary>
        /// Construct a new CacheChannelBase.
        /// </summary>
        /// <param name="channel">The channel to wrap.</param>
        /// <param name="context">The session context for the channel.</param>
        protected CacheChannelBase (IChannel channel, ISessionContext context)
        { 
            // Channel properties are copied once here, so later reads through this facade do not
            // go back to the wrapped channel.
            this.channel = channel;
            this.channelId = channel.Id;
            this.channelInMemory = channel.InMemory;
            this.channelDataType = channel.DataType;
            this.channelDataSource = channel.DataSource;
            this.channelInterval = channel.Interval;
            this.channelSampleSizeInBytes = channel.SampleSizeInBytes;
            this.sessionContext = context;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether this instance is dirty.
        /// </summary>
        /// <value>True if the channel is dirty.</value>
        public bool IsDirty {get; private set;}
        
        
        /// <summary>
        /// Clears the channels dirty flag.
        /// </summary>
        public void ClearDirty()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Gets the channel timestamp.
        /// </summary>
        /// <value>The channel timestamp.</value>
        public abstract long CoverageCursor { get; }

        /// <summary>
        /// Gets the sample count.
        /// </summary>
        /// <returns>Returns the sample count</returns>
        public abstract long GetSampleCount();

        #endregion

        #region Public Properties

        public long? FirstSampleTimestamp
        {
            get
            {
                return this.firstSampleTimestamp;
            }
        }

        /// <summary>
        /// Gets the last sample timestamp.
        /// </summary>
        public long?  LastSampleTimestamp
        {
            get
            {
                return this.lastSampleTimestamp;
            }

        }


        #endregion

        #region Internal Methods
        
        /// <summary>
        /// Gets the channel.
        /// </summary>
        internal IChannel Channel
        {
            get
            {
                return this.channel;
            }
        }

        #endregion

        #region IChannel Facade

        /// <summary>
        /// Gets the unique identifier of this channel.
        /// </summary>
        /// <value>The unique channel identifier.</value>
        public uint Id
        {
            get
            {
                return this.channelId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this channel is stored in memory.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in memory; otherwise, <c>false</c>.
        /// </value>
        public bool InMemory
        {
            get
            {
                return this.channelInMemory;
            }
        }


        /// <summary>
        /// Returns the SessionContext this channel belongs to
        /// </summary>
        public ISessionContext SessionContext
        {
            get
            {
                return this.sessionContext;
            }

        }

        /// <summary>
        /// Gets the data type of the samples stored in this channel.
        /// </summary>
        /// <value>The data type of the samples stored in this channel.</value>
        public DataType DataType
        {
            get
            {
                return this.channelDataType;
            }
        }

        /// <summary>
        /// Gets a value describing where the data stored in this channel originated
        /// </summary>
        /// <value>The data source type.</value>
        public ChannelDataSourceType DataSource
        {
            get
            {
                return this.channelDataSource;
            }
        }

        #region Non Data Stream Channel specific Methods and Properties

        /// <summary>
        /// Gets the time interval between channel samples in nanoseconds.
        /// </summary>
        /// <value>The time interval between channel samples.</value>
        public long Interval
        {
            get 
            {
                return this.channelInterval;
            }
        }

        /// <summary>
        /// Gets the size of the channel data sample in bytes.
        /// </summary>
        /// <value>The size of the channel data sample in bytes.</value>
        public int SampleSizeInBytes
        {
            get
            {
                return this.channelSampleSizeInBytes;
            }
        }

        #endregion


        #endregion


        #region Private Members

        /// <summary>
        /// Both stay null until the first call to UpdateChannelTimestamps, which always sets them
        /// together.
        /// </summary>
        private long? firstSampleTimestamp;
        private long? lastSampleTimestamp;

        /// <summary>
        /// Counts data changes through IncrementDataChangedCounter; it is never reset here.
        /// </summary>
        private int dataChangedCounter;
        private IChannel channel;
        private ISessionContext sessionContext;

        private uint channelId;
        private bool channelInMemory;
        private DataType channelDataType;
        private ChannelDataSourceType channelDataSource;
        private long channelInterval;
        private int channelSampleSizeInBytes;

        #endregion

        #region Implementation of ICacheChannel

        /// <summary>
        /// Returns a value indicating whether the channel has any cached data.
        /// </summary>
        public bool HasChannelData { get; private set; }

        /// <summary>
        /// Gets the dataChangedCounter.
        /// </summary>
        /// <returns>Returns the dataChangedCounter</returns>
        public virtual int GetDataChangedCounter()
        {
            return this.dataChangedCounter;
        }


        /// <summary>
        /// Increments the dataChangedCounter.
        /// </summary>
        public virtual void IncrementDataChangedCounter()
        {
            this.dataChangedCounter++;
        }
        #endregion

        /// <summary>
        /// Updates the channel timestamps.
        /// </summary>
        /// <param name="startTimestampOfPacket">The start timestamp for the packet.</param>
        /// <param name="endTimestampOfPacket">The end timestamp for the packet.</param>
        public void UpdateChannelTimestamps(long startTimestampOfPacket, long endTimestampOfPacket)
        {
            // Set on every call, even when the range does not change.
            HasChannelData = true;

            if (this.firstSampleTimestamp.HasValue)
            {

                // The HasValue checks always pass inside this branch, because both timestamps are
                // set together.
                if (startTimestampOfPacket < this.firstSampleTimestamp.GetValueOrDefault() &&
                    this.firstSampleTimestamp.HasValue)
                {
                    this.firstSampleTimestamp = startTimestampOfPacket;
                    this.IsDirty = true;
                }

                if (endTimestampOfPacket > this.lastSampleTimestamp.GetValueOrDefault() &&
                    this.lastSampleTimestamp.HasValue)
                {
                    this.lastSampleTimestamp = endTimestampOfPacket;
                    this.IsDirty = true;
                }
            }
            else
            {
                // The first packet sets the range directly, whatever its bounds are.
                this.firstSampleTimestamp = startTimestampOfPacket;
                this.lastSampleTimestamp = endTimestampOfPacket;
                this.IsDirty = true;
            }
        }
    }
}
