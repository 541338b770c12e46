/*
 * Defines the metric counters the dashboard viewer reports, pairing each counter name with a
 * category from MetricCategories, a description and a unit. Each property builds a new definition
 * object on every read instead of caching one, so callers get separate instances carrying the same
 * values. Message traffic counters go under the dashboard category, connection and request
 * failures under the communication category, and run-monitor traffic under the run-monitor
 * category.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Diagnostics;

namespace ZenteRix.Plugins.Dashboard.Viewer.Metrics
{
    [ExcludeFromCodeCoverage]
    internal static class MetricCounterDefinitions
    {
        /// <summary>
        /// Measured in bytes, unlike the other counters here, which count occurrences with the "#"
        /// unit.
        /// </summary>
        public static IMetricCounterDefinition DashboardMessageSize
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryDashboard,
                                                   "DashboardMessageSize", "The size of a received dashboard message.",
                                                   false, "bytes");
            }
        }

        public static IMetricCounterDefinition DashboardMessagesReceivedCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryDashboard, "DashboardMessagesReceivedCount",
                                                   "The # message received from dashboard server.", false, "#");
            }
        }

        /// <summary>
        /// Apart from its name and description, its constructor arguments match the plain received
        /// count, including the "#" unit, so the per-second meaning is carried only by those two
        /// strings.
        /// </summary>
        public static IMetricCounterDefinition DashboardMessagesReceivedPerSecondCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryDashboard,
                                                   "DashboardMessagesReceivedPerSecondCount",
                                                   "The # message received per second from dashboard server.", false,
                                                   "#");
            }
        }

        /// <summary>
        /// Grouped under communication rather than the dashboard category; its description counts
        /// the first connection as well as each later reconnection.
        /// </summary>
        public static IMetricCounterDefinition DashboardServerReconnectionCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryCommunication,
                                                   "DashboardServerReconnectionCount",
                                                   "The # times a (re)connection has been made to the dashboard server.",
                                                   false, "#");
            }
        }

        public static IMetricCounterDefinition HttpWebRequestErrorCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryCommunication,
                                                   "HttpWebRequestErrorCount",
                                                   "The # of errors when requesting data a web endpoint.", false, "#");
            }
        }

        /// <summary>
        /// RunMonitorController increments this on each polling tick while connected, before the
        /// car status request is sent, so it counts polls rather than successful responses.
        /// </summary>
        public static IMetricCounterDefinition RunMonitorMessagesReceivedCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryRunMonitor,
                                                   "RunMonitorMessagesReceivedCount",
                                                   "The # message received from Run Monitor.", false, "#");
            }
        }

        /// <summary>
        /// Sits beside the web request error counter in the communication category, keeping socket
        /// failures and HTTP failures as separate counts.
        /// </summary>
        public static IMetricCounterDefinition SocketConnectionErrorCount
        {
            get
            {
                return new MetricCounterDefinition(MetricCategories.CategoryCommunication,
                                                   "SocketConnectionErrorCount",
                                                   "The # of errors when connecting to a socket.", false, "#");
            }
        }
    }
}
