/*
 * String constants for performance counters: the category name and description for per-session and
 * for global counters, and the global instance name.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    static class CounterInitialization
    {
        public const string GlobalInstanceName = "global_";

        public const string InstanceCategoryName = "SQL Race Session Counters";
        public const string InstanceDescription = "SQLRace Session instance performance counters";
        public const string GlobalCategoryName = "SQL Race Global Counters";
        public const string GlobalDescription = "SQLRace Session global performance counters";
    }
}
