using System;
using MELRONIX.DataPlatforms.Core.Pipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// Chains nodes: each Then links the previous node's output to the new node's Process.
    /// </summary>
    public class SyncPipelineBuilder<TInput, TCurrent>
    {
        private readonly string name;
        private readonly MessageBus bus;
        private readonly Action<TInput> entry;
        private readonly Action<Action<TCurrent>> connect;

        private SyncPipelineBuilder(string name, MessageBus bus, Action<TInput> entry, Action<Action<TCurrent>> connect)
        {
            this.name = name;
            this.bus = bus;
            this.entry = entry;
            this.connect = connect;
        }

        internal static SyncPipelineBuilder<TInput, TInput> Start(string name, MessageBus bus)
        {
            // Until a node is added, the entry is whatever the first node becomes.
            Action<TInput> first = null;
            // The entry reads first when it is called, not when it is built, so it reaches the
            // node linked later. Calling it before any node is added hits a null delegate.
            return new SyncPipelineBuilder<TInput, TInput>(name, bus, input => first(input), next => first = next);
        }

        public SyncPipelineBuilder<TInput, TOutput> Then<TOutput>(SyncNode<TCurrent, TOutput> node)
        {
            // A node keeps a bus already set on it; only an unset one takes the pipeline's.
            node.Bus ??= bus;
            connect(node.Process);
            // The next builder's connect sets this node's Next, so the following Then or ThenLeaf
            // is fed from this node.
            return new SyncPipelineBuilder<TInput, TOutput>(name, bus, entry, next => node.Next = next);
        }

        public SyncPipelineExecutor<TInput> ThenLeaf(SyncLeafNode<TCurrent> node)
        {
            node.Bus ??= bus;
            connect(node.Process);
            // The executor gets the entry delegate, which calls the first node's Process.
            return new SyncPipelineExecutor<TInput>(name, bus, entry);
        }
    }
}
