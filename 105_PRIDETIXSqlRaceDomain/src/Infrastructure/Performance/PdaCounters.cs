using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    /// <summary>
    /// Counters of a session's parameter data access objects: how often each read is called and
    /// how many samples or values it asks for. One set per session, keyed by the session identifier.
    /// </summary>
    internal class PdaCounters : PRIDETIX.SqlRace.Common.Performance.CountersBase
    {
        /// <summary>
        /// Calls counters count invocations of a read; Requested counters count the samples or
        /// values those calls ask for, so requested divided by calls gives the mean request size.
        /// </summary>
        public PdaCounters(string sessionIdentifier)
            : base(sessionIdentifier)
        {
            // Every counter is created with this session's identifier and the same int.MaxValue
            // argument. The properties are get-only, so these are the only instances for the
            // object's life.
            PdaGetNextDataCalls = CreateMetricsCounter(CountersMetaData.PdaGetNextDataCalls, sessionIdentifier, int.MaxValue);
            PdaGetNextDataRequested = CreateMetricsCounter(CountersMetaData.PdaGetNextDataRequested, sessionIdentifier, int.MaxValue);
            PdaGetNextSamplesCalls = CreateMetricsCounter(CountersMetaData.PdaGetNextSamplesCalls, sessionIdentifier, int.MaxValue);
            PdaGetNextSamplesRequested = CreateMetricsCounter(CountersMetaData.PdaGetNextSamplesRequested, sessionIdentifier, int.MaxValue);
            PdaGetPreviousSamplesCalls = CreateMetricsCounter(CountersMetaData.PdaGetPreviousSamplesCalls, sessionIdentifier, int.MaxValue);
            PdaGetPreviousSamplesRequested = CreateMetricsCounter(CountersMetaData.PdaGetPreviousSamplesRequested, sessionIdentifier, int.MaxValue);
            PdaGetSamplesCalls = CreateMetricsCounter(CountersMetaData.PdaGetSamplesCalls, sessionIdentifier, int.MaxValue);
            PdaGetSamplesCountCalls = CreateMetricsCounter(CountersMetaData.PdaGetSamplesCountCalls, sessionIdentifier, int.MaxValue);
            PdaGetSamplesRequested = CreateMetricsCounter(CountersMetaData.PdaGetSamplesRequested, sessionIdentifier, int.MaxValue);
            PdaCreatePdaCalls = CreateMetricsCounter(CountersMetaData.PdaCreatePdaCalls, sessionIdentifier, int.MaxValue);
            PdaGetEndTimeCalls = CreateMetricsCounter(CountersMetaData.PdaGetEndTimeCalls, sessionIdentifier, int.MaxValue);
            PdaGetDataStatisticsCalls = CreateMetricsCounter(CountersMetaData.PdaGetDataStatisticsCalls, sessionIdentifier, int.MaxValue);
            PdaGetLapStatisticsCalls = CreateMetricsCounter(CountersMetaData.PdaGetLapStatisticsCalls, sessionIdentifier, int.MaxValue);
            // Set only after all thirteen counters exist, so code that checks IsInitialized finds
            // every property assigned.
            IsInitialized = true;
        }

        public IMetricsCounter2 PdaGetNextDataCalls { get; }

        public IMetricsCounter2 PdaGetNextDataRequested { get; }

        public IMetricsCounter2 PdaGetNextSamplesCalls { get; }

        public IMetricsCounter2 PdaGetNextSamplesRequested { get; }

        public IMetricsCounter2 PdaGetPreviousSamplesCalls { get; }

        public IMetricsCounter2 PdaGetPreviousSamplesRequested { get; }

        public IMetricsCounter2 PdaGetSamplesCalls { get; }

        public IMetricsCounter2 PdaGetSamplesCountCalls { get; }

        public IMetricsCounter2 PdaGetSamplesRequested { get; }

        public IMetricsCounter2 PdaCreatePdaCalls { get; }

        public IMetricsCounter2 PdaGetEndTimeCalls { get; }

        public IMetricsCounter2 PdaGetDataStatisticsCalls { get; }

        public IMetricsCounter2 PdaGetLapStatisticsCalls { get; }
    }
}
