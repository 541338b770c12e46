using MELRONIX.DataPlatforms.Core.Pipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// Last step of a synchronous pipeline; it hands nothing on.
    /// </summary>
    public abstract class SyncLeafNode<TInput> : SyncNodeBase
    {
        protected SyncLeafNode(MessageBus bus) : base(bus)
        {
        }

        public abstract void Process(TInput input);
    }
}
