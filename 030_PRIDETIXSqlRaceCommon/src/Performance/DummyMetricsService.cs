/*
 * Metrics service that reports metrics as disabled and hands out in-memory dummy timers and
 * counters; Close does nothing.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class DummyMetricsService : IMetricsService
    {
        public IMetricsTimer CreateTimer(string context)
        {
            return new DummyMetricsTimer();
        }

        public void Close()
        {
            
        }

        public IMetricsCounter CreateCounter(string counterCode, string context)
        {
            return new DummyMetricsCounter(counterCode, context);   
        }

        public bool MetricsEnabled => false;
    }
}
