using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Builds the pipelines of parameters whose data a deferred data provider computes on demand.
    /// </summary>
    internal interface IDeferredDataProcessorPipelineBuilder : IDataProcessorPipelineBuilder
    {
    }
}
