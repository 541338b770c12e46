// Stand-in for CoreWCF.Channels.Binding (CoreWCF.Primitives): the settings an endpoint's transport is configured with.
using System;

namespace CoreWCF.Channels
{
    public abstract class Binding
    {
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);

        public long MaxReceivedMessageSize { get; set; } = 65536;

        public int MaxBufferSize { get; set; } = 65536;

        public long MaxBufferPoolSize { get; set; } = 524288;
    }
}
