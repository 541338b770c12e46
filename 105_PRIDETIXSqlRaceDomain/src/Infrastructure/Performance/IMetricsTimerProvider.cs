/*
 * Returns a disposable timing result for a timer named by session type and context.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IMetricsTimerProvider
    {
        ITimingResult Time(string sessionType, string context, string timerName);
    }
}
