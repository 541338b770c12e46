/*
 * A function bound to a session that answers per output parameter with an executed, empty or
 * pending data result. It can also queue deferred execution over a time range.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface ISessionFunction
    {
        IDataResult EmptyDataResultForParameter(string outputParameterId);
        IDataResult ExecuteForParameterOver(string outputParameterId, TimeRange timeRange, StepDirection stepDirection, int requestedNumberOfSamples
            , bool limitByTimeRange, IFunctionExecutionToken executionToken);
        /// <summary>
        /// The pending result takes only a parameter and a range, with no sample count, direction
        /// or token.
        /// </summary>
        IDataResult PendingDataResultForParameterOver(string outputParameterId, TimeRange timeRange);

        void QueueDeferredExecutionOver(TimeRange timeRange);
    }
}
