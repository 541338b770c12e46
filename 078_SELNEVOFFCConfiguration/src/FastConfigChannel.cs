/*
 * Presents a protobuf Channel message as a Channel by reading each value from the message on every
 * access. InMemory and ReadOnly are fixed at false and do not depend on the message.
 */
using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal sealed class FastConfigChannel : Channel
    {
        private readonly Format.Protobuf.Channel apbChannel;

        internal FastConfigChannel(Format.Protobuf.Channel apbChannel)
        {
            this.apbChannel = apbChannel;
        }

        public override uint Id
        {
            get => this.apbChannel.Id;
        }

        public override string Name
        {
            get => this.apbChannel.Name;
        }

        public override long Interval
        {
            get => (long)this.apbChannel.Interval;
        }

        public override DataType DataType
        {
            // Numeric enum casts: a number with no matching DataType or ChannelDataSource member
            // passes through without error, and the same holds for DataSource below.
            get => (DataType)this.apbChannel.DataType;
        }

        public override ChannelDataSource DataSource
        {
            get => (ChannelDataSource)this.apbChannel.DataSource;
        }

        public override bool InMemory
        {
            get => false;
        }

        public override bool ReadOnly
        {
            get => false;
        }
    }
}
