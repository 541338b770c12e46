using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Builds the pipelines of a data access object in the base order: the source access stages
    /// that derived builders choose (for data or for samples), then the post-resampling stages
    /// (none unless a derived builder adds them). The pipelines for data are keyed by whether
    /// sub-sampled channels are used; the channels are chosen per request, so both keys get the
    /// same stages.
    /// </summary>
    internal abstract class PipelineBuilderBase : IDataProcessorPipelineBuilder
    {
        private bool disposed;

        protected PipelineBuilderBase(IChannelDataReader channelDataReader)
        {
            ChannelDataReader = channelDataReader;
        }

        protected IChannelDataReader ChannelDataReader { get; private set; }

        public IDictionary<bool, IDataProcessorPipeline> BuildForData()
        {
            return new Dictionary<bool, IDataProcessorPipeline>
            {
                [false] = Build(CreateSourceAccessStageForData()),
                [true] = Build(CreateSourceAccessStageForData())
            };
        }

        public IDictionary<bool, IDataProcessorPipeline> BuildAllForMinMaxData()
        {
            return BuildForData();
        }

        public IDictionary<bool, IDataProcessorPipeline> BuildAllForMinMaxMeanData()
        {
            return BuildForData();
        }

        public IDataProcessorPipeline BuildForSamples()
        {
            return Build(CreateSourceAccessStageForSamples());
        }

        public IDataProcessorPipeline BuildForReversedSamples()
        {
            return Build(CreateSourceAccessStageForSamples());
        }

        public IDataProcessorPipeline BuildForStatistics()
        {
            return Build(CreateSourceAccessStageForSamples());
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            ChannelDataReader = null;
        }

        /// <summary>
        /// Stages that read the source samples for data (resampled) requests.
        /// </summary>
        protected abstract IEnumerable<IDataProcessor> CreateSourceAccessStageForData();

        /// <summary>
        /// Stages that read the source samples for sample and statistics requests.
        /// </summary>
        protected abstract IEnumerable<IDataProcessor> CreateSourceAccessStageForSamples();

        /// <summary>
        /// Stages that run on the samples once they are read.
        /// </summary>
        protected virtual IEnumerable<IDataProcessor> CreatePostResamplingStage()
        {
            return Enumerable.Empty<IDataProcessor>();
        }

        /// <summary>
        /// Reads the channels' samples around the requested range.
        /// </summary>
        protected IDataProcessor GetDataStage()
        {
            return new ChannelSourceDataStage(ChannelDataReader, true);
        }

        /// <summary>
        /// Reads the channels' samples in the requested range.
        /// </summary>
        protected IDataProcessor GetSamplesStage()
        {
            return new ChannelSourceDataStage(ChannelDataReader, false);
        }

        private IDataProcessorPipeline Build(IEnumerable<IDataProcessor> sourceAccessStages)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            var pipeline = new DataProcessorPipeline();
            pipeline.AddStages(sourceAccessStages);
            pipeline.AddStages(CreatePostResamplingStage());
            return pipeline;
        }
    }
}
