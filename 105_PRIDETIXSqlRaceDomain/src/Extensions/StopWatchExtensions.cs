/*
 * Times actions with a stopwatch and converts its elapsed ticks to finer units.
 */
using System.Diagnostics;

namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class StopWatchExtensions
{
    /// <summary>
    /// Resets first, so earlier elapsed time is dropped. The result is in whole milliseconds,
    /// truncated.
    /// </summary>
    public static long Time(this Stopwatch stopwatch, Action action)
    {
        stopwatch.Reset();
        stopwatch.Start();
        action();
        stopwatch.Stop();
        return stopwatch.ElapsedMilliseconds;
    }

    public static double ToMilliseconds(this Stopwatch stopwatch)
    {
        return stopwatch.ElapsedNanoSeconds() / 1000000.0;
    }

    public static long ElapsedNanoSeconds(this Stopwatch watch)
    {
        // Multiplying before dividing keeps precision, but the product must fit in a long.
        return (watch.ElapsedTicks * (1000 * 1000 * 1000)) / Stopwatch.Frequency;
    }

    public static long ElapsedMicroSeconds(this Stopwatch watch)
    {
        return (watch.ElapsedTicks * (1000 * 1000)) / Stopwatch.Frequency;
    }
}
