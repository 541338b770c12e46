/*
 * Immutable channel record: the constructor rejects a null name and stores the id, name, interval,
 * data type, data source and the in-memory and read-only flags, and each property returns its
 * stored value unchanged.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ChannelImpl : Channel
    {
        private readonly uint id;
        private readonly string name;
        private readonly long interval;
        private readonly DataType dataType;
        private readonly ChannelDataSource dataSource;
        private readonly bool inMemory;
        private readonly bool readOnly;

        internal ChannelImpl(
            uint id, string name, long interval, DataType dataType, ChannelDataSource dataSource,
            bool inMemory, bool readOnly)
        {
            // Only the name is validated; the id, interval and enum values are stored as given,
            // including zero or negative intervals.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.id = id;
            this.name = name;
            this.interval = interval;
            this.dataType = dataType;
            this.dataSource = dataSource;
            this.inMemory = inMemory;
            this.readOnly = readOnly;
        }

        public override uint Id => id;

        public override string Name => name;

        public override long Interval => interval;

        public override DataType DataType => dataType;

        public override ChannelDataSource DataSource => dataSource;

        public override bool InMemory => inMemory;

        public override bool ReadOnly => readOnly;
    }
}
