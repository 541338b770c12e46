/*
 * Times a block with a Stopwatch started when Time is called; disposing the returned result stops
 * the stopwatch and stores its reading converted by ToMilliseconds.
 */
using System.Diagnostics;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

internal class SqlRaceStopwatchTimer : ISqlRaceStopwatch
{
    public ITimingResult Time() { return new StopwatchTimingResult(Stopwatch.StartNew()); }
}

internal class StopwatchTimingResult : ITimingResult
{
    private readonly Stopwatch stopwatch;
    private bool disposed;

    public StopwatchTimingResult(Stopwatch stopwatch)
    {
        this.stopwatch = stopwatch;
    }

    public void Dispose()
    {
        // Later Dispose calls return early, so Elapsed keeps the first reading; before the first
        // disposal it reads 0.
        if (disposed)
            return;
        disposed = true;
        stopwatch.Stop();
        Elapsed = stopwatch.ToMilliseconds();
    }

    public double Elapsed { get; private set; }
}
