/*
 * Collects a group of performance counters and hands their latest readings to a caller-supplied
 * logger as one array. Subclasses register counters through the CreateMetricsCounter overloads,
 * then set IsInitialized, which sizes the shared reading buffer to the number of counters
 * registered so far. Each LogCurrentValues call reads the counters into that buffer in
 * registration order and passes it on only if at least one read succeeded.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance
{
    /// <summary>
    /// The base class for collecting a set of Windows Performance Counters
    /// </summary>
    internal abstract class CountersBase : ICountersGroup
    {
        private readonly List<IMetricsCounter2> counters = new List<IMetricsCounter2>();
        private readonly string[] groupNames;
        private readonly string identifier;

        /// <summary>
        /// A unique Guid used for associating a collection of counters to a specific source.
        /// </summary>
        private readonly Guid instance;

        /// <summary>
        /// The CountersBase constructor
        /// </summary>
        /// <param name="context">This specifies the source's context. It is used as the first group name of this category of counters.</param>
        internal CountersBase(string context)
        {
            instance = Guid.NewGuid();
            // The group names are the caller's context followed by the concrete subclass name, so
            // context "Session" in a subclass DiskCounters gives Identifier
            // "Session,DiskCounters".
            groupNames = new[] { context, GetType().Name };
            identifier = string.Join(",", groupNames);
        }

        public Guid Instance => instance;

        private float[] currentValues;

        private bool isInitialized;

        public bool IsInitialized
        {
            get => isInitialized;
            protected set
            {
                isInitialized = value;
                // The buffer is sized only here, so every counter must be created before this
                // setter runs, and LogCurrentValues needs it set first.
                currentValues = new float[counters.Count];
            }
        }

        public string Identifier => identifier;

        public List<IMetricsCounter2> Counters => counters;

        public string[] GroupNames => groupNames;

        private bool ReadCurrentValuesInternal()
        {
            var atLeastOneValueRead = false;
            var count = counters.Count;
            for (var i = 0; i < count; i++)
            {
                // The non-short-circuit |= makes every counter be read even after one succeeds,
                // and each slot is overwritten whatever the read returned.
                atLeastOneValueRead |= counters[i].ReadCounterValue(out float value);
                currentValues[i] = value;
            }

            return atLeastOneValueRead;
        }

        public void LogCurrentValues(Action<float[]> logValues)
        {
            // The same array instance is passed on every call and refilled by the next read, so
            // logValues must copy it to keep the values.
            if (ReadCurrentValuesInternal())
                logValues(currentValues);
        }

        protected IMetricsCounter2 CreateMetricsCounter(string counterCode, string contextIdentifier)
        {
            // Defaults are an expected maximum of 1000000 and empty units.
            return CreateMetricsCounter(counterCode, contextIdentifier, 1000000, "");
        }

        protected IMetricsCounter2 CreateMetricsCounter(string counterCode, string contextIdentifier, long expectedMaximum)
        {
            return CreateMetricsCounter(counterCode, contextIdentifier, expectedMaximum, "");
        }

        protected IMetricsCounter2 CreateMetricsCounter(string counterCode, string contextIdentifier, string units)
        {
            return CreateMetricsCounter(counterCode, contextIdentifier, 1000000, units);
        }

        protected IMetricsCounter2 CreateMetricsCounter(string counterCode, string contextIdentifier, long expectedMaximum, string units)
        {
            // Each counter is also appended to the list, so its position there is its slot in the
            // logged array.
            var counter = new MetricsCounter(counterCode, contextIdentifier, expectedMaximum, units);
            counters.Add(counter);
            return counter;
        }

        public override string ToString()
        {
            return string.Format("Groups: {0}, Counters {1}", string.Join(", ", groupNames), counters.Count);
        }
    }
}
