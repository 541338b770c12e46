/*
 * Builds the source time series data sets for a function's inputs from a session and a map of
 * input parameters to data access objects. It works between a start and an end time, using the
 * calculation mode info, the sample count, the range limit and the step direction.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface ISourceTimeSeriesDataBuilder
    {
        IReadOnlyList<ITimeSeriesData> BuildSourceTimeSeriesData(ISession session, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap, ICalculationModeInfo calculationModeInfo
            , int requestedNumberOfSamples, long startTime, long endTime, bool limitByTimeRange, StepDirection stepDirection);
    }
}
