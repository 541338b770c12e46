namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// The names of the operations the program measures.
    /// </summary>
    public static class MetricDefinitions
    {
        /// <summary>
        /// These strings are the metric names written to the log; timers with the same name are
        /// shared while one is running.
        /// </summary>
        public const string AddDisplay = "AddDisplay";
        public const string BuildAlarmsBatch = "BuildAlarmsBatch";
        public const string CarStatusRequestRoundTrip = "CarStatusRequestRoundTrip";
        public const string CarStatusResponseProcessTime = "CarStatusResponseProcessTime";
        public const string RunMonitorPingRoundTrip = "RunMonitorPingRoundTrip";
        public const string SessionBrowserDisplay = "SessionBrowserDisplay";
        public const string AddNewPage = "AddNewPage";
        public const string ApplicationShutdown = "ApplicationShutdown";
        public const string CreateWorkbook = "CreateWorkbook";
        public const string GenerateDisplay = "GenerateDisplay";
        public const string GenerateNewPageModel = "GenerateNewPageModel";
        public const string LoadWorkbook = "LoadWorkbook";
        public const string PageTransition = "PageTransition";
        public const string RemoveDisplayGroup = "RemoveDisplayGroup";
    }
}
