using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Source data context of a scalar parameter. Its channel's value covers the whole session
    /// (the scalar data provider reports the session's time range for it) and has no sample
    /// interval, so the channel facts come out of the channel reader as for any parameter.
    /// </summary>
    internal sealed class ScalarParameterSourceDataContext : SourceDataContext
    {
        public ScalarParameterSourceDataContext(IChannelDataReader channelDataReader, IChannelSelector channelSelector, IDataProcessorPipelineBuilder pipelineBuilder)
            : base(channelDataReader, channelSelector, pipelineBuilder)
        {
        }
    }
}
