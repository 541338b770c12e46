using System;
using MELRONIX.DataPlatforms.Core.Pipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// A built pipeline: Execute runs the input through the chain on the calling thread, and the
    /// pipeline's bus carries messages between the nodes and outside subscribers.
    /// </summary>
    public class SyncPipelineExecutor<TInput>
    {
        private readonly MessageBus bus;
        private readonly Action<TInput> entry;

        internal SyncPipelineExecutor(string name, MessageBus bus, Action<TInput> entry)
        {
            Name = name;
            this.bus = bus;
            this.entry = entry;
        }

        public string Name { get; }

        public void Execute(TInput input)
        {
            entry(input);
        }

        public void Subscribe<TMessage>(Action<TMessage> handler)
        {
            bus.Subscribe(handler);
        }

        public void Publish<TMessage>(TMessage message)
        {
            bus.Publish(message);
        }

        /// <summary>
        /// Wraps the whole pipeline as a leaf node, so another pipeline can end in it.
        /// </summary>
        public SyncLeafNode<TInput> ToNode()
        {
            return new ExecutorLeafNode(this);
        }

        private sealed class ExecutorLeafNode : SyncLeafNode<TInput>
        {
            private readonly SyncPipelineExecutor<TInput> executor;

            public ExecutorLeafNode(SyncPipelineExecutor<TInput> executor) : base(executor.bus)
            {
                this.executor = executor;
            }

            public override void Process(TInput input)
            {
                executor.Execute(input);
            }
        }
    }
}
