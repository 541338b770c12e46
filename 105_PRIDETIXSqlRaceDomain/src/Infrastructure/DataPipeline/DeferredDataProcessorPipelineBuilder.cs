/*
 * Pipeline builder that uses the same source access stages as DataProcessorPipelineBuilder and
 * also adds the deferred data provider as the stage after resampling.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal sealed class DeferredDataProcessorPipelineBuilder : PipelineBuilderBase, IDeferredDataProcessorPipelineBuilder
    {
        /// <summary>
        /// The provider is itself an IDataProcessor, so it is placed directly into the pipeline.
        /// </summary>
        private readonly IDeferredDataProvider deferredDataProvider;

        public DeferredDataProcessorPipelineBuilder(IChannelDataReader channelDataReader, IDeferredDataProvider deferredDataProvider)
            : base(channelDataReader)
        {
            this.deferredDataProvider = deferredDataProvider;
        }

        /// <summary>
        /// The same provider instance is yielded on each enumeration; no new stage is created.
        /// </summary>
        protected override IEnumerable<IDataProcessor> CreatePostResamplingStage()
        {
            yield return deferredDataProvider;
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForData()
        {
            yield return GetDataStage();
        }

        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForSamples()
        {
            yield return GetSamplesStage();
        }
    }
}
