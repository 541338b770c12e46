/*
 * Strategy that answers data requests for a function's output parameters. It is set up through its
 * Session and SessionFunction properties and through Initialize with its definition, and it serves
 * data through OnDataRequest.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionExecutionStrategy
    {
        ISession Session { get; set; }
        ISessionFunction SessionFunction { get; set; }
        
        void Initialize(IFunctionExecutionStrategyDefinition functionExecutionStrategyDef);
        
        /// <summary>
        /// Unlike ISessionFunction.ExecuteForParameterOver, this also takes a RequestType and
        /// returns an IDataResult.
        /// </summary>
        IDataResult OnDataRequest(string outputParameterId, TimeRange timeRange, StepDirection stepDirection, int requestedNumberOfSamples, bool limitByTimeRange, RequestType requestType, IFunctionExecutionToken executionToken);
    }
}
