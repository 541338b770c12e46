/*
 * Publishes the active session count to a Prometheus gauge named sqlrace_active_sessions. Each
 * update sets the gauge to the given count, replacing the previous value rather than adding to it.
 */
using Prometheus;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal static class ActiveSessionManagerMetrics
    {
        public static void UpdateActiveSessionCount(int count)
        {
            ActiveSessions.Set(count);
        }

        private static readonly Gauge ActiveSessions = Metrics.CreateGauge("sqlrace_active_sessions",
            "The number of sessions active as tracked by the ActiveSessionManager");
    }
}
