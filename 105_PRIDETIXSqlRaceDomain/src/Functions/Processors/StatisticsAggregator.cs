/*
 * Caches statistics for a parameter over a window and extends them as the timestamp advances.
 * FetchStatistics drops the cache when the window changes. It refetches from scratch when nothing
 * is cached, the cache has no samples, or the timestamp falls before the cached end. When the
 * timestamp is later, it appends only the gap. An equal timestamp leaves the cache as it is. In
 * real-time mode an initial fetch covers the window start up to the timestamp; other modes ask the
 * subclass for the whole window.
 */
using System;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Functions.Types;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    internal abstract class StatisticsAggregator<TStatisticsWindow>
        where TStatisticsWindow : IEquatable<TStatisticsWindow>
    {
        protected readonly StatisticOption StatisticOption;

        /// <summary>
        /// Window of the cached statistics, which is used to detect a window change.
        /// </summary>
        private TStatisticsWindow lastStatisticsWindow;

        protected abstract IParameterDataStatistics GetDataStatisticsForEntireWindow(TStatisticsWindow statisticsWindow, bool weightStatistics, ParameterDataAccessBase parameterDataAccess);
        protected abstract long GetStatisticsWindowStart(TStatisticsWindow statisticsWindow);

        protected StatisticsAggregator(StatisticOption statisticOption)
        {
            StatisticOption = statisticOption;
        }

        public IParameterDataStatistics LastCachedStatistics { get; private set; }

        private bool StatisticsNotLoaded
        {
            // A cache holding zero samples counts as unloaded, so the next call fetches it again
            // from scratch.
            get { return LastCachedStatistics == null || LastCachedStatistics.NumberOfSamples == 0; }
        }

        public void FetchStatistics(FunctionMode functionMode, TStatisticsWindow statisticsWindow, long timestamp, bool weightStatistics, ParameterDataAccessBase parameterDataAccess)
        {
            if (StatisticsWindowChanged(statisticsWindow))
            {
                LastCachedStatistics = null;
            }

            // When the timestamp is earlier than the cached end, the cache cannot be trimmed, so
            // it is rebuilt.
            if (StatisticsNotLoaded || timestamp < LastCachedStatistics?.TimeRange.EndTime)
            {
                FetchInitialStatistics(functionMode, statisticsWindow, timestamp, weightStatistics, parameterDataAccess);
            }
            else if (timestamp > LastCachedStatistics?.TimeRange.EndTime)
            {
                FetchAdditionalStatistics(timestamp, weightStatistics, parameterDataAccess);
            }
        }

        private void FetchAdditionalStatistics(long timestamp, bool weightStatistics, ParameterDataAccessBase parameterDataAccess)
        {
            // Fetches from the cached end for the elapsed duration; with a cached end of 100 and a
            // timestamp of 150, it reads 50 units from 100.
            var additionalStatistics = parameterDataAccess.GetDataStatistics(LastCachedStatistics.TimeRange.EndTime, timestamp - LastCachedStatistics.TimeRange.EndTime, weightStatistics, StatisticOption);
            // Extends the cached statistics object in place rather than replacing it.
            LastCachedStatistics.AppendData(additionalStatistics);
        }

        private void FetchInitialStatistics(FunctionMode functionMode, TStatisticsWindow statisticsWindow, long timestamp, bool weightStatistics, ParameterDataAccessBase parameterDataAccess)
        {
            IParameterDataStatistics statistics;
            if (functionMode == FunctionMode.RealTime)
            {
                var windowStart = GetStatisticsWindowStart(statisticsWindow);
                statistics = parameterDataAccess.GetDataStatistics(windowStart, timestamp - windowStart, weightStatistics, StatisticOption);
            }
            else
            {
                statistics = GetDataStatisticsForEntireWindow(statisticsWindow, weightStatistics, parameterDataAccess);
            }

            LastCachedStatistics = statistics;
            lastStatisticsWindow = statisticsWindow;
        }

        private bool StatisticsWindowChanged(TStatisticsWindow statisticsWindow)
        {
            // For a value-type window the null test always passes, so the first call compares
            // against the default value; clearing a cache that is still empty then has no effect.
            return lastStatisticsWindow != null && !lastStatisticsWindow.Equals(statisticsWindow);
        }
    }
}
