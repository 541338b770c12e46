/*
 * Public metrics contract reporting whether metrics are on, creating timers and counters for a
 * context, and closing the service.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    public interface IMetricsService
    {
        bool MetricsEnabled { get; }

        IMetricsTimer CreateTimer(string context);
        void Close();
        IMetricsCounter CreateCounter(string counterCode, string context);
    }
}
