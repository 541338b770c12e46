/*
 * Lets callers create and update named counters at run time using the name alone. Each name maps
 * to one counter in MetricCodes. On first use of an unknown name, the update methods create a
 * default single-counter group and then change that counter, all under one static lock.
 * CreateMetric builds a DynamicCounter group and gives every counter a new sequential code. Only
 * when MetricsService has been set does it mark the group initialised and register it with the
 * service.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance
{
    public static class DynamicMetrics
    {
        /// <summary>
        /// Keyed by metric name, not by group or code, so a later CreateMetric that uses the same
        /// name replaces the earlier counter for updates.
        /// </summary>
        private static readonly ConcurrentDictionary<string, MetricInfo> MetricCodes = new ConcurrentDictionary<string, MetricInfo>();

        internal static IMetricsService2 MetricsService;
        /// <summary>
        /// Source of counter codes; it is only read and advanced under Locker, so codes stay
        /// distinct within the process.
        /// </summary>
        private static int nextCode = 1;
        private static readonly object Locker = new object();
        private const string EncryptionKey = "<encryption-key>";
        private const string ConfigurationIdentifier = "DynamicDiagnostics";
        public const string Nameprefix = "DynamicMetric-";
        private const string DefaultDynamicMetric = "DefaultDynamicMetric";

        /// <summary>
        /// Every update method follows the same check, create, update sequence inside the lock, so
        /// two threads touching a new name cannot both create a default metric for it.
        /// </summary>
        public static void SetValue(string name, long value)
        {
            lock (Locker)
            {
                if (!MetricCodes.ContainsKey(name))
                {
                    // CreateDefaultMetric calls CreateMetric, which takes Locker again; Monitor
                    // locks are reentrant on the same thread, so this does not block.
                    CreateDefaultMetric(name);
                }

                MetricCodes[name].Counter.SetValue(value);
            }
        }

        public static void Decrement(string name)
        {
            lock (Locker)
            {
                if (!MetricCodes.ContainsKey(name))
                {
                    CreateDefaultMetric(name);
                }

                MetricCodes[name].Counter.Decrement();
            }
        }

        public static void DecrementBy(string name, int decrementBy)
        {
            lock (Locker)
            {
                if (!MetricCodes.ContainsKey(name))
                {
                    CreateDefaultMetric(name);
                }

                MetricCodes[name].Counter.DecrementBy(decrementBy);
            }
        }

        public static void Increment(string name)
        {
            lock (Locker)
            {
                if (!MetricCodes.ContainsKey(name))
                {
                    CreateDefaultMetric(name);
                }

                MetricCodes[name].Counter.Increment();
            }
        }

        public static void IncrementBy(string name, int incrementBy)
        {
            lock (Locker)
            {
                if (!MetricCodes.ContainsKey(name))
                {
                    CreateDefaultMetric(name);
                }

                MetricCodes[name].Counter.IncrementBy(incrementBy);
            }
        }

        /// <summary>
        /// Builds a one-entry list whose context is the default group name and whose units are
        /// empty, so every name created this way gets its own group named DefaultDynamicMetric.
        /// </summary>
        private static void CreateDefaultMetric(string name)
        {
            var counterInfo = new List<MetricCounterInfo>
            {
                new MetricCounterInfo
                {
                    MetricName = name,
                    Context = DefaultDynamicMetric,
                    Units = string.Empty
                }
            };
            CreateMetric(DefaultDynamicMetric, counterInfo);
        }

        public static void CreateMetric(string groupName, List<MetricCounterInfo> counterInfo)
        {
            lock (Locker)
            {
                var newCounterGroup = new DynamicCounter(groupName);
                foreach (var item in counterInfo)
                {
                    var name = item.MetricName;
                    var context = item.Context;
                    var units = item.Units;
                    // Codes are zero-padded to five digits: the first counter gets
                    // DynamicMetric-00001 and the twelfth gets DynamicMetric-00012.
                    var newCode = $"{Nameprefix}{nextCode++:00000}";
                    var description = "Dynamic metric - " + name;

                    var counter = newCounterGroup.CreateACounter(newCode, name, description, context, units);
                    MetricCodes[name] = new MetricInfo {Counter = counter};
                }
                
                // Without a service the counters still exist and accept updates through
                // MetricCodes, but the group is neither marked initialised nor registered here.
                if (MetricsService == null) return;
                newCounterGroup.SetInitialized();
                MetricsService.RegisterCounters(newCounterGroup);
            }
        }

        /// <summary>
        /// Counter group used only by this class; it exposes counter creation and the initialised
        /// flag from CountersBase.
        /// </summary>
        private sealed class DynamicCounter : CountersBase
        {
            public DynamicCounter(string sessionIdentifier) : base(sessionIdentifier)
            {
            }

            public IMetricsCounter2 CreateACounter(string newCode, string name, string description, string contextIdentifier, string units)
            {
                CountersMetaData.RegisterNewCode(newCode, name, description);
                return CreateMetricsCounter(newCode, contextIdentifier, 1000000L, units);
            }

            public void SetInitialized()
            {
                IsInitialized = true;
            }
        }

        private sealed class MetricInfo
        {
            public IMetricsCounter2 Counter;
        }

        /// <summary>
        /// Caller-supplied description of one counter for CreateMetric; MetricName becomes the key
        /// the update methods look up.
        /// </summary>
        public sealed class MetricCounterInfo
        {
            public string MetricName;
            public string Context;
            public string Units;
        }
    }
}
