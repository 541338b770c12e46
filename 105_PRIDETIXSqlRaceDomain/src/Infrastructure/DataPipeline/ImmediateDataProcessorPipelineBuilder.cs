using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Pipelines of a parameter whose data stays in the file a session was loaded from: the
    /// immediate data processor reads the samples straight from the file, for data and sample
    /// requests alike.
    /// </summary>
    internal sealed class ImmediateDataProcessorPipelineBuilder : PipelineBuilderBase
    {
        private readonly IDataProcessor immediateDataProcessor;

        public ImmediateDataProcessorPipelineBuilder(IChannelDataReader channelDataReader, IDataProcessor immediateDataProcessor)
            : base(channelDataReader)
        {
            this.immediateDataProcessor = immediateDataProcessor;
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForData()
        {
            yield return immediateDataProcessor;
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForSamples()
        {
            yield return immediateDataProcessor;
        }
    }
}
