/*
 * Builds two metrics counters for elapsed filestream write and read time, both in milliseconds and
 * both under the same global context string that is also given to the base constructor, then marks
 * itself initialised.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class ApplicationFilestreamCounters : CountersBase, IApplicationFilestreamCounters
    {
        public ApplicationFilestreamCounters()
            : base("SQL Race Global Counters")
        {
            string context = "SQL Race Global Counters";

            FilestreamWriteElapsedTime = CreateMetricsCounter("%FSWET%", context, "ms");
            FilestreamReadElapsedTime = CreateMetricsCounter("%FSRET%", context, "ms");

            // Set last, once both counter properties have been assigned.
            IsInitialized = true;
        }

        public IMetricsCounter2 FilestreamWriteElapsedTime { get; set; }

        public IMetricsCounter2 FilestreamReadElapsedTime { get; set; }
    }
}
