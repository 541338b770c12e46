using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Works out statistics of a source that hands out its samples through delegates: the samples
    /// of a time range, the sample after the last one read (for weighting) and the value at a time
    /// (used when the range holds no sample).
    /// </summary>
    internal sealed class StatisticsDataChannel
    {
        public IParameterDataStatistics ProcessData(long startTime, long endTime, Func<long, long, IEnumerable<Sample>> getSamplesInTimeRange, Func<Sample> peekNextSample,
            Func<long, Sample> getValueAtTimestamp, bool weightStatistics, StatisticOption statisticOption, IParameterDataStatistics statisticsResult)
        {
            var samples = getSamplesInTimeRange(startTime, endTime).ToList();
            if (samples.Count == 0)
            {
                var valueAtStart = getValueAtTimestamp(startTime);
                if (valueAtStart.IsSample())
                {
                    samples.Add(valueAtStart);
                }
            }

            var nextSample = peekNextSample();
            var statistics = ParameterDataStatistics.FromSamples(samples, new TimeRange(startTime, endTime), default, weightStatistics,
                nextSample.IsSample() ? nextSample : null);
            if (statisticsResult == null)
            {
                return statistics;
            }

            statisticsResult.AppendData(statistics);
            return statisticsResult;
        }
    }
}
