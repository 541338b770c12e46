/*
 * Holds one session's counters for channel data additions, as one pair for each of five data
 * kinds: periodic, synchro, row, sub-sampled and scalar. One counter of each pair counts add calls
 * and the other accumulates data volume. ChannelDataWriterInterceptor reads this object from its
 * session and bumps the matching pair on every add call. All ten counters use the session
 * identifier as their context, so each session keeps separate totals.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class ChannelAddDataCounters : CountersBase
    {
        /// <summary>
        /// The same session identifier is passed to the base and used as the context of every
        /// counter, which ties this instance to a single session.
        /// </summary>
        public ChannelAddDataCounters(string sessionIdentifier)
            : base(sessionIdentifier)
        {
            DataAddPeriodicCalls = CreateMetricsCounter("%DAPC%", sessionIdentifier, int.MaxValue);
            // Each volume counter carries a "bytes" unit and is raised by the length of the data
            // array passed to the add call. The call counters carry no unit.
            DataTotalPeriodicAdded = CreateMetricsCounter("%DTPA%", sessionIdentifier, int.MaxValue, "bytes");

            DataAddSynchroCalls = CreateMetricsCounter("%DASC%", sessionIdentifier, int.MaxValue);
            DataTotalSynchroAdded = CreateMetricsCounter("%DTSA%", sessionIdentifier, int.MaxValue, "bytes");

            DataAddRowDataCalls = CreateMetricsCounter("%DARDC%", sessionIdentifier, int.MaxValue);
            DataTotalRowDataAdded = CreateMetricsCounter("%DTRDA%", sessionIdentifier, int.MaxValue, "bytes");

            DataAddSubSampledCalls = CreateMetricsCounter("%DASSC%", sessionIdentifier, int.MaxValue);
            DataTotalSubSampledAdded = CreateMetricsCounter("%DTSSA%", sessionIdentifier, int.MaxValue, "bytes");

            // The name token is used exactly as written.
            DataAddScalarDataCalls = CreateMetricsCounter("%DTASDC%", sessionIdentifier, int.MaxValue);
            DataTotalScalarDataAdded = CreateMetricsCounter("%DTSDA%", sessionIdentifier, int.MaxValue, "bytes");
            // Set only after all ten counter properties have been assigned.
            IsInitialized = true;
        }

        public IMetricsCounter2 DataAddPeriodicCalls { get; private set; }

        public IMetricsCounter2 DataTotalPeriodicAdded { get; private set; }

        public IMetricsCounter2 DataAddSubSampledCalls { get; private set; }

        public IMetricsCounter2 DataTotalSubSampledAdded { get; private set; }

        public IMetricsCounter2 DataAddSynchroCalls { get; private set; }

        public IMetricsCounter2 DataTotalSynchroAdded { get; private set; }

        public IMetricsCounter2 DataAddRowDataCalls { get; private set; }

        public IMetricsCounter2 DataTotalRowDataAdded { get; private set; }

        public IMetricsCounter2 DataAddScalarDataCalls { get; private set; }

        public IMetricsCounter2 DataTotalScalarDataAdded { get; private set; }
    }
}
