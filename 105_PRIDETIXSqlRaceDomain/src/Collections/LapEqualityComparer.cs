namespace PRIDETIX.SqlRace.Domain.Collections;

using System;
using System.Collections.Generic;

/// <summary>
/// Treats two laps as equal when their start times lie within the debounce period of each other.
/// </summary>
internal class LapEqualityComparer : IEqualityComparer<Lap>
{
    private readonly long debouncePeriod;

    public LapEqualityComparer(long debouncePeriod)
    {
        this.debouncePeriod = debouncePeriod;
    }

    public bool Equals(Lap x, Lap y)
    {
        // This relation is not transitive: with a period of 10, laps at 0 and 10 are equal, and so
        // are 10 and 20, but 0 and 20 are not.
        return Math.Abs(x.StartTime - y.StartTime) <= this.debouncePeriod;
    }

    public int GetHashCode(Lap obj)
    {
        // The hash is constant, so hash-based operations such as Distinct pass every pair of laps
        // to Equals; no bucketing by start time can respect a non-transitive tolerance.
        return 0;
    }
}
