using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Builds the aligned input for one function run.
    /// </summary>
    internal interface IFunctionInputGenerator
    {
        /// <summary>
        /// Generates a <see cref="IFunctionInput"/> instance appropriate for the input parameters and time range.
        /// </summary>
        /// <param name="session">The <see cref="Session"/> object to use for the results.</param>
        /// <param name="executionContext">The <see cref="IExecutionContext"/> to use for the results.</param>
        /// <param name="inputParameterPdaMap">Requested input parameters mapped to their respective <see cref="ParameterDataAccessBase"/>.</param>
        /// <param name="calculationModeInfo">The <see cref="ICalculationModeInfo"/> describing the calculation mode of the input parameters.</param>
        /// <param name="requestedNumberOfSamples">The number of samples requested.</param>
        /// <exception cref="ConstantNotFoundException">Thrown when a Constant cannot be found within the context of the function.</exception>
        IFunctionInput GenerateFor(ISession session, IExecutionContext executionContext, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap
            , TimeRange timeRange, StepDirection stepDirection, ICalculationModeInfo calculationModeInfo, int requestedNumberOfSamples, bool limitByTimeRange);
    }
}
