/*
 * Lets derived classes create metrics counters by name, description, group and units, keeping each
 * new counter in a private map keyed by name joined to group. Counters exposes the values of a
 * separate map, which CreateMetricsCounter does not fill.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    using System.Collections.Generic;

    using PRIDETIX.SqlRace.Common.Performance;

    internal class CountersBase
    {
        private readonly Dictionary<string, ICounter> counters = new Dictionary<string, ICounter>();

        private readonly Dictionary<string, ICounter> metricsCounters = new Dictionary<string, ICounter>();

        protected CountersBase()
        {
        }

        public IEnumerable<ICounter> Counters => this.counters.Values;

        protected MetricsCounter CreateMetricsCounter(
            string name,
            string description,
            string group,
            string units)
        {
            var counter = new MetricsCounter(name, description, group, units);
            // Assigning by key replaces any earlier counter with the same key; for example, name
            // "Rate" and group "Io" give the key "RateIo".
            this.metricsCounters[name + @group] = counter;

            return counter;
        }
    }
}
