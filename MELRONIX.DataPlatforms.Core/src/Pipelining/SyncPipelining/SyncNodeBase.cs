using MELRONIX.DataPlatforms.Core.Pipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// What every synchronous node shares: the bus of the pipeline it belongs to.
    /// </summary>
    public abstract class SyncNodeBase
    {
        protected SyncNodeBase(MessageBus bus)
        {
            Bus = bus;
        }

        /// <summary>
        /// Set when the node is chained into a pipeline, unless it was given one.
        /// </summary>
        public MessageBus Bus { get; internal set; }

        protected void Publish<T>(T message)
        {
            Bus?.Publish(message);
        }
    }
}
