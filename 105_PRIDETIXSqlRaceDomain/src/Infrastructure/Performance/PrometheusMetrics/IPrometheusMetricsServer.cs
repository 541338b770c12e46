/*
 * Declares a Prometheus metrics server that is enabled or not, listens on a port, and can be
 * started and stopped.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance.PrometheusMetrics
{
    internal interface IPrometheusMetricsServer
    {
        bool Enabled { get; }
        int Port { get; }
        bool Running { get; }

        void Start();

        void Stop();
    }
}
