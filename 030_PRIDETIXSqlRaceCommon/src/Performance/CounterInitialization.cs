/*
 * Constant names and descriptions for performance-counter categories and the global instance, plus
 * identifiers for the timer groups of individual components.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal static class CounterInitialization
    {
        public const string GlobalInstanceName   = "global_";
        /// <summary>
        /// Each counter category is paired with a description constant just below it, session and
        /// global alike, so a rename should keep each pair consistent.
        /// </summary>
        public const string InstanceCategoryName = "SQL Race Session Counters";
        public const string InstanceDescription  = "SQL Race Session instance performance counters";
        public const string GlobalCategoryName   = "SQL Race Global Counters";
        public const string GlobalDescription    = "SQL Race Session global performance counters";
        public const string SqlServerCategoryName   = "SQL Server Global Counters";
        /// <summary>
        /// From here on the strings are timer-group identifiers, one per component, spelled without
        /// spaces, unlike the category names above.
        /// </summary>
        public const string DashboardDataServiceTimers = "DashboardDataServiceTimers";
        public const string SessionTimers = "SessionTimers";
        public const string SessionManagerTimers = "SessionManagerTimers";
        public const string FunctionManagerTimers = "FunctionManagerTimers";
        public const string ServerMessageProcessorTimers = "ServerMessageProcessorTimers";
        public const string RemoteSessionManagerRepositoryTimers = "RemoteSessionManagerRepositoryTimers";
    }
}
