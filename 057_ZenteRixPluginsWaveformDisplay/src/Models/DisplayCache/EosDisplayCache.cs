/*
 * Keeps IEosStatistic values, one per lap, for each session and parameter, ordered by lap start
 * time, and answers lookups by lap identifier, by time range and for the overall time span.
 * AddToCache creates the nested session and parameter dictionaries on first use. It ignores a lap
 * whose identifier, compared case-insensitively, is already stored. Reads go through
 * TryGetEosStatistics, which treats a missing or empty list as a miss. Entries leave by whole
 * session, by one parameter controller's instance identifier, or by clearing everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data;
using SELNEVO.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache
{
    /// <summary>
    /// This cache stores EosStatistics per session, parameter and lap.
    /// </summary>
    internal sealed class EosDisplayCache
    {
        /// <summary>
        /// Session=>ParameterId=>[lap][EosStatistic]
        /// </summary>
        private readonly Dictionary<CompositeSessionKey, Dictionary<Guid, SortedList<long, IEosStatistic>>> cache = new Dictionary<CompositeSessionKey, Dictionary<Guid, SortedList<long, IEosStatistic>>>();

        public void AddToCache(CompositeSessionKey sessionKey, Guid parameterId, IEosStatistic eosStatisticLap)
        {
            if (!cache.TryGetValue(sessionKey, out var eosStatisticsForParameterController))
            {
                eosStatisticsForParameterController = new Dictionary<Guid, SortedList<long, IEosStatistic>>();
                cache.Add(sessionKey, eosStatisticsForParameterController);
            }

            if (!eosStatisticsForParameterController.TryGetValue(parameterId, out var lapDataForDisplay))
            {
                lapDataForDisplay = new SortedList<long, IEosStatistic>();
                eosStatisticsForParameterController.Add(parameterId, lapDataForDisplay);
            }

            // If a lap/statistic already has been calculated, it will be in the cache.
            if (lapDataForDisplay.Any(eosStatistic => string.Compare(eosStatistic.Value.Lap.Identifier, eosStatisticLap.Lap.Identifier, StringComparison.OrdinalIgnoreCase) == 0))
            {
                // A lap is identified by its Identifier, not by start time, so a second statistic
                // for the same lap is dropped and the first one is kept.
                return;
            }

            // The list is keyed by lap start time, so enumeration follows start order. Two
            // different laps with the same start time for one parameter cannot both be stored,
            // because SortedList.Add rejects a duplicate key with an exception.
            lapDataForDisplay.Add(eosStatisticLap.Lap.StartTime, eosStatisticLap);
        }

        public void ClearCache()
        {
            cache.Clear();
        }

        /// <summary>
        /// Gets the first start time and last end time in the cache.
        /// </summary>
        public IDataRange GetCacheExtents(CompositeSessionKey sessionKey, Guid parameterId)
        {
            if (!TryGetEosStatistics(sessionKey, parameterId, out var lapDataForDisplays))
            {
                return null;
            }

            // The start comes from the earliest-starting lap and the end from the latest-starting
            // lap. If that last lap has no end time yet, no range is returned at all, even when
            // the earlier laps are complete.
            var endTime = lapDataForDisplays.Last().Value.Lap.EndTime;
            if (!endTime.HasValue)
            {
                return null;
            }

            var startTime = lapDataForDisplays.First().Value.Lap.StartTime;
            var endTimeValue = endTime.Value;

            return new DataRange(startTime, endTimeValue);
        }

        public IList<IEosStatistic> GetOrderedEosStatisticsInRange(CompositeSessionKey sessionKey, Guid parameterId, IDataRange dataRange)
        {
            var lapsInTimeRange = new List<IEosStatistic>();

            if (!TryGetEosStatistics(sessionKey, parameterId, out var lapDataForDisplays))
            {
                return lapsInTimeRange;
            }

            // Values are walked in start-time order, so the result stays ordered. Every stored lap
            // is tested; there is no early exit once laps start past the range.
            foreach (var lapDataForDisplay in lapDataForDisplays.Values)
            {
                if (dataRange.Overlaps(lapDataForDisplay.Lap))
                {
                    lapsInTimeRange.Add(lapDataForDisplay);
                }
            }

            return lapsInTimeRange;
        }

        public void RemoveParameterControllerFromCache(Api.Data.Parameters.IParameterController parameterController)
        {
            if (cache.TryGetValue(parameterController.CompositeSessionKey, out var eosStatisticsForParameterController))
            {
                // The parameter key removed is the controller's InstanceIdentifier, so this only
                // matches entries added with that identifier as parameterId. The session
                // dictionary stays in place even when it becomes empty.
                eosStatisticsForParameterController.Remove(parameterController.InstanceIdentifier);
            }
        }

        public void RemoveSessionFromCache(CompositeSessionKey sessionKey)
        {
            cache.Remove(sessionKey);
        }

        public bool TryGetEosStatistic(CompositeSessionKey sessionKey, Guid parameterId, ILap lap, out IEosStatistic eosStatistic)
        {
            if (!TryGetEosStatistics(sessionKey, parameterId, out var eosStatistics))
            {
                eosStatistic = null;
                return false;
            }

            // This is a linear scan by case-insensitive identifier; the lap's times play no part
            // in the match.
            foreach (var eosStatisticItem in eosStatistics)
            {
                if (string.Compare(eosStatisticItem.Value.Lap.Identifier, lap.Identifier, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    eosStatistic = eosStatisticItem.Value;
                    return true;
                }
            }

            eosStatistic = null;
            return false;
        }

        private bool TryGetEosStatistics(CompositeSessionKey sessionKey, Guid parameterId, out SortedList<long, IEosStatistic> eosStatistics)
        {
            eosStatistics = null;

            // Reports a miss for an unknown session, an unknown parameter or an empty list, so
            // callers such as GetCacheExtents can call First and Last without further checks.
            return cache.TryGetValue(sessionKey, out var eosStatisticsForParameterController) 
                   && eosStatisticsForParameterController.TryGetValue(parameterId, out eosStatistics)
                   && eosStatistics.Any();
        }
    }
}
