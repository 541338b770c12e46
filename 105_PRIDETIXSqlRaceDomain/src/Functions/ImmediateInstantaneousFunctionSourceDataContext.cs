using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Source facts of a function output that is computed sample by sample as it is read, from the
    /// channels of the function's inputs.
    /// </summary>
    internal sealed class ImmediateInstantaneousFunctionSourceDataContext : SourceDataContext
    {
        public ImmediateInstantaneousFunctionSourceDataContext(string functionParameterId, IFunctionObject function,
            IChannelDataReader channelDataReader, IChannelSelector channelSelector, IDataProcessorPipelineBuilder pipelineBuilder)
            : base(channelDataReader, channelSelector, pipelineBuilder)
        {
            FunctionParameterId = functionParameterId;
            Function = function;
        }

        public string FunctionParameterId { get; }

        public IFunctionObject Function { get; }
    }
}
