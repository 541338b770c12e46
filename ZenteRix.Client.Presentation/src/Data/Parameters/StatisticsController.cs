using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IStatisticsController"/>: keeps the parameter controllers registered at each statistic level; a refresh
    /// reads, on the thread pool and one refresh at a time, the <see cref="ParameterStatistics"/> of the registered
    /// controllers of the given sets in the composite session (over the range, the whole session when none is given, or
    /// each lap), or the end-of-straight values of the given controllers, tells each controller and then raises the
    /// completion event. A refresh reads only when <see cref="ShouldUpdate"/>: a registration, another range or set of
    /// parameters asked for, or a live session sets it; a refresh that read clears it.
    /// </summary>
    public sealed class StatisticsController : IStatisticsController
    {
        private readonly object requestLock = new object();
        private readonly Dictionary<StatisticLevel, HashSet<IParameterController>> registered =
            new Dictionary<StatisticLevel, HashSet<IParameterController>>();
        private List<(ParameterController Controller, long Start, long End, ILap Lap)> lastDataRequest;
        private List<(ParameterController Controller, ILap Lap, double Low, double High)> lastEosRequest;
        private List<(ParameterController Controller, StatisticLevel Level, long Start, long End)> lastLevelRequest;
        private IDataRange primarySessionTimebase;

        public bool ShouldUpdate { get; set; } = true;

        public event EventHandler StatisticsRequestCompleted;

        public event EventHandler EosStatisticsRequestCompleted;

        public void RegisterForStatistics(IEnumerable<IParameterController> parameterControllers, StatisticLevel statisticLevel)
        {
            lock (registered)
            {
                if (!registered.TryGetValue(statisticLevel, out var controllers))
                {
                    registered[statisticLevel] = controllers = new HashSet<IParameterController>();
                }

                controllers.UnionWith(parameterControllers);
            }

            ShouldUpdate = true;
        }

        public void UnregisterFromStatistics(IParameterController parameterController, StatisticLevel statisticLevel)
        {
            lock (registered)
            {
                if (registered.TryGetValue(statisticLevel, out var controllers))
                {
                    controllers.Remove(parameterController);
                }
            }
        }

        public void UnregisterFromStatistics(IEnumerable<IParameterController> parameterControllers, StatisticLevel statisticLevel)
        {
            foreach (var parameterController in parameterControllers)
            {
                UnregisterFromStatistics(parameterController, statisticLevel);
            }
        }

        /// <summary>
        /// Reads each registered level's statistics over the level's range (<see cref="LevelRange"/>) for the registered
        /// controllers of the sets; each controller keeps them and raises StatisticValuesChanged.
        /// </summary>
        public void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance,
            IEnumerable<IParameterSetController> parameterSetControllers, bool isLive = false, bool forceRecalc = false, bool isSessionLoaded = false)
        {
            if (compositeSessionController == null)
            {
                return;
            }

            if (isLive || forceRecalc || isSessionLoaded)
            {
                ShouldUpdate = true;
            }

            var controllers = parameterSetControllers.SelectMany(s => s.ParameterControllers).OfType<ParameterController>().ToList();
            List<(ParameterController Controller, StatisticLevel Level, long Start, long End)> requests;
            lock (registered)
            {
                requests = registered.SelectMany(r => LevelRange(compositeSessionController, r.Key) is IDataRange range
                        ? controllers.Where(r.Value.Contains).Select(p => (p, r.Key, range.Start, range.End))
                        : Enumerable.Empty<(ParameterController, StatisticLevel, long, long)>())
                    .ToList();
            }

            Task.Run(() =>
            {
                lock (requestLock)
                {
                    if (NeedsUpdate(ref lastLevelRequest, requests))
                    {
                        foreach (var (controller, level, start, end) in requests)
                        {
                            controller.SetStatistics(level, controller.ReadStatistics(new DataRange(start, end)));
                        }
                    }
                }

                StatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance,
            IParameterSetController parameterSetController, bool isLive)
        {
            RefreshDataStatistics(compositeSessionController, xAxisMappingInstance, new[] { parameterSetController }, isLive);
        }

        /// <summary>
        /// Forgets the statistics the sets' controllers hold; the next refresh reads them again.
        /// </summary>
        public void ClearStatisticsRanges(IEnumerable<IParameterSetController> parameterSetControllers)
        {
            foreach (var controller in parameterSetControllers.SelectMany(s => s.ParameterControllers).OfType<ParameterController>())
            {
                foreach (var level in controller.Statistics.Keys)
                {
                    controller.SetStatistics(level, null);
                }
            }

            ShouldUpdate = true;
        }

        public void UpdatePrimarySessionTimebase(IDataRange timebase)
        {
            primarySessionTimebase = timebase;
        }

        public void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IDataRange dataRange,
            IEnumerable<IParameterSetController> parameterSetControllers, bool isLive)
        {
            var range = dataRange ?? new DataRange(compositeSessionController.StartTime, compositeSessionController.EndTime);
            var requests = Registered(compositeSessionController, parameterSetControllers)
                .Select(p => (p, range.Start, range.End, (ILap)null)).ToList();
            if (isLive)
            {
                ShouldUpdate = true;
            }

            Task.Run(() => ReadStatistics(requests));
        }

        public void RefreshDataStatistics(ICompositeSessionController compositeSessionController,
            IDictionary<ILap, IEnumerable<IParameterSetController>> parameterSetControllersByLap)
        {
            var requests = parameterSetControllersByLap.SelectMany(l => Registered(compositeSessionController, l.Value)
                .Select(p => (p, l.Key.StartTime, l.Key.EndTime ?? compositeSessionController.EndTime, l.Key))).ToList();
            Task.Run(() => ReadStatistics(requests));
        }

        public void RefreshEosStatistics(ICompositeSessionController compositeSessionController,
            IParameterSetController referenceParameterSetController, IXAxisMappingInstance xAxisMappingInstance,
            bool coalesceSequentialDUs, IDictionary<ILap, IEnumerable<IParameterController>> parameterControllersByLap,
            double low, double high)
        {
            var references = referenceParameterSetController.ParameterControllers.OfType<ParameterController>().ToList();
            var requests = parameterControllersByLap
                .SelectMany(l => l.Value.OfType<ParameterController>().Select(p => (p, l.Key, low, high))).ToList();
            Task.Run(() =>
            {
                lock (requestLock)
                {
                    if (NeedsUpdate(ref lastEosRequest, requests))
                    {
                        foreach (var (controller, lap, _, _) in requests)
                        {
                            var reference = references.FirstOrDefault(r => r.CompositeSessionKey == controller.CompositeSessionKey);
                            var time = reference == null ? null : EndOfStraightTime(compositeSessionController, reference, xAxisMappingInstance, lap, low, high);
                            double? value = time.HasValue && controller.TryGetSampleDataValue(SampleDirection.Previous, time.Value, false, out var sample) ? sample : null;
                            controller.OnEosStatisticRequestComplete(new EosStatistic(lap, value));
                        }
                    }
                }

                EosStatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Dispose()
        {
            lock (registered)
            {
                registered.Clear();
            }

            StatisticsRequestCompleted = null;
            EosStatisticsRequestCompleted = null;
        }

        /// <summary>
        /// The end of the straight in the lap: the time of the reference parameter's maximum between the times where the
        /// x-axis value into the lap reaches low and high (the whole lap for 0 and 0); null when it has no samples there.
        /// </summary>
        private static long? EndOfStraightTime(ICompositeSessionController compositeSessionController, ParameterController reference,
            IXAxisMappingInstance xAxisMappingInstance, ILap lap, double low, double high)
        {
            var wholeLap = low == 0 && high == 0;
            var start = wholeLap ? lap.StartTime : xAxisMappingInstance.CalculateTimeFromValue(compositeSessionController, lap.StartTime, PanningDirection.Right, low);
            var end = wholeLap ? lap.EndTime ?? compositeSessionController.EndTime
                : xAxisMappingInstance.CalculateTimeFromValue(compositeSessionController, lap.StartTime, PanningDirection.Right, high);
            var statistics = reference.ReadStatistics(new DataRange(start, end));
            return statistics == null || double.IsNaN(statistics.Start) ? null : statistics.MaximumTime;
        }

        /// <summary>
        /// The range of the level in the composite session: the session, the lap under the cursor, the displayed timebase
        /// (the primary session's as last given, for the levels of the displayed sessions too), or between the reference
        /// cursor and the cursor; null for a level with no range of its own here.
        /// </summary>
        private IDataRange LevelRange(ICompositeSessionController compositeSessionController, StatisticLevel level)
        {
            switch (level)
            {
                case StatisticLevel.Session:
                case StatisticLevel.WorkSession:
                    return new DataRange(compositeSessionController.StartTime, compositeSessionController.EndTime);
                case StatisticLevel.Lap:
                    var lap = compositeSessionController.GetLapUnderCurrentPoint();
                    return lap == null ? null : new DataRange(lap.StartTime, lap.EndTime ?? compositeSessionController.EndTime);
                case StatisticLevel.Display:
                case StatisticLevel.Visible:
                case StatisticLevel.Zoom:
                case StatisticLevel.ParameterSet:
                case StatisticLevel.PrimarySession:
                case StatisticLevel.AllSessions:
                    return (compositeSessionController.IsPrimary ? primarySessionTimebase : null) ?? compositeSessionController.Timebase;
                case StatisticLevel.ReferenceCursor:
                    return new DataRange(Math.Min(compositeSessionController.ReferencePoint, compositeSessionController.Point),
                        Math.Max(compositeSessionController.ReferencePoint, compositeSessionController.Point));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The registered controllers of the sets that read from the composite session.
        /// </summary>
        private List<ParameterController> Registered(ICompositeSessionController compositeSessionController,
            IEnumerable<IParameterSetController> parameterSetControllers)
        {
            lock (registered)
            {
                var all = registered.Values.SelectMany(c => c).ToHashSet();
                return parameterSetControllers.SelectMany(s => s.ParameterControllers).Where(all.Contains).OfType<ParameterController>()
                    .Where(p => p.CompositeSessionKey == compositeSessionController.Key).Distinct().ToList();
            }
        }

        private void ReadStatistics(List<(ParameterController Controller, long Start, long End, ILap Lap)> requests)
        {
            lock (requestLock)
            {
                if (NeedsUpdate(ref lastDataRequest, requests))
                {
                    foreach (var (controller, start, end, lap) in requests)
                    {
                        var statistics = controller.ReadStatistics(new DataRange(start, end));
                        if (statistics != null)
                        {
                            controller.OnStatisticDataRequestComplete(statistics, lap);
                        }
                    }
                }
            }

            StatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the refresh reads: another request than the last of its kind sets <see cref="ShouldUpdate"/>; reading clears it.
        /// </summary>
        private bool NeedsUpdate<T>(ref List<T> lastRequest, List<T> requests)
        {
            if (lastRequest == null || !lastRequest.SequenceEqual(requests))
            {
                lastRequest = requests;
                ShouldUpdate = true;
            }

            var shouldUpdate = ShouldUpdate;
            ShouldUpdate = false;
            return shouldUpdate;
        }
    }
}
