using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Makes function input for one calculation mode.
    /// </summary>
    internal interface IFunctionInputSamplesProcessor
    {
        /// <summary>
        /// The <see cref="CalculationMode"/> that this type of input samples processor generates. 
        /// This is used to allow a processor to be chosen for a given <see cref="CalculationMode"/>.
        /// </summary>
        CalculationMode CalculationMode { get; }
        
        /// <summary>
        /// Generates a function input instance for the provided set of time series data of a given parameter within the provided time range.
        /// </summary>
        /// <param name="executionContext">The <see cref="IExecutionContext"/> to use for the results.</param>
        /// <param name="timeSeriesDataSets">The one or many sets of input time series data.</param>
        /// <param name="calculationModeInfo">The <see cref="ICalculationModeInfo"/> describing the calculation mode of the
        /// input parameters.</param>
        /// <param name="maximumNumberOfTimestamps">The number of requested samples.</param>
        /// <param name="executionStartTime">The requested start time of the session execution.</param>
        /// <param name="executionEndTime">The requested end time of the session execution.</param>
        /// <param name="stepDirection">Describes the step direction to apply when locating samples for the time range.</param>
        /// <exception cref="ConstantNotFoundException">Thrown when a Constant cannot be found within the context of the function.</exception>
        IFunctionInput GenerateFunctionInputFor(IExecutionContext executionContext, IReadOnlyList<ITimeSeriesData> timeSeriesDataSets,
            ICalculationModeInfo calculationModeInfo, int maximumNumberOfTimestamps, long executionStartTime, long executionEndTime,
            StepDirection stepDirection);
    }
}
