using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.SummaryDisplay.ParameterProperties;

namespace ZenteRix.Plugins.SummaryDisplay.Models.DisplayCache
{
    /// <summary>
    /// The statistics received for each parameter and lap, keyed by the parameter controller's instance identifier
    /// and the lap identifier. The data handler fills it from the statistics results; the table builder and the
    /// snapshot formatters read it from other threads, so every access takes the lock.
    /// </summary>
    internal sealed class DisplayCache
    {
        private readonly object cacheLock = new object();

        private readonly Dictionary<Guid, Dictionary<string, ParameterStatisticsValues>> parameterLapValues =
            new Dictionary<Guid, Dictionary<string, ParameterStatisticsValues>>();

        public void ClearCache()
        {
            lock (cacheLock)
            {
                parameterLapValues.Clear();
            }
        }

        public void ClearCacheForParameter(Guid parameterInstanceIdentifier)
        {
            RemoveParameterEntries(parameterInstanceIdentifier);
        }

        /// <summary>
        /// Drops the end-of-straight values only; the lap statistics stay, so only EOS requests follow.
        /// </summary>
        public void ClearEosParameterValues()
        {
            lock (cacheLock)
            {
                foreach (ParameterStatisticsValues values in parameterLapValues.Values.SelectMany(laps => laps.Values))
                {
                    values.EosValue = null;
                }
            }
        }

        public IReadOnlyList<ParameterStatisticsValues> GetAllData()
        {
            lock (cacheLock)
            {
                return parameterLapValues.Values.SelectMany(laps => laps.Values).ToList();
            }
        }

        /// <summary>
        /// The entry of the parameter for the lap, or null when none has been received.
        /// </summary>
        public ParameterStatisticsValues GetLapDataForParameter(Guid parameterInstanceIdentifier, ILap lap)
        {
            lock (cacheLock)
            {
                if (lap == null || !parameterLapValues.TryGetValue(parameterInstanceIdentifier, out var laps))
                {
                    return null;
                }

                return laps.TryGetValue(lap.Identifier, out var values) ? values : null;
            }
        }

        public void RemoveParameterEntries(Guid parameterInstanceIdentifier)
        {
            lock (cacheLock)
            {
                parameterLapValues.Remove(parameterInstanceIdentifier);
            }
        }

        /// <summary>
        /// Stores the lap statistics of the parameter with the statistics it displays now; an end-of-straight
        /// value already held for the lap is kept.
        /// </summary>
        public void UpdateCache(IParameterController parameterController, int parameterIndex, IParameterStatistics statistics, ILap lap)
        {
            lap = lap ?? statistics.Lap;

            if (lap == null)
            {
                return;
            }

            var values = new ParameterStatisticsValues(
                lap,
                parameterController.InstanceIdentifier,
                parameterController.Name,
                parameterIndex,
                statistics.Minimum,
                statistics.MinimumTime,
                statistics.Maximum,
                statistics.MaximumTime,
                statistics.Mean,
                statistics.Start,
                statistics.End,
                statistics.AbsoluteMean,
                statistics.GeometricMean,
                statistics.StandardDeviation,
                statistics.Slope,
                statistics.SlopeIntercept,
                statistics.SlopeRSquared,
                parameterController.GetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay));

            lock (cacheLock)
            {
                Dictionary<string, ParameterStatisticsValues> laps = GetOrAddLaps(parameterController.InstanceIdentifier);

                if (laps.TryGetValue(lap.Identifier, out var previous))
                {
                    values.EosValue = previous.EosValue;
                }

                laps[lap.Identifier] = values;
            }
        }

        /// <summary>
        /// Stores the end-of-straight value of the parameter for the statistic's lap. A lap with no statistics yet
        /// gets an entry that holds only the value (no statistics chosen, so the lap statistics are still asked for).
        /// </summary>
        public void UpdateCache(IParameterController parameterController, int parameterIndex, IEosStatistic eosStatistic)
        {
            ILap lap = eosStatistic.Lap;

            if (lap == null)
            {
                return;
            }

            lock (cacheLock)
            {
                Dictionary<string, ParameterStatisticsValues> laps = GetOrAddLaps(parameterController.InstanceIdentifier);

                if (!laps.TryGetValue(lap.Identifier, out var values))
                {
                    values = new ParameterStatisticsValues(
                        lap, parameterController.InstanceIdentifier, parameterController.Name, parameterIndex,
                        double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                        double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, default(StatisticOption));
                    laps[lap.Identifier] = values;
                }

                values.EosValue = eosStatistic.EosValue;
            }
        }

        private Dictionary<string, ParameterStatisticsValues> GetOrAddLaps(Guid parameterInstanceIdentifier)
        {
            if (!parameterLapValues.TryGetValue(parameterInstanceIdentifier, out var laps))
            {
                laps = new Dictionary<string, ParameterStatisticsValues>();
                parameterLapValues.Add(parameterInstanceIdentifier, laps);
            }

            return laps;
        }
    }
}
