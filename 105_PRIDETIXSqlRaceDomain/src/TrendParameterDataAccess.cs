using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads the trend of a parameter ("Name:Statistic"): one sample for each completed lap, at the
    /// lap's end, whose value is the statistic of the parameter's samples over the lap.
    /// </summary>
    internal sealed class TrendParameterDataAccess : ParameterDataAccess
    {
        private readonly StatisticOption trendStatisticOption;

        internal TrendParameterDataAccess(ParameterBase parameter, ConversionBase conversion, ISourceDataContext sourceDataContext, Session session,
            IParameterValueObjectPool parameterValueObjectPool, StatisticOption trendStatisticOption, ISampleArrayFactory sampleArrayFactory)
            : base(parameter, conversion, sourceDataContext, session, parameterValueObjectPool, sampleArrayFactory)
        {
            this.trendStatisticOption = trendStatisticOption;
        }

        /// <summary>
        /// The trend samples of the laps that end inside the time range, in the step direction.
        /// </summary>
        internal override IReadOnlyList<Sample> ReadSamples(RequestType requestType, long startTime, long endTime, int numberOfSamples, StepDirection stepDirection)
        {
            var trend = new List<Sample>();
            // Only laps with an end time give a trend point, so a lap still running has none.
            // Ordering by start makes the list forward before any reversal.
            foreach (var lap in Session.LapCollection.Where(lap => lap.EndTime.HasValue).OrderBy(lap => lap.StartTime))
            {
                var lapEnd = lap.EndTime.Value;
                // Laps are picked by their end only. A lap that starts before startTime but ends
                // inside the range still counts, over its whole length.
                if (lapEnd < startTime || lapEnd > endTime)
                {
                    continue;
                }

                // The whole lap is always read forward and uncapped, whatever the caller asked
                // for. The filter then keeps only samples within the lap's closed bounds.
                var lapSamples = base.ReadSamples(RequestType.Statistics, lap.StartTime, lapEnd, 0, StepDirection.Forward)
                    .Where(sample => sample.Timestamp >= lap.StartTime && sample.Timestamp <= lapEnd)
                    .ToList();
                var statistics = ParameterDataStatistics.FromSamples(lapSamples, new TimeRange(lap.StartTime, lapEnd), Session.Key, false);
                // A lap with no samples adds nothing, so there can be fewer trend points than
                // laps.
                if (statistics.NumberOfSamples > 0)
                {
                    trend.Add(new Sample(lapEnd, SelectStatistic(statistics), SELNEVO.Core.DataStatusType.Sample));
                }
            }

            // Reversing before the cap makes Take keep the latest laps for Reverse requests.
            if (stepDirection == StepDirection.Reverse)
            {
                trend.Reverse();
            }

            // The cap applies only to Samples requests with a positive count. For example, 3 in
            // Reverse gives the last three laps, latest first. Other request types get every lap.
            return numberOfSamples > 0 && requestType == RequestType.Samples ? trend.Take(numberOfSamples).ToList() : trend;
        }

        private double SelectStatistic(ParameterDataStatistics statistics)
        {
            switch (trendStatisticOption)
            {
                case StatisticOption.Min:
                    return statistics.MinimumValue;
                case StatisticOption.Max:
                    return statistics.MaximumValue;
                case StatisticOption.AbsoluteMean:
                    return statistics.AbsoluteMeanValue;
                case StatisticOption.GeometricMean:
                    return statistics.GeometricMeanValue;
                case StatisticOption.StandardDeviation:
                    return statistics.StandardDeviation;
                case StatisticOption.Slope:
                    return statistics.RegressionSlopeValue;
                case StatisticOption.SlopeIntercept:
                    return statistics.RegressionInterceptValue;
                case StatisticOption.SlopeRSquared:
                    return statistics.RegressionRSquaredValue;
                case StatisticOption.Delta:
                    return statistics.DeltaValue;
                case StatisticOption.Start:
                    return statistics.StartValue;
                case StatisticOption.End:
                    return statistics.EndValue;
                // Mean and any option not listed fall through to the mean.
                default:
                    return statistics.MeanValue;
            }
        }
    }
}
