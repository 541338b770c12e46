/*
 * Shared by both formatters: these helpers split a StatisticOption flag set into single flags,
 * count them, pick the matching value from a ParameterStatisticsValues, and format lap times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.SummaryDisplay.Models;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters
{
    internal static class FormatterHelper
    {
        /// <summary>
        /// Counts the set bits across the 32 bits of the option value, so a value with two flags
        /// set gives 2, the same number of options GetDistinctOptions yields.
        /// </summary>
        internal static int CountNumberOfStatistics(StatisticOption statisticOption)
        {
            var results = new BitArray(new[] { (int) statisticOption })
                .OfType<bool>().ToArray();

            return results.Count(x => x);
        }

        /// <summary>
        /// Lap time is taken as nanoseconds and divided by a million to get milliseconds:
        /// 83,250,000,000 gives 83250 ms, written "01:23.250". Hours are not part of the format,
        /// and null gives "-".
        /// </summary>
        internal static string FormatLapTime(long? lapTime)
        {
            if (!lapTime.HasValue)
                return ("-");

            return TimeSpan.FromMilliseconds((double) (lapTime / 1e+6)).ToString(@"mm\:ss\.fff");
        }

        /// <summary>
        /// Yields each set flag as its own value, lowest bit first, which fixes the order of
        /// statistic columns in both formats.
        /// </summary>
        internal static IEnumerable<StatisticOption> GetDistinctOptions(StatisticOption option)
        {
            var current = 1ul;
            while (current > 0)
            {
                if (((int) option & (int) current) > 0)
                    yield return (StatisticOption) (int) current;
                current <<= 1;
            }
        }

        internal static double GetStatisticValue(ParameterStatisticsValues value, StatisticOption option)
        {
            // Only single flags are mapped; a combined or unlisted value throws
            // NotImplementedException.
            return option switch
            {
                StatisticOption.Start => value.Start,
                StatisticOption.End => value.End,
                StatisticOption.Mean => value.Mean,
                StatisticOption.AbsoluteMean => value.AbsoluteMean,
                StatisticOption.GeometricMean => value.GeometricMean,
                StatisticOption.Change => value.Change,
                StatisticOption.Min => value.Min,
                StatisticOption.Max => value.Max,
                StatisticOption.Range => value.Range,
                StatisticOption.Slope => value.Slope,
                StatisticOption.SlopeIntercept => value.SlopeIntercept,
                StatisticOption.SlopeRSquared => value.SlopeRSquared,
                StatisticOption.StandardDeviation => value.StandardDeviation,
                _ => throw new NotImplementedException($"Unhandled StatisticOption {option}")
            };
        }
    }
}
