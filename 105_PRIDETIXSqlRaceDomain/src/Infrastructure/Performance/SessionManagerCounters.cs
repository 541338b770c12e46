/*
 * Creates one process-wide counter, SessionsActive, under the shared "SQL Race Global Counters"
 * context with the numeric argument 50 and an empty unit, then marks the instance initialized.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class SessionManagerCounters : CountersBase
    {
        public SessionManagerCounters() : base("SQL Race Global Counters")
        {
            SessionsActive = CreateMetricsCounter("%SAA%", "SQL Race Global Counters", 50, string.Empty);
            IsInitialized = true;
        }

        public IMetricsCounter2 SessionsActive { get; private set; }
    }
}
