using System;
using MELRONIX.DataPlatforms.Core.Pipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// Step of a synchronous pipeline: Process takes the input and hands any output to Next, which
    /// the builder sets to the following node.
    /// </summary>
    public abstract class SyncNode<TInput, TOutput> : SyncNodeBase
    {
        protected SyncNode(MessageBus bus) : base(bus)
        {
        }

        public Action<TOutput> Next { get; internal set; }

        public abstract void Process(TInput input);
    }
}
