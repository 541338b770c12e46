namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Builds a channel.
    /// </summary>
    public sealed class ChannelBuilder
    {
        /// <summary>
        /// Name is stored separately and left null until set, so the default name can follow later
        /// changes to the id.
        /// </summary>
        private uint id;
        private string name;
        private long interval;
        private DataType dataType;
        private ChannelDataSource dataSource;
        private bool inMemory;
        private bool readOnly;

        /// <summary>
        /// Creates a new channel builder.
        /// </summary>
        /// <param name="id">The channel id.</param>
        /// <param name="interval">The capture interval.</param>
        /// <param name="dataType">The channel data type.</param>
        /// <param name="dataSource">The channel data source.</param>
        public ChannelBuilder(uint id, long interval, DataType dataType, ChannelDataSource dataSource)
        {
            // Name, InMemory and ReadOnly are not set here; they start as null, false and false.
            this.id = id;
            this.interval = interval;
            this.dataType = dataType;
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Gets or sets the channel ID.
        /// </summary>
        public uint Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Gets or sets the channel name. If no name is set,
        /// the <see cref="Id"/> is converted to a hexadecimal string
        /// and used as the name.
        /// </summary>
        public string Name
        {
            // Without a set name, the id is formatted as at least four uppercase hex digits, e.g.
            // id 255 gives "00FF" and id 74565 gives "12345".
            get => name ?? id.ToString("X4");
            set => name = value;
        }

        /// <summary>
        /// Gets whether the channel has a default name.
        /// </summary>
        public bool HasDefaultName => name == null;

        /// <summary>
        /// Gets or sets the capture interval in microseconds.
        /// </summary>
        public long Interval
        {
            get => interval;
            set => interval = value;
        }

        /// <summary>
        /// Gets or sets the data type.
        /// </summary>
        public DataType DataType
        {
            get => dataType;
            set => dataType = value;
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public ChannelDataSource DataSource
        {
            get => dataSource;
            set => dataSource = value;
        }

        /// <summary>
        /// Gets or sets whether the channel is available only in memory.
        /// </summary>
        public bool InMemory
        {
            get => inMemory;
            set => inMemory = value;
        }

        /// <summary>
        /// Gets or sets whether the channel is read-only (for plotting).
        /// </summary>
        public bool ReadOnly
        {
            get => readOnly;
            set => readOnly = value;
        }
    }
}
