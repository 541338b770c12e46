/*
 * Creates seven per-session counters under the session identifier: ConfigurationSets,
 * SessionChannels, SessionParameters, SessionLaps, SessionEvents, SessionAssociates and
 * SessionCanInstances, each with an empty unit string. The numeric argument is 100 for
 * ConfigurationSets, 500 for SessionLaps, 20 for SessionAssociates and 100000 for the other four.
 * IsInitialized is set only after all seven exist.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class SessionEntityCounters : CountersBase
    {
        public SessionEntityCounters(string sessionIdentifier) : base(sessionIdentifier)
        {
            ConfigurationSets = CreateMetricsCounter("%SCS%", sessionIdentifier, 100, string.Empty);
            SessionChannels = CreateMetricsCounter("%SC%", sessionIdentifier, 100000, string.Empty);
            SessionParameters = CreateMetricsCounter("%SP%", sessionIdentifier, 100000, string.Empty);
            SessionLaps = CreateMetricsCounter("%SL%", sessionIdentifier, 500, string.Empty);
            SessionEvents = CreateMetricsCounter("%SE%", sessionIdentifier, 100000, string.Empty);
            SessionAssociates = CreateMetricsCounter("%SA%", sessionIdentifier, 20, string.Empty);
            SessionCanInstances = CreateMetricsCounter("%SCI%", sessionIdentifier, 100000, string.Empty);
            IsInitialized = true;
        }

        public IMetricsCounter2 ConfigurationSets { get; private set; }

        public IMetricsCounter2 SessionChannels { get; private set; }

        public IMetricsCounter2 SessionParameters { get; private set; }

        public IMetricsCounter2 SessionLaps { get; private set; }

        public IMetricsCounter2 SessionEvents { get; private set; }

        public IMetricsCounter2 SessionAssociates { get; private set; }

        public IMetricsCounter2 SessionCanInstances { get; private set; }
    }
}
