/*
 * Builds nested metric category constants, joining each level to its parent with an underscore so
 * the communication and run-monitor names extend the dashboard name.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Metrics
{
    public class MetricCategories
    {
        public const string CategoryBase = "ATLAS";
        public const string CategoryDashboard = CategoryBase + "_" + "Dashboard";
        public const string CategoryCommunication = CategoryDashboard + "_" + "Communication";
        public const string CategoryRunMonitor = CategoryDashboard + "_" + "RunMonitor";
    }
}
