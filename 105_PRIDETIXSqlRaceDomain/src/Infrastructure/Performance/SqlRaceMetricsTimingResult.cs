/*
 * Wraps a metrics timer, so that disposing the result logs the time under timerName once and
 * stores the returned value in Elapsed.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Enumerators;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

internal class SqlRaceMetricsTimingResult : ITimingResult
{
    private readonly IMetricsService2 metricsService;
    private bool disposed;
    private readonly string sessionType;
    private readonly string timerName;
    private readonly IMetricsTimer metricsTimer;

    public SqlRaceMetricsTimingResult(string sessionType, string timerName, IMetricsTimer metricsTimer, IMetricsService2 metricsService)
    {
        this.sessionType = sessionType;
        this.timerName = timerName;
        this.metricsTimer = metricsTimer;
        this.metricsService = metricsService;
    }

    public double Elapsed { get; private set; }

    public void Dispose()
    {
        // A second Dispose returns early, so the time is logged only once and Elapsed keeps its
        // first value.
        if (disposed)
            return;

        disposed = true;
        Elapsed = LogTime();
    }

    private double LogTime()
    {
        // Returns 0 without logging when the session type is "MetricsSession" or when the service
        // or the timer is null, so Elapsed is 0 in those cases.
        if (sessionType != "MetricsSession" && metricsService != null && metricsTimer != null)
            return metricsTimer.LogTime(timerName);
        return 0;
    }
}
