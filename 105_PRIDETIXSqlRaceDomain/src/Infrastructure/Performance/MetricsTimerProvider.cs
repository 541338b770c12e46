using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    /// <summary>
    /// Times through the metrics service: each timer is started in its context and logs under its
    /// name when the result is disposed.
    /// </summary>
    internal class MetricsTimerProvider : IMetricsTimerProvider
    {
        /// <summary>
        /// The longest time expected of a timed call, in milliseconds.
        /// </summary>
        private const long ExpectedMaximum = 60000;

        private readonly IMetricsService2 metricsService;

        public MetricsTimerProvider(IMetricsService2 metricsService)
        {
            this.metricsService = metricsService;
        }

        public ITimingResult Time(string sessionType, string context, string timerName)
        {
            return new SqlRaceMetricsTimingResult(sessionType, timerName, metricsService.CreateTimer(context, ExpectedMaximum), metricsService);
        }
    }
}
