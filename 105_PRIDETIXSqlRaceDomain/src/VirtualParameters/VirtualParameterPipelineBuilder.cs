using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Pipelines of a virtual parameter: the source access stage computes the samples from the
    /// source parameters instead of reading channels.
    /// </summary>
    internal sealed class VirtualParameterPipelineBuilder : PipelineBuilderBase, IDataProcessorPipelineBuilder
    {
        private readonly string identifier;
        private readonly string functionCode;
        private readonly Session session;
        private readonly IVirtualTemplate function;
        /// <summary>
        /// Stored as given, not copied. Every processor receives this same sequence.
        /// </summary>
        private readonly IEnumerable<ParameterDataAccessBase> sourcePdas;
        private readonly ISampleArrayFactory sampleArrayFactory;

        public VirtualParameterPipelineBuilder(string identifier, string functionCode, IChannelDataReader channelDataReader, Session session,
            IVirtualTemplate function, IEnumerable<ParameterDataAccessBase> sourcePdas, ISampleArrayFactory sampleArrayFactory)
            : base(channelDataReader)
        {
            this.identifier = identifier;
            this.functionCode = functionCode;
            this.session = session;
            this.function = function;
            this.sourcePdas = sourcePdas;
            this.sampleArrayFactory = sampleArrayFactory;
        }

        /// <summary>
        /// Each call builds a new processor, so no two pipelines share one.
        /// </summary>
        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForData()
        {
            yield return CreateProcessor();
        }

        /// <summary>
        /// Same processor type as the data stage. Sample pipelines also compute rather than read
        /// channels.
        /// </summary>
        protected override IEnumerable<IDataProcessor> CreateSourceAccessStageForSamples()
        {
            yield return CreateProcessor();
        }

        private VirtualParameterProcessor CreateProcessor()
        {
            return new VirtualParameterProcessor(identifier, functionCode, session, function, sourcePdas, sampleArrayFactory);
        }
    }
}
