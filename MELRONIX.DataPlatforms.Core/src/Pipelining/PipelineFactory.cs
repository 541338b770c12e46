using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;

namespace MELRONIX.DataPlatforms.Core.Pipelining
{
    /// <summary>
    /// Starts building pipelines: nodes are chained with Then and closed with ThenLeaf.
    /// </summary>
    public static class PipelineFactory
    {
        /// <summary>
        /// Without a bus the pipeline gets its own; the nodes and the executor share it.
        /// </summary>
        public static SyncPipelineBuilder<TInput, TInput> CreateSync<TInput>(string name, MessageBus bus = null)
        {
            return SyncPipelineBuilder<TInput, TInput>.Start(name, bus ?? new MessageBus());
        }
    }
}
