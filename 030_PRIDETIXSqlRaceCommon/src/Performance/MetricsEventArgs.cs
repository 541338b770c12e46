/*
 * Payload published when external metrics logging starts or stops, carrying the new state.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class MetricsEventArgs
    {
        public MetricsEventArgs(bool metricsEnabled)
        {
            MetricsEnabled = metricsEnabled;
        }

        public bool MetricsEnabled { get; private set; }
    }
}
