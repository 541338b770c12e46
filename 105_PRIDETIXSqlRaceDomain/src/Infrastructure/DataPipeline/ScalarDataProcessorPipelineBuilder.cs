using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Pipelines of a scalar parameter: its one value has no time of its own, so data requests
    /// read it as sample requests do, without widening the range.
    /// </summary>
    internal sealed class ScalarDataProcessorPipelineBuilder : PipelineBuilderBase
    {
        public ScalarDataProcessorPipelineBuilder(IChannelDataReader channelDataReader)
            : base(channelDataReader)
        {
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForData()
        {
            yield return GetSamplesStage();
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForSamples()
        {
            yield return GetSamplesStage();
        }
    }
}
