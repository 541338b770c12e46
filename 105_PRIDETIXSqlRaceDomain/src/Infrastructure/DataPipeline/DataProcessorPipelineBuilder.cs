/*
 * Pipeline builder whose source access stages read channel data and samples through the base
 * class's GetDataStage and GetSamplesStage, with one stage each.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal class DataProcessorPipelineBuilder : PipelineBuilderBase, IDataProcessorPipelineBuilder
    {
        public DataProcessorPipelineBuilder(IChannelDataReader channelDataReader)
            : base(channelDataReader)
        {
        }

        /// <summary>
        /// Yields one stage lazily, so GetDataStage runs only when the base class enumerates the
        /// result.
        /// </summary>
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
