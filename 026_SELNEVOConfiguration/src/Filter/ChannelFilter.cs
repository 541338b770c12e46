/*
 * Wraps another Channel and forwards each overridden property to it, so a subclass can replace
 * just the properties it needs to change.
 */
using System;

namespace SELNEVO.Configuration.Filter
{
    public abstract class ChannelFilter : Channel
    {
        private readonly Channel channel;

        protected ChannelFilter(Channel channel)
        {
            // Null is rejected at construction so the forwarding properties never dereference a
            // missing channel.
            this.channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        public override uint Id => channel.Id;

        public override string Name => channel.Name;

        public override long Interval => channel.Interval;

        public override DataType DataType => channel.DataType;

        public override ChannelDataSource DataSource => channel.DataSource;

        public override bool InMemory => channel.InMemory;

        public override bool ReadOnly => channel.ReadOnly;
    }
}
