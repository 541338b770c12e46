using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Interface defining the behaviour of classes that accepts a set of time series data and outputs new time series data sets.
    /// </summary>
    internal interface IFunctionInputSamplesGenerator
    {
        /// <summary>
        /// With interpolate set, values are interpolated at the output timestamps rather than taken
        /// as is.
        /// </summary>
        IFunctionInput GenerateFunctionInputFor(IReadOnlyList<ITimeSeriesData> timeSeriesDataSets, long[] outputTimestamps, bool interpolate);
    }
}
