/*
 * Locates laps by timestamp and turns a lap into a marker. FindLap scans the laps in collection
 * order and returns the first whose range holds the timestamp, or null. Ranges include their start
 * and exclude their end, except that the last lap has no end.
 */
using PRIDETIX.SqlRace.Domain.Collections;


namespace PRIDETIX.SqlRace.Domain.Extensions;

public static class LapExtensions
{
    public static Lap FindLap(this ILapCollection laps, long timestamp)
    {
        var listCount = laps.Count;
        for (var i = 0; i < listCount; i++)
        {
            var lap = laps[i];
            if (IsWithinRange(laps, lap, timestamp))
            {
                return lap;
            }
        }

        return null;
    }

    /// <summary>
    /// A single lap always counts, whatever the timestamp. Otherwise the timestamp must be at or
    /// after the last lap's start, and an empty collection gives false.
    /// </summary>
    public static bool IsInLastLap(this ILapCollection laps, long timestamp)
    {
        if (laps.Count == 1)
        {
            return true;
        }

        var lastLap = laps.LastOrDefault();
        if (lastLap != null && timestamp >= lastLap.StartTime)
        {
            return true;
        }

        return false;
    }

    private static bool IsWithinRange(this ILapCollection laps, ILap lap, long timestamp)
    {
        if (timestamp < lap.StartTime)
        {
            return false;
        }

        if (lap.EndTime > timestamp)
        {
            return true;
        }

        var lastLap = laps.LastOrDefault();
        if (lastLap == null)
        {
            return false;
        }

        // The last lap is matched by start and end, not by reference. With laps [0,100) and
        // [100,200), timestamp 250 falls in the second lap.
        if (lap.StartTime == lastLap.StartTime && lap.EndTime == lastLap.EndTime)
        {
            return true;
        }

        return false;

    }

    internal static Marker ToMarker(this ILap lap)
    {
        // Uses the unbounded end time. The countForFastest label is added only when the lap counts
        // for fastest lap.
        var result = new Marker(lap.StartTime, lap.EndTimeUnbounded, lap.Name, "lapTrigger", null, null);
        result.AddLabel(new MarkerLabel { Name = "lapNumber", Label = "Lap Number", Value = lap.Number.ToString() });
        result.AddLabel(new MarkerLabel { Name = "triggerSource", Label = "Lap Trigger Source", Value = lap.TriggerSource.ToString() });
        result.AddLabel(new MarkerLabel { Name = "lapId", Label = "Lap Id", Value = lap.LapId.ToString() });

        if (lap.CountForFastestLap)
        {
            result.AddLabel(new MarkerLabel { Name = "countForFastest", Description = "Counts for fastest lap", Value = true.ToString() });
        }

        return result;
    }
}
