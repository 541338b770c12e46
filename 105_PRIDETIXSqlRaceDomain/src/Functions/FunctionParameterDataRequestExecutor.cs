/*
 * Turns a parameter data request into a function execution by passing every argument to the
 * injected executor, except the request type and sample count, which it folds into one maximum
 * count.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    using System.Collections.Generic;
    using Infrastructure.Enumerators;
    using RequestType = PRIDETIX.SqlRace.Enumerators.RequestType;

    internal sealed class FunctionParameterDataRequestExecutor : IFunctionParameterDataRequestExecutor
    {
        private readonly IFunctionExecutor functionExecutor;

        public FunctionParameterDataRequestExecutor(IFunctionExecutor functionExecutor)
        {
            this.functionExecutor = functionExecutor;
        }

        public IFunctionOutput Execute(
            IFunctionObject function,
            ISession session,
            IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap,
            TimeRange timeRange,
            StepDirection stepDirection,
            int requestedNumberOfSamples,
            bool limitByTimeRange,
            RequestType requestType,
            IFunctionExecutionToken executionToken)
        {
            // Only a SpecificNumber request with a positive count limits the samples. Any other
            // request type, or a zero or negative count, means no limit: for example,
            // SpecificNumber with 0 gives int.MaxValue.
            int requestedCount = requestType == RequestType.SpecificNumber && requestedNumberOfSamples > 0
                                     ? requestedNumberOfSamples
                                     : int.MaxValue;
            return functionExecutor.Execute(
                function,
                session,
                inputParameterPdaMap,
                timeRange,
                stepDirection,
                requestedCount,
                limitByTimeRange,
                executionToken);
        }
    }
}
