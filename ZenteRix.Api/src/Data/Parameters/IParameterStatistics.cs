namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Statistics of a parameter's data over a range (a lap, when <see cref="Lap"/> is set).
    /// </summary>
    public interface IParameterStatistics
    {
        double Minimum { get; }

        double Maximum { get; }

        /// <summary>
        /// The lap the statistics are of; null when they are of another range.
        /// </summary>
        ILap Lap { get; }

        /// <summary>
        /// The time (ns) of the minimum.
        /// </summary>
        long MinimumTime { get; }

        /// <summary>
        /// The time (ns) of the maximum.
        /// </summary>
        long MaximumTime { get; }

        double Mean { get; }

        /// <summary>
        /// The first value of the range.
        /// </summary>
        double Start { get; }

        /// <summary>
        /// The last value of the range.
        /// </summary>
        double End { get; }

        double AbsoluteMean { get; }

        double GeometricMean { get; }

        double StandardDeviation { get; }

        /// <summary>
        /// The slope of the values' regression line over time.
        /// </summary>
        double Slope { get; }

        /// <summary>
        /// The intercept of the values' regression line.
        /// </summary>
        double SlopeIntercept { get; }

        /// <summary>
        /// The R squared of the values' regression line.
        /// </summary>
        double SlopeRSquared { get; }
    }
}
